using System.Windows.Forms;

namespace LinePlot
{
    public partial class Legend
    {
        /// <summary>
        /// True when the mouse pointer is over the client area of the control.
        /// </summary>
        private static bool IsMouseInsideControl(Control control)
        {
            return control.RectangleToScreen(control.ClientRectangle).Contains(Control.MousePosition);
        }
    }
}
