/*
 * Declares a 56-byte native value; only the double at offset 0 is named for managed code.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 56)]
[NativeCppClass]
[UnsafeValueType]
internal struct spectrum_line_t
{
    private double startPower_k0;
}
