/*
 * Installs a kernel driver as a Windows service, opens two handles to its device and exchanges
 * IOCTL requests with it. Install first runs UnInstall and copies the driver into the system
 * drivers folder when the copy there is missing or differs by SHA-1. It then creates and starts
 * the service and opens Handle for reads and SendHandle for commands. Start sends the start code
 * and launches a background thread that polls for packet data through Recv and pushes each batch
 * to the event loop. Stop sends the stop code and clears IsEnable, which ends that thread. Start,
 * Recv and Send depend on handles that only Install opens.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace IPLib
{
    /// <summary>
    /// 驱动操作流
    /// </summary>
    public class DriverHandle
    {
        /// <summary>
        /// 驱动句柄
        /// </summary>
        private SafeHandle Handle { get; set; }

        /// <summary>
        /// 发送驱动句柄
        /// </summary>
        private SafeHandle SendHandle { get; set; }

        /// <summary>
        /// 是否激活
        /// </summary>
        private Boolean IsEnable = false;

        public DriverHandle()
        {

        }

        /// <summary>
        /// 安装驱动
        /// </summary>
        public void Install()
        {
            //卸载原驱动
            UnInstall();

            //驱动文件检测
            if (!File.Exists(Macro.LocalDriverPath))
                throw new KernelException("本地驱动文件不存在", KernelExceptionType.KernelFileMissing);

            //文件创建
            if (File.Exists(Macro.SystemDriverPath))
            {
                //驱动Sha1与系统目录下的进行比较
                var localSha1 = Sha1Helper.FileSha1(Macro.LocalDriverPath);

                //获取系统Sha1不一致时删除原文件
                var systemSha1 = Sha1Helper.FileSha1(Macro.SystemDriverPath);
                // The system copy is replaced only when its SHA-1 is blank or differs from the
                // local file. An identical file is left in place and not copied again.
                if (String.IsNullOrWhiteSpace(systemSha1) || localSha1 != systemSha1)
                {
                    try
                    {
                        // Delete failures are mapped to kernel exceptions: IOException means the
                        // file is in use and UnauthorizedAccessException means missing rights.
                        File.Delete(Macro.SystemDriverPath);
                    }
                    catch (IOException)
                    {
                        throw new KernelException("驱动文件正在使用中", KernelExceptionType.KernelFileInuse);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        throw new KernelException("权限不足", KernelExceptionType.UnauthorizedAccessException);
                    }
                    catch (Exception exp)
                    {
                        throw new Exception(exp.Message);
                    }

                    //复制文件到目录
                    try
                    {
                        File.Copy(Macro.LocalDriverPath, Macro.SystemDriverPath);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        throw new KernelException("权限不足", KernelExceptionType.UnauthorizedAccessException);
                    }
                    catch (Exception exp)
                    {
                        throw new KernelException(exp.Message, KernelExceptionType.Other);
                    }
                }
            }
            else
            {
                //复制文件到目录
                try
                {
                    File.Copy(Macro.LocalDriverPath, Macro.SystemDriverPath);
                }
                catch (UnauthorizedAccessException)
                {
                    throw new KernelException("权限不足", KernelExceptionType.UnauthorizedAccessException);
                }
                catch (Exception exp)
                {
                    throw new KernelException(exp.Message, KernelExceptionType.Other);
                }
            }

            IntPtr svcHandle = IntPtr.Zero;

            svcHandle = Advapi32API.OpenSCManager(null, null, 0x2);

            // The Win32 error is read right after the failing call, so the message carries that
            // call's code.
            if (svcHandle == IntPtr.Zero)
                throw new KernelException($"启动加速失败，错误码 = {Marshal.GetLastWin32Error()}", KernelExceptionType.OpenSCManagerFail);

            IntPtr svc_handle = Advapi32API.CreateService(svcHandle, 
                Macro.ServiceName,  
                null, 
                0, 
                0x1, 
                0x3, 
                0,
                Macro.SystemDriverPath, 
                null, 
                null,   
                null, 
                null, 
                null);

            if (svc_handle == IntPtr.Zero)
            {
                // Only the manager handle is open at this point, so it alone is closed before
                // throwing.
                Advapi32API.CloseServiceHandle(svcHandle);
                throw new KernelException($"启动加速失败，错误码 = {Marshal.GetLastWin32Error()}", KernelExceptionType.CreateServiceFail);
            }

            // Both service-manager handles are closed once the service exists. Starting it goes
            // through net.exe instead.
            Advapi32API.CloseServiceHandle(svc_handle);
            Advapi32API.CloseServiceHandle(svcHandle);

            Thread.Sleep(100);

            CommandHelper.Command("net.exe", $"start {Macro.ServiceName}");

            Thread.Sleep(100);

            ///单只支持单条驱动
            Handle = Kernel32API.CreateFile($"\\\\.\\{Macro.ServiceName}", (UInt32)(0x40000000U | 0x80000000U), 0x00000001 | 0x00000002, IntPtr.Zero, 0x00000003, 0, IntPtr.Zero);
            // Two separate handles to the same device are opened. Handle serves Recv on the
            // polling thread and SendHandle serves Send, so commands do not share the handle the
            // loop reads from.
            if (Handle == null || Handle.IsInvalid)
                throw new KernelException($"启动加速失败，错误码 = {Marshal.GetLastWin32Error()}", KernelExceptionType.CreateFileFail);

            ///单只支持单条驱动
            SendHandle = Kernel32API.CreateFile($"\\\\.\\{Macro.ServiceName}", (UInt32)(0x40000000U | 0x80000000U), 0x00000001 | 0x00000002, IntPtr.Zero, 0x00000003, 0, IntPtr.Zero);
            if (SendHandle == null || SendHandle.IsInvalid)
                throw new KernelException($"启动加速失败，错误码 = {Marshal.GetLastWin32Error()}", KernelExceptionType.CreateFileFail);
        }

        /// <summary>
        /// 卸载驱动
        /// </summary>
        public void UnInstall()
        {
            //如果运行中先停止
            if (IsEnable)
                this.Stop();
             
            // Close errors are swallowed and the property is reset to null. This lets UnInstall
            // run repeatedly, including before any Install.
            if (Handle != null && (Handle.IsClosed == false))
            {
                try
                {
                    Handle.Close();
                }
                catch { }
                Handle = null;
            }

            if (SendHandle != null && (SendHandle.IsClosed == false))
            {
                try
                {
                    SendHandle.Close();
                }
                catch { }
                SendHandle = null;
            }

            // The service is stopped and deleted through net.exe and sc.exe, and their output is
            // ignored. Failures there, such as the service not existing, do not interrupt
            // UnInstall.
            CommandHelper.Command("net.exe", $"stop {Macro.ServiceName}");
            Thread.Sleep(100);
            CommandHelper.Command("sc.exe", $"delete {Macro.ServiceName}");
            Thread.Sleep(100);
        }

        /// <summary>
        /// 执行加速
        /// </summary>
        public void Start()
        {
            //启动驱动 
            if (!Send(CONSTANTS.DRIVER.IOCTL_CODE.SET_START))
                throw new KernelException($"启动加速失败，错误码 = {Marshal.GetLastWin32Error()}", KernelExceptionType.StartFail);

            // IsEnable is set before the thread starts, because MessageLoop exits as soon as it
            // reads false.
            IsEnable = true;

            // A background thread does not keep the process alive when the foreground threads end.
            new Thread(this.MessageLoop) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 停止驱动
        /// </summary>
        public void Stop()
        { 
            if (IsEnable)
            {
                // The result of the stop request is ignored. Clearing IsEnable makes the polling
                // thread leave its loop on its next check.
                Send(CONSTANTS.DRIVER.IOCTL_CODE.SET_STOP);
                Thread.Sleep(100);
                IsEnable = false;
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// 消息处理循环
        /// </summary>
        /// <param name="value"></param>
        private void MessageLoop(Object value)
        {
            //预分配缓存
            byte[] buff = new byte[165535];

            int no_data_count = 0;

            //消息处理线程
            while (IsEnable)
            {
                try
                {
                    UInt32 nRet = 0;

                    //请求数据
                    Boolean received = Recv(CONSTANTS.DRIVER.IOCTL_CODE.GET_PACKET, ref buff, ref nRet);
                    if (received == false)
                    {
                        // A failed request waits 100 ms before retrying, so a broken handle does
                        // not spin the thread.
                        Thread.Sleep(100);
                        continue;
                    }

                    //获取数据长度
                    if (nRet == 0)
                    {
                        Thread.Sleep(1);

                        // An empty read sleeps 1 ms. Every 750 empty reads the start code is sent
                        // again and the counter restarts from zero.
                        no_data_count++;

                        if (no_data_count == 750)
                        {
                            no_data_count = 0;
                            ///重试启动
                            Send(CONSTANTS.DRIVER.IOCTL_CODE.SET_START);
                        }

                        continue;
                    }

                    // Only the first nRet bytes of buff hold data from this request.
                    DriverDataEventLoopManager.Instance.Push(new EventLoopData(EventLoopType.RawDataClassification, buff, 0, (Int32)nRet));
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// 获取驱动数据
        /// </summary>
        /// <param name="code"></param>
        /// <param name="buff"></param>
        /// <param name="nRecv"></param>
        /// <returns></returns>
        public Boolean Recv(UInt32 code, ref Byte[] buff, ref UInt32 nRecv)
        {
            // Any exception from the call is turned into a false result.
            Boolean value = false;

            try
            {
                value = Kernel32API.DeviceIoControl(Handle, code, null,
                    0, buff, (UInt32)buff.Length, ref nRecv, IntPtr.Zero);
            }
            catch { }

            return value;
        }

        /// <summary>
        /// 发送Ioctl请求
        /// </summary>
        /// <param name="code"></param>
        /// <param name="buff"></param>
        /// <param name="nSend"></param>
        /// <returns></returns>
        public Boolean Send(UInt32 code, Byte[] buff = null, UInt32 nSend = 0)
        {
            // With the default arguments no buffer is passed, which is how SET_START and SET_STOP
            // are sent.
            return Kernel32API.DeviceIoControl(SendHandle, code, null, 0, buff, nSend, ref nSend, IntPtr.Zero);
        }
    }
}
