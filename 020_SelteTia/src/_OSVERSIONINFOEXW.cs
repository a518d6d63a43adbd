/*
 * Declares a 284-byte native block; after the leading int, 280 bytes stay unnamed to managed code.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 284)]
[NativeCppClass]
[UnsafeValueType]
internal struct _OSVERSIONINFOEXW
{
    private int dwOSVersionInfoSize_k0;
}
