/*
 * A 32-byte sequential struct with one long field, whose Swap passes both pointers to Module1.hs
 * only when the first is non-null.
 */
namespace std
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct MemoryBlock
    {
        private long m_value;

        public static unsafe void Swap(MemoryBlock* p, MemoryBlock* p2)
        {
            if (p != null)
            {
                Module1.hs(p, p2);
            }
        }
    }
}
