/*
 * Declares a 24-byte native value with one named long; the nested types below are declarations
 * only and add no bytes to it.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 24)]
[NativeCppClass]
internal struct tagPROPVARIANT
{
    private long wReserved2_k0;
    /// <summary>
    /// Explicit 24-byte type with a long at offset 0; its nested Unnamed_k3 is a 24-byte sequential
    /// type holding a long and, one level deeper, a 16-byte explicit type.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 24)]
    [UnsafeValueType]
    [NativeCppClass]
    internal struct Anonymous_type_k1
    {
        [FieldOffset(0)] private long anonymous_k2;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 24)]
        [NativeCppClass]
        internal struct Unnamed_k3
        {
            private long cElems_k4;
            [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 16)]
            [NativeCppClass]
            internal struct Anonymous5
            {
                [FieldOffset(0)] private long pElems_k6;
            }
        }
    }
    /// <summary>
    /// Same shape as Anonymous_type_k1, member for member, under different names; changing one
    /// leaves the other unchanged.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 24)]
    [UnsafeValueType]
    [NativeCppClass]
    internal struct Anonymous_type_k7
    {
        [FieldOffset(0)] private long anonymous_k8;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 24)]
        [NativeCppClass]
        internal struct Unnamed_k9
        {
            private long cElems_k10;
            [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 16)]
            [NativeCppClass]
            internal struct Anonymous11
            {
                [FieldOffset(0)] private long pElems_k12;
            }
        }
    }
}
