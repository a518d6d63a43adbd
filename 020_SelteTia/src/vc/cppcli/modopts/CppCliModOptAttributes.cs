/*
 * Declares three empty internal classes that have no fields or behaviour beyond a parameterless
 * constructor.
 */
using System.Runtime.CompilerServices;

namespace vc.cppcli.modopts
{
    internal class IsChar16_t
    {
        public IsChar16_t()
        {
        }
    }

    internal class IsChar32_t
    {
        public IsChar32_t()
        {
        }
    }

    internal class ThisPointer
    {
        public ThisPointer()
        {
        }
    }
}
