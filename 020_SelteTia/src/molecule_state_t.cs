/*
 * Declares a 32-byte native value; a double at offset 0 is named, and the other 24 bytes are not.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 32)]
[NativeCppClass]
[UnsafeValueType]
internal struct molecule_state_t
{
    private double CenterEnergy_k0;
}
