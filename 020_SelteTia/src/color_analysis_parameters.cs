/*
 * Declares a four-byte native value filled exactly by a single float field.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 4)]
[NativeCppClass]
internal struct color_analysis_parameters
{
    private float cs;
}
