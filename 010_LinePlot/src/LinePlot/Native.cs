using System;
using System.Runtime.InteropServices;

namespace LinePlot
{
    /// <summary>
    /// Unmanaged memory for the copies that NativeDisplayData_DataOwner keeps of a trace.
    /// </summary>
    internal static unsafe class Native
    {
        public static void* Allocate(ulong size)
        {
            return Marshal.AllocHGlobal((IntPtr)(long)size).ToPointer();
        }

        public static void Free(void* memory)
        {
            Marshal.FreeHGlobal((IntPtr)memory);
        }

        /// <summary>
        /// Copies count bytes from source to destination, which holds destinationSize bytes.
        /// </summary>
        public static void MemCopy(void* destination, ulong destinationSize, void* source, ulong count)
        {
            Buffer.MemoryCopy(source, destination, destinationSize, count);
        }
    }
}
