/*
 * The line-marker mode of the cursor dialog. It hides the level-marker panel and every
 * vertical-axis and relative-level control, and leaves the line-marker panel as it is. The
 * relative-position box is configured as an offset from the other marker. A value typed into the
 * position box is stored back into m_markerPosition.
 */
using System.Windows.Forms;
using GraphAxes;


namespace DataPlot {
    public partial class CursorDialog_Logic_LineMarkerMode : CursorDialog_Logic {

        public CursorDialog_Logic_LineMarkerMode()
            : base() {

        }

        /// <summary>
        /// Left empty so the line-marker panel keeps the state the dialog gave it.
        /// </summary>
        public override void InitControl_LineMarkersGroupBox( Panel lineMarkerBox ) {
        }

        public override void InitControl_LevelMarkersGroupBox( Panel levelMarkerBox ) {
            levelMarkerBox.Visible = false;
        }

        public override void InitControls_PrimaryAxis( NumericUpDown nudPrimary, Label lblUnit, Label lblDescription ) {
            nudPrimary.Visible = false;
            lblUnit.Visible = false;
            lblDescription.Visible = false;

        }

        public override void InitControls_SecondaryAxis( NumericUpDown nudSecondary, Label lblUnit, Label lblDescription ) {
            nudSecondary.Visible = false;
            lblUnit.Visible = false;
            lblDescription.Visible = false;
        }

        public override void InitControls_RelativeLevel( NumericUpDown nudRelativePrimary, NumericUpDown nudRelativeSecondary, Label lblDescription ) {
            nudRelativePrimary.Visible = false;
            nudRelativeSecondary.Visible = false;
            lblDescription.Visible = false;

        }

        public override void InitControls_RelativePosition( NumericUpDown nudRelativePosition, Label lblDescription, Label lblUnit ) {
            if (m_otherMarkerEnabled) {
                nudRelativePosition.Enabled = true;
                // The range is the full x range shifted by the other marker: with Left 0, Right
                // 100 and the other marker at 30, the range is -30..70, and a marker at 50 shows
                // 20.
                nudRelativePosition.Minimum = (decimal)(FullDisplayArea1.Left - m_otherMarkerPosition);
                nudRelativePosition.Maximum = (decimal)(FullDisplayArea1.Right - m_otherMarkerPosition);
                decimal relPos = (decimal)(m_markerPosition - m_otherMarkerPosition);
                SetNudValue(nudRelativePosition, relPos);
            } else {
                // Without a second marker there is no reference, so the box is disabled and its
                // value and range are left unchanged.
                nudRelativePosition.Enabled = false;
            }

            lblUnit.Text = XAxisUnit.ToString();

            int markerDescriptionIndex;
            // The label names the other marker: marker index 0 is described relative to marker 2,
            // any other index relative to marker 1.
            if (m_markerIndex == 0) {
                markerDescriptionIndex = 2;
            } else {
                markerDescriptionIndex = 1;
            }
            lblDescription.Text = string.Format("Position Relative Marker {0:D}", markerDescriptionIndex);
        }

        public override  void UpdateMarkerPosition( NumericUpDown nudPosition ) {
            decimal value = nudPosition.Value;
            // Only the stored position changes; no control is updated here.
            m_markerPosition = (double)value;
        }

        #region private methods

        /// <summary>
        /// Hides the three given controls, the same as InitControls_PrimaryAxis.
        /// </summary>
        private void InitControls_VerticalAxis( NumericUpDown nudPrimary, Label lblUnit, Label lblDescription ) {
            nudPrimary.Visible = false;
            lblUnit.Visible = false;
            lblDescription.Visible = false;
        }

        #endregion
    }
}
