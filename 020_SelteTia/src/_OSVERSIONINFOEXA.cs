/*
 * Declares a 156-byte native block; managed code names only the leading int, and the other 152
 * bytes stay unnamed.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 156)]
[NativeCppClass]
[UnsafeValueType]
internal struct _OSVERSIONINFOEXA
{
    private int dwOSVersionInfoSize_k0;
}
