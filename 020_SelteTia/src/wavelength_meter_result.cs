/*
 * Declares a 536-byte native block whose only managed field is a long at offset 0.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 536)]
[NativeCppClass]
[UnsafeValueType]
internal struct wavelength_meter_result
{
    private long channelSeparation_k0;
}
