/*
 * Declares a 16-byte native value holding one named long, then eight unnamed bytes.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[NativeCppClass]
internal struct __crt_locale_data_public
{
    private long _locale_pctype_k0;
}
