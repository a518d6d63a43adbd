/*
 * Holds the Win32 WM_MOUSEACTIVATE message code and its four reply values as constants; the
 * private constructor prevents instances.
 */
namespace FTSUserInterface.Controls
{
    /// <summary>Native window message and mouse activation constants.</summary>
    internal sealed class NativeConstants
    {
        internal const uint WM_MOUSEACTIVATE = 0x21;
        internal const uint MA_ACTIVATE = 1;
        internal const uint MA_ACTIVATEANDEAT = 2;
        internal const uint MA_NOACTIVATE = 3;
        internal const uint MA_NOACTIVATEANDEAT = 4;

        private NativeConstants()
        {
        }
    }
}
