/*
 * Declares a public 2896-byte native block, so other assemblies can hold it; only its first int is
 * named.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 2896)]
[NativeCppClass]
[UnsafeValueType]
public struct acquisition_option_t
{
    private int threadPrivority_k0;
}
