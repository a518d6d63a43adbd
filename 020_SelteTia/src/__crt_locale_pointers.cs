/*
 * Declares a 16-byte native value; managed code names just its first eight bytes, as a long.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 16)]
[NativeCppClass]
internal struct __crt_locale_pointers
{
    private long locinfo_k0;
}
