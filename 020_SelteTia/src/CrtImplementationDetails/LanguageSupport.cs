/*
 * Declares an eight-byte native C++ value in sequential layout; its single private long fills the
 * whole size.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime;

namespace CrtImplementationDetails
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi, Size = 8)]
    [NativeCppClass]
    internal struct LanguageSupport
    {
        private long _LocaleUpdate_k0;
    }
}
