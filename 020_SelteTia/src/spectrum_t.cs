using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

/// <summary>
/// This is public. The 6112-byte size must match the native spectrum block.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 6112)]
[NativeCppClass]
[UnsafeValueType]
public struct spectrum_t
{
    private long nSpectrumPoints_k0;
}
