using System.Windows.Forms;

namespace DataPlot {
    public partial class CursorDialog_Logic_LineMarkerMode {

        /// <summary>
        /// The absolute position may take any x of the full display area.
        /// </summary>
        public override void InitControls_AbsolutePosition( NumericUpDown nudAbsolutePosition, Label lblUnit ) {
            nudAbsolutePosition.Minimum = (decimal)FullDisplayArea1.Left;
            nudAbsolutePosition.Maximum = (decimal)FullDisplayArea1.Right;
            SetNudValue(nudAbsolutePosition, (decimal)m_markerPosition);

            lblUnit.Text = XAxisUnit.ToString();
        }
    }
}
