using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace DisableAndEnableIPv6
{
    internal class NetworkCardService
    {
        [DllImport("DisableIPv6.dll", CharSet = CharSet.Unicode, EntryPoint = "DisableOfNetworkCardName")]
        public static extern int DisableOfNetworkCardName(string pstrName, int strlength);

        [DllImport("DisableIPv6.dll", CharSet = CharSet.Unicode, EntryPoint = "EnableOfNetworkCardName")]
        public static extern int EnableOfNetworkCardName(string pstrName, int strlength);

        private const string NetworkCardRegkey = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}";
        private const string SubKeyRegName = "DeviceInstanceID";
        static bool bInit;
        public static bool Init()
        {
            if (!bInit)
            {
                var dllpath = System.Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\DisableIPv6.dll";
                if (System.IO.File.Exists(dllpath))
                {
                    try
                    {
                        System.IO.File.Delete(dllpath);
                    }
                    catch
                    {

                    }
                }
                try
                {
                     
                    //按进程位数选择：32位进程写入的系统目录被重定向到SysWOW64，也只能加载32位库
                    if (System.Environment.Is64BitProcess)
                    {
                        System.IO.File.WriteAllBytes(dllpath, DisableAndEnableIPv6.IPv6.RsrIPv6.DisableIPv6_x64);

                    }
                    else
                    {
                        System.IO.File.WriteAllBytes(dllpath, DisableAndEnableIPv6.IPv6.RsrIPv6.DisableIPv6_x32);
                    }
                    bInit = true;
                }
                catch (Exception e)
                {

                }
            }
            return bInit;
        }
        /// <summary>
        /// 获取网卡列表
        /// </summary>
        public static List<string> GetAllNetworkCardName()
        {
            var names = new List<string>();
            RegistryKey rkLocalMachine = null;
            try
            {
                rkLocalMachine = Registry.LocalMachine.OpenSubKey(NetworkCardRegkey);

                // Get the values
                if (rkLocalMachine != null)
                {
                    var subKeyNames = rkLocalMachine.GetSubKeyNames();
                    for (int i = 0; i < subKeyNames.Length; i++)
                    {
                        var key = rkLocalMachine.OpenSubKey(subKeyNames[i]);
                        try
                        {
                            if (key != null)
                            {
                                var name = key.GetValue(SubKeyRegName);
                                if (name != null)
                                {
                                    names.Add(name.ToString());
                                }
                            }
                        }
                        catch
                        {

                        }
                        if (key != null)
                        {
                            key.Close();
                        }
                    }
                }
            }
            catch
            {

            }
            finally
            {
                if (rkLocalMachine != null)
                {
                    try
                    {
                        rkLocalMachine.Close();
                    }
                    catch
                    {
                    }
                }
            }
            return names;

        }
        /// <summary>
        /// 禁用所有网卡IPv6
        /// </summary>
        public static List<string> DisableIPv6()
        {
            var listout = new List<string>();
            try
            {
                if (!bInit && !Init())
                    return listout;
                var listReg = GetAllNetworkCardName();
                for (int i = 0; i < listReg.Count; i++)
                {
                    if (DisableOfNetworkCardName(listReg[i], listReg[i].Length) == 0)
                    {
                        listout.Add(listReg[i]);
                    }
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(string.Format("DisableOfNetworkCardName Exception：{0}", err.ToString()));
            }
            return listout;

        }
        /// <summary>
        /// 启用网卡IPv6
        /// </summary>
        /// <param name="NetworkCards">禁用IPv6成功的网卡列表</param>
        public static List<string> EnableIPv6(string[] NetworkCards)
        {
            var listout = new List<string>();
            if (!bInit && !Init())
                return listout;
            try
            {

                for (int i = 0; i < NetworkCards.Length; i++)
                {
                    if (!string.IsNullOrWhiteSpace(NetworkCards[i]) && EnableOfNetworkCardName(NetworkCards[i], NetworkCards[i].Length) == 0)
                    {
                        listout.Add(NetworkCards[i]);
                    }
                }
            }
            catch
            {
            }
            return listout;
        }
    }
}
