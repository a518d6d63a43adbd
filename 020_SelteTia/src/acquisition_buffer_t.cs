/*
 * Declares a 176-byte native block; managed code names only the long at offset 0, leaving 168
 * bytes unnamed.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 176)]
[NativeCppClass]
[UnsafeValueType]
internal struct acquisition_buffer_t
{
    private long ThreadHandle_k0;
}
