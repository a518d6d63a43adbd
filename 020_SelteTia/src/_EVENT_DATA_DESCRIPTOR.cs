/*
 * Fixes a 16-byte native layout whose only managed field is a long at offset 0; each nested struct
 * is a separate 4-byte type, an int at offset 0, and holds a nested 4-byte type with one short.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
internal struct _EVENT_DATA_DESCRIPTOR
{
    /// <summary>
    /// Nested type declarations below take no room in this struct, so Size 16 is reached by padding
    /// after this eight-byte field.
    /// </summary>
    private long Ptr_k0;
    /// <summary>
    /// Explicit layout places the int at offset 0 of a 4-byte block; the Reserved struct inside is
    /// a type, not a field, so it does not overlap the int.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 4)]
    [NativeCppClass]
    internal struct Size_k1
    {
        [FieldOffset(0)] private int Size_k2;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 4)]
        [NativeCppClass]
        internal struct Reserved_k3
        {
            private short Reserved1_k4;
        }
    }
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 4)]
    [NativeCppClass]
    internal struct Type_k5
    {
        [FieldOffset(0)] private int Type_k6;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 4)]
        [NativeCppClass]
        internal struct Reserved2_k7
        {
            private short Reserved2_k8;
        }
    }
    /// <summary>
    /// Same shape as Size_k1 and Type_k5: one int at offset 0, Size 4, and a nested type holding a
    /// short.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 4)]
    [NativeCppClass]
    internal struct DataBlob_k9
    {
        [FieldOffset(0)] private int DataDescriptorType_k10;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 4)]
        [NativeCppClass]
        internal struct Reserved3_k11
        {
            private short DataBlobReserved1_k12;
        }
    }
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 4)]
    [NativeCppClass]
    internal struct SizeBlob_k13
    {
        [FieldOffset(0)] private int SizeDataDescriptorType_k14;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 4)]
        [NativeCppClass]
        internal struct Reserved4_k15
        {
            private short of_size_range_blob_reserved_k16;
        }
    }
    [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Ansi, Size = 4)]
    [NativeCppClass]
    internal struct Reserved5_k17
    {
        [FieldOffset(0)] private int DataDescriptorReserved1_k18;
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 4)]
        [NativeCppClass]
        internal struct Reserved6_k19
        {
            private short DataDescriptorReserved2_k20;
        }
    }
}
