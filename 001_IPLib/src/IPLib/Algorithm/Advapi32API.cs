/*
 * Declares P/Invoke bindings to the Windows Service Control Manager in advapi32.dll. They open a
 * handle to the manager, register a new service with it, and close the handles these calls return.
 * SetLastError is set on each binding, so after a zero handle or a false result the caller can
 * read Marshal.GetLastWin32Error.
 */
using System; 
using System.Runtime.InteropServices;

namespace IPLib
{
    internal class Advapi32API
    {
        /// <summary>
        /// ExactSpelling with the OpenSCManagerW entry point binds the wide-character export
        /// directly. Passing null for both names selects the local machine and its default
        /// database.
        /// </summary>
        [DllImport("advapi32.dll", ExactSpelling = true, EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenSCManager(
            String machineName,
            String databaseName,
            UInt32 dwAccess);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "CreateService")]
        public static extern IntPtr CreateService(
            IntPtr hSCManager,
            String lpServiceName,
            String lpDisplayName,
            UInt32 dwDesiredAccess,
            UInt32 dwServiceType,
            UInt32 dwStartType,
            UInt32 dwErrorControl,
            String lpBinaryPathName,
            String lpLoadOrderGroup,
            String lpdwTagId,
            String lpDependencies,
            String lpServiceStartName,
            String lpPassword);

        [DllImport("advapi32.dll", SetLastError = true, EntryPoint = "CloseServiceHandle")]
        public static extern Boolean CloseServiceHandle(IntPtr hSCObject);
    }
}
