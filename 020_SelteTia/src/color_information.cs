/*
 * Declares a 592-byte native block whose only managed field is a long at offset 0.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 592)]
[NativeCppClass]
[UnsafeValueType]
internal struct color_information
{
    private long ncp_k0;
}
