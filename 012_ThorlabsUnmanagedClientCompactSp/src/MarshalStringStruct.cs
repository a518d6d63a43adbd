using System;
using System.Runtime.InteropServices;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph;

/// <summary>
/// Marshal a single string
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MarshalStringStruct
{
    /// <summary>
    /// Allocated Ptr to the string area
    /// </summary>
    public nint Content;
    /// <summary>
    /// Buffer length
    /// </summary>
    public uint Length;

    /// <summary>
    /// Read the string from the buffer
    /// </summary>
    /// <returns>Content string or empty</returns>
    public string GetString()
    {
        // The platform default encoding is used for the read, UTF-16 on Windows and UTF-8
        // elsewhere, matching how FromArray writes strings; a zero pointer gives an empty string.
        return Marshal.PtrToStringAuto(Content) ?? string.Empty;
    }

    /// <summary>
    /// Free if Ptr allocated
    /// </summary>
    public void FreeNative()
    {
        // The memory must come from AllocHGlobal; the pointer is reset so a repeated free does
        // nothing.
        if (Content != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(Content);
            Content = IntPtr.Zero;
        }
    }
}
