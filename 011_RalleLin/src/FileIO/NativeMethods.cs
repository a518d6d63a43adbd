/*
 * Declares the Shell32 import SHGetKnownFolderPath, which returns a known folder's path for a
 * folder GUID through an out pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace RalleLin.FileIO
{
    internal static class NativeMethods
    {
        [DllImport("Shell32.dll")]
        internal static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out IntPtr ppszPath);
    }
}
