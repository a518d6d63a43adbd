namespace FTSUserInterface.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>Defines a class for a toolstrip label with a tool tip.</summary>
    public class ToolStripStatusLabelWithToolTip : ToolStripStatusLabel
    {
        public ToolStripStatusLabelWithToolTip()
        {
            this.m_ToolTip = new ToolTip();
        }

        protected override void OnMouseHover(EventArgs e)
        {
            // The tip is placed 20 pixels above the cursor in screen coordinates, then turned into
            // the parent's client coordinates.
            System.Drawing.Point coord = new System.Drawing.Point(Control.MousePosition.X, Control.MousePosition.Y - 20);
            // Parent is null when the label is not on a strip, and then PointToClient throws.
            Control control = this.Parent;
            coord = control.PointToClient(coord); //transform the point to the container's frame of reference
            this.m_ToolTip.Show(ToolTipText, control, coord);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Hiding is done by the same parent the tip was shown on, so the tip does not stay
            // after the pointer leaves.
            m_ToolTip.Hide(this.Parent); //don't leave a tool tip hanging out there
            base.OnMouseLeave(e);
        }

        //private instance variables
        private ToolTip m_ToolTip; //my tooltip
    }
}
