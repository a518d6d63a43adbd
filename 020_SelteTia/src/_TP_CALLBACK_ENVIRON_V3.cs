/*
 * Declares a 72-byte native value whose only managed field is the long at offset 0.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 72)]
[NativeCppClass]
internal struct _TP_CALLBACK_ENVIRON_V3
{
    private long Version_k0;
}
