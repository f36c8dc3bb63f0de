/*
 * Declares a late-bound COM interface for reading a shortcut's full path and reading or setting
 * its target path.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// Calls go through IDispatch by DispId, so ids must match the COM object's.
    /// </summary>
    [DefaultMember("FullName"), TypeIdentifier, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        /// <summary>
        /// DispId 0 is COM's default member, matching DefaultMember above.
        /// </summary>
        [DispId(0)]
        string FullName { [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(1005)]
        string TargetPath { [MethodImpl(MethodImplOptions.InternalCall), DispId(1005)] [return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1005)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
