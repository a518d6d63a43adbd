/*
 * Declares a 16-byte native value; C# sees only the long at offset 0, and the rest is padding.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
    private long ContextRecord_k0;
}
