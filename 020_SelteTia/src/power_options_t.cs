/*
 * Declares a 16-byte native value marked UnsafeValueType; a double fills its first half.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct power_options_t
{
    private double badCubeWidth_k0;
}
