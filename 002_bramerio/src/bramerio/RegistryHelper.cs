/*
 * Stores and reads string values under HKEY_CURRENT_USER\Software\{major}\{minor}\{section}. Both
 * public methods open or create that key through OpenMyUserInfoKey, perform one operation, and
 * close the key in finally. Failures come back as false or an empty string rather than as
 * exceptions.
 */
using Microsoft.Win32;
using System;

namespace bramerio
{
    public static class RegistryHelper
    {
        /// <summary>
        /// 打开注册表路径
        /// </summary>
        /// <param name="major">主键,一般为企业名称</param>
        /// <param name="minor">次键,一般为产品名称</param>
        /// <param name="section">次键,一般为小节名称</param>
        /// <returns>注册表对象</returns>
        private static RegistryKey OpenMyUserInfoKey(string major, string minor, string section)
        {
            try
            {
                RegistryKey myUserKey = null;
                // For example, major "A", minor "B" and section "C" give Software\A\B\C under the
                // current user hive.
                string subkey = string.Format(@"Software\{0}\{1}\{2}", major, minor, section);
                try
                {
                    // The key is opened writable so that Write can set values; an exception here
                    // is swallowed and handled as if the key were absent.
                    myUserKey = Registry.CurrentUser.OpenSubKey(subkey, true);
                }
                catch { }

                if (myUserKey == null)
                {
                    // CreateSubKey also creates any missing parent keys, so even a Read call
                    // leaves the full path in place.
                    myUserKey = Registry.CurrentUser.CreateSubKey(subkey);
                }

                if (myUserKey == null)
                {
                    throw new Exception("无访问和创建注册表位置权限!请使用管理员权限运行此软件!");
                }

                return myUserKey;
            }
            catch (Exception)
            {
                // Any failure, including the one thrown just above, is replaced by this one
                // generic exception, and the original error is discarded.
                throw new Exception("无访问和创建注册表位置权限!请使用管理员权限运行此软件!");
            }
        }

        /// <summary>
        /// 写注册表
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        /// <param name="major">主键,一般为企业名称</param>
        /// <param name="minor">次键,一般为产品名称</param>
        /// <param name="section">次键,一般为小节名称</param>
        /// <returns>是否成功</returns>
        public static bool Write(string key, string value, string major, string minor, string section)
        {
            RegistryKey myUserKey = null;
            try
            {
                myUserKey = OpenMyUserInfoKey(major, minor, section);
                // RegistryValueKind.String stores the value as a REG_SZ string.
                myUserKey.SetValue(key, value, RegistryValueKind.String);
                return true;
            }
            catch (Exception)
            {
                // Both open failures and write failures end up here, so false cannot tell them
                // apart.
                return false;
            }
            finally
            {
                if (myUserKey != null)
                {
                    // Closing in finally releases the key handle on both success and failure.
                    myUserKey.Close();
                }
            }
        }

        /// <summary>
        /// 读取注册表,读取不到的话返回空字符串
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="major">主键,一般为企业名称</param>
        /// <param name="minor">次键,一般为产品名称</param>
        /// <param name="section">次键,一般为小节名称</param>
        /// <returns>值</returns>
        public static string Read(string key, string major, string minor, string section)
        {
            RegistryKey myUserKey = null;
            try
            {
                myUserKey = OpenMyUserInfoKey(major, minor, section);
                var value = myUserKey.GetValue(key, null);
                // A missing value name returns null from GetValue and becomes an empty string.
                if (value == null)
                {
                    return "";
                }
                // Values of other kinds are converted with ToString; for example, a DWORD 5 reads
                // back as "5".
                return value.ToString();
            }
            catch (Exception)
            {
                // Errors also return "", so callers cannot tell a failure from a missing value.
                return "";
            }
            finally
            {
                if (myUserKey != null)
                {
                    myUserKey.Close();
                }
            }
        }
    }
}
