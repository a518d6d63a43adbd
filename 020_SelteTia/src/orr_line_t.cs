/*
 * Declares a 24-byte native value with one double named at its start.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 24)]
[NativeCppClass]
[UnsafeValueType]
internal struct orr_line_t
{
    private double startOPD_k0;
}
