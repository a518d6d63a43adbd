/*
 * Declares a public 20168-byte native block that other assemblies can hold; managed code names
 * only its first long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 20168)]
[NativeCppClass]
[UnsafeValueType]
public struct fts_instrument_t
{
    private long hInstrument_k0;
}
