/*
 * Copies identifier strings into native memory for unmanaged callers. The two setters write one
 * UTF-8 string, cut to IdMaxChars bytes and ended by a zero byte, into a fixed block. The
 * FromArray extension fills a table of slots that the caller has already allocated, using UTF-16
 * on Windows and UTF-8 elsewhere. The static FromArray allocates such a table itself.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Datasets;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph;

public static class MarshalStrings
{

    /// <summary>
    /// A null id leaves desc untouched; otherwise all 256 bytes of id are cleared first, so a
    /// shorter id leaves no bytes from an earlier one behind.
    /// </summary>
    public static void SetId(ref MarshalSpectrometerInfo desc, string? deviceId)
    {
        if (deviceId == null) return;

        var bytes = Encoding.UTF8.GetBytes(deviceId);
        var len = bytes.Length > UnmanagedCallersService.IdMaxChars ? UnmanagedCallersService.IdMaxChars : bytes.Length;
        unsafe
        {
            fixed (byte* idPtr = desc.id)
            {
                for (var i = 0; i < 256; ++i)
                    idPtr[i] = 0;
                for (var i = 0; i < len; ++i)
                    idPtr[i] = bytes[i];
                idPtr[len] = 0;
            }
        }
    }

    /// <summary>
    /// Clears bufferSize bytes at the pointer, then writes the UTF-8 bytes, cut to IdMaxChars, and
    /// a terminating zero; a null string leaves the buffer as it was.
    /// </summary>
    public static void SetStringUTF8(nint bufferPtrBytes, int bufferSize, string? deviceId)
    {
        if (deviceId == null) return;

        var bytes = Encoding.UTF8.GetBytes(deviceId);
        var len = bytes.Length > UnmanagedCallersService.IdMaxChars ? UnmanagedCallersService.IdMaxChars : bytes.Length;

        unsafe
        {
            var ptrBytes = (byte*)bufferPtrBytes.ToPointer();
            for (var i = 0; i < bufferSize; ++i)
                ptrBytes[i] = 0;
            for (var i = 0; i < len; ++i)
                ptrBytes[i] = bytes[i];
            ptrBytes[len] = 0;
        }
    }

    /// <summary>
    /// Transfer a array of strings into buffer list, buffer length cannot be less than max length of string in array
    /// </summary>
    /// <param name="buffer">Input buffer</param>
    /// <param name="ids">List of strings</param>
    /// <param name="logger">Logger</param>
    /// <returns>0, if success</returns>
    public static int FromArray(this MarshalStringsArrayStruct buffer, List<string> ids, ILogger? logger = null)
    {
        int ZeroLength (int result)
        {
            buffer.Length = 0;
            buffer.Number = 0;
            return result;
        }

        try
        {
            // Number is the count of slots to fill and Length is each slot's size in characters;
            // ids beyond Number are not written, and asking for more slots than there are ids
            // returns 2.
            var capacity = (int)buffer.Number;
            var length = (int)buffer.Length;

            if (ids.Count == 0) return ZeroLength( 1);

            var isWin = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            var encoding = isWin? Encoding.Unicode: Encoding.UTF8;
            var endLen = isWin ? 2 : 1;

            for (var i = 0; i < capacity; i++)
            {
                if (i >= ids.Count || ids[i]==null) return ZeroLength(2);

                var bytes = encoding.GetBytes(ids[i]);
                // Length is in characters, so it is scaled to bytes by the terminator size: on
                // Windows a Length of 8 gives 16 bytes, enough for a three-character id (6 bytes)
                // plus its 2-byte terminator.
                if (bytes.Length + endLen> length*endLen) return ZeroLength(3);

                // Content points to a table of slot pointers, read at offset i times the pointer
                // size.
                var slot = Marshal.ReadIntPtr(buffer.Content, i * nint.Size);
                if (slot == IntPtr.Zero) return ZeroLength(4);

                Marshal.Copy(bytes, 0, slot, bytes.Length);

                if (isWin)
                    Marshal.WriteInt16(slot, bytes.Length, 0);
                else
                    Marshal.WriteByte(slot, bytes.Length, 0);

            }

            return 0;
        } catch (Exception ex)
        {
            logger?.LogError(ex, "Cannot transfer array of strings into buffer");
            // Any exception comes back as its HResult instead of the small codes above.
            return ex.HResult;
        }
    }

    /// <summary>
    /// Transfer a array of strings into buffer list, buffer length cannot be less than max length of string in array
    /// </summary>
    /// <param name="ids">List of strings</param>
    /// <returns>Marshal buffer array</returns>
    public static MarshalStringsArrayStruct FromArray(List<string> ids)
    {
        var count = ids.Count;
        if (count == 0) return ZeroLength();

        var win = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        // Length is the longest id in characters plus one for the terminator, so ids "A1" and
        // "B123" give 5.
        var maxLength = ids.Max(id => id.Length) + 1;

        MarshalStringsArrayStruct ZeroLength() => new() {
            Content = IntPtr.Zero,
            Length = 0,
            Number = 0
        };

        // transfer array to unmanaged
        var pointers = new IntPtr[count];

        
        // create strings buffers
        for (var i = 0; i < count; i++)
        {
            // Each string gets its own HGlobal block; the caller owns these blocks and the pointer
            // table.
            pointers[i] = Marshal.StringToHGlobalAuto(ids[i]);
        }

        // create buffer container
        var buffer = Marshal.AllocHGlobal(nint.Size * count);
        //copy array to buffer
        Marshal.Copy(pointers, 0, buffer, count);

        return new MarshalStringsArrayStruct()
        {
            Content = buffer,
            Length = (uint)maxLength,
            Number = (uint)count
        };
    }
}
