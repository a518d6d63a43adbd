/*
 * Declares an eight-byte native value whose first four bytes are an int; the rest is padding.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 8)]
[NativeCppClass]
internal struct _Mbstatet
{
    private int _Wchar_k0;
}
