/*
 * A Windows Forms tool strip that, while ClickThrough is true (the default), treats a click on its
 * inactive window as a normal click.
 */
namespace FTSUserInterface.Controls
{
    using System;
    using System.Windows.Forms;

    public class ToolStripEx : System.Windows.Forms.ToolStrip
    {
        private bool clickThrough = true;

        public bool ClickThrough
        {
            get { return clickThrough; }
            set { clickThrough = value; }
        }

        protected override void WndProc(ref Message m)
        {
            // Base runs first so its reply can be rewritten: activate-and-eat becomes plain
            // activate, which keeps the click.
            base.WndProc(ref m);

            if (clickThrough)
            {
                if ((m.Msg == NativeConstants.WM_MOUSEACTIVATE)
                    && (m.Result == (IntPtr)NativeConstants.MA_ACTIVATEANDEAT))
                {
                    m.Result = (IntPtr)NativeConstants.MA_ACTIVATE;
                }
            }
        }
    }
}
