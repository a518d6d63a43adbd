/*
 * Opaque value types that only reserve memory of a set size for native structures. Each holds one
 * private field, and StructLayout Size sets the total. For example, the 16-byte types declare a
 * single field and are padded out to 16 bytes. Managed code can hold and pass these values but
 * cannot read their contents.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace CrtImplementationDetails
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    struct LanguageSupport
    {
        private long value;
    }
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
struct _GUID
{
    private int value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[UnsafeValueType]
[NativeCppClass]
struct __s_GUID
{
    private int value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
struct ICLRRuntimeHost
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
struct ICorRuntimeHost
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
struct IUnknown
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
struct NativeClass
{
    private long value;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
struct _EXCEPTION_POINTERS
{
    private long value;
}
