/*
 * Declares a 24-byte native value whose only field is a long; the four levels of nested types
 * beneath it are declarations and take no room here.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 24)]
[NativeCppClass]
internal struct tagVARIANT
{
    private long wReserved2_k0;
    /// <summary>
    /// Explicit 24-byte type with a long at offset 0; below it, Unnamed_k3 (24 bytes, sequential)
    /// holds Anonymous_type_5 (16 bytes, explicit), which holds Unnamed7 (16 bytes, sequential).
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
            internal struct Anonymous_type_5
            {
                /// <summary>
                /// Size 16 with a long at offset 0 leaves eight bytes unnamed; Unnamed7 likewise
                /// names only the first eight of its 16 bytes.
                /// </summary>
                [FieldOffset(0)] private long anonymous_6;
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
                [NativeCppClass]
                internal struct Unnamed7
                {
                    private long pElems_9;
                }
            }
        }
    }
    /// <summary>
    /// Mirrors Anonymous_type_k1 with renumbered names; each level keeps the same size and layout
    /// kind.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 24)]
    [UnsafeValueType]
    [NativeCppClass]
    internal struct Anonymous_type_10
    {
        [FieldOffset(0)] private long anonymous_11;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 24)]
        [NativeCppClass]
        internal struct Unnamed12
        {
            private long cElems_13;
            [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 16)]
            [NativeCppClass]
            internal struct Anonymous_type_14
            {
                [FieldOffset(0)] private long anonymous_15;
                [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
                [NativeCppClass]
                internal struct Unnamed16
                {
                    private long pElems_18;
                }
            }
        }
    }
}
