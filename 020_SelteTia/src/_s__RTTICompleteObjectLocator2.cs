/*
 * Declares a 36-byte native value that shows managed code only an int at offset 0.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 36)]
[NativeCppClass]
internal struct _s__RTTICompleteObjectLocator2
{
    private int signature_k0;
}
