using System;
using System.Runtime.InteropServices;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph;

/// <summary>
/// Marshal array of the strings
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MarshalStringsArrayStruct
{
    /// <summary>
    /// Allocated Ptr to the struct area
    /// </summary>
    public nint Content;
    /// <summary>
    /// Buffer each element length
    /// </summary>
    public uint Length;
    /// <summary>
    /// Buffer strings amount
    /// </summary>
    public uint Number;

    /// <summary>
    /// Free if Ptr allocated
    /// </summary>
    public void FreeNative()
    {
        // Only the outer pointer block is freed; the string buffers it points to are not freed
        // here.
        if (Content != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(Content);
            // Resetting the pointer makes a second FreeNative call do nothing.
            Content = IntPtr.Zero;
        }
    }
}
