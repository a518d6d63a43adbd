/*
 * Declares a 48-byte native value laid out like _stat64i32: one named long, then padding.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 48)]
[NativeCppClass]
[UnsafeValueType]
internal struct stat
{
    private long st_dev_k0;
}
