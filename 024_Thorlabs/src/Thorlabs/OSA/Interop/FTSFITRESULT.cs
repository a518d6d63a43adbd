/*
 * Holds two inline arrays of 128 doubles each (1024 bytes apiece) and an unsigned count.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    public struct FTSFITRESULT
    {
        public unsafe fixed double coefficient[128];

        public unsafe fixed double shift[128];

        public uint size;
    }
}
