/*
 * P/Invoke declarations for opening a device or file with CreateFile and sending it control codes
 * with DeviceIoControl.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace IPLib
{
    internal class Kernel32API
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        /// <summary>
        /// pBytesReturned receives the number of bytes written to OutBuffer; lpOverlapped is
        /// IntPtr.Zero for a synchronous call.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool DeviceIoControl(SafeHandle hDevice, uint dwIoControlCode, byte[] InBuffer, uint nInBufferSize, byte[] OutBuffer, uint nOutBufferSize, ref uint pBytesReturned, IntPtr lpOverlapped);
    }
}
