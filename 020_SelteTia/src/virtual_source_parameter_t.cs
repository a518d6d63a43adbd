/*
 * Declares a 1544-byte native block marked UnsafeValueType; only a single long at offset 0 is
 * named.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 1544)]
[NativeCppClass]
[UnsafeValueType]
internal struct virtual_source_parameter_t
{
    private long nTraces_k0;
}
