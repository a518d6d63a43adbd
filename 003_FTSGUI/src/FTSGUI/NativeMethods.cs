using System;
using System.Runtime.InteropServices;

namespace FTSGUI
{
    /// <summary>
    /// Calls into user32 that Windows Forms does not offer.
    /// </summary>
    internal static class NativeMethods
    {
        private const uint SC_SIZE = 0xF000;
        private const uint SC_MOVE = 0xF010;
        private const uint MF_BYCOMMAND = 0x0000;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool RemoveMenu(IntPtr hMenu, uint uPosition, uint uFlags);

        /// <summary>
        /// A form that fills the screen must not be moved or resized from its system menu
        /// (Alt+Space), so those two entries are taken out.
        /// </summary>
        public static void AdjustSystemMenu(IntPtr hWnd)
        {
            IntPtr hMenu = GetSystemMenu(hWnd, false);
            RemoveMenu(hMenu, SC_SIZE, MF_BYCOMMAND);
            RemoveMenu(hMenu, SC_MOVE, MF_BYCOMMAND);
        }
    }
}
