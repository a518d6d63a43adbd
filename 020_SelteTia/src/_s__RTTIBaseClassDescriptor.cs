/*
 * Declares a 36-byte native value with one leading int named; C# sees the remaining 32 bytes as
 * padding.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct _s__RTTIBaseClassDescriptor
{
    private int pTypeDescriptor_k0;
}
