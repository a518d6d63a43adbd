/*
 * Declares a 48-byte native value marked UnsafeValueType; only its first long is named.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 48)]
[NativeCppClass]
[UnsafeValueType]
internal struct _stat64i32
{
    private long st_dev_k0;
}
