/*
 * Declares a 48-byte native value; managed code sees one long at offset 0.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 48)]
[NativeCppClass]
internal struct tagMSG
{
    private long hwnd_k0;
}
