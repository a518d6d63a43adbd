using System;
using System.Windows.Forms;
using RalleLin;
using RalleLin.UserInterface;
using RalleLin.Formatting;

namespace DataPlot
{
    /// <summary>
    /// Dialog logic for horizontal level markers: the position controls are hidden, and only the
    /// primary level and, with the other marker on, its relative level are shown.
    /// </summary>
    public class CursorDialog_Logic_LevelMarkerMode :
        CursorDialog_Logic
    {
        /// <summary>
        /// Display scale per axis. Only index 0 is used here, and it starts at 1, meaning no
        /// rescaling.
        /// </summary>
        protected double[] m_magnitude;

        public CursorDialog_Logic_LevelMarkerMode()		
        {
            m_magnitude = new double[]{1,1};
        }

        #region Public Functions

        /// <summary>
        /// Hides the group box
        /// </summary>
        /// <param name="lineMarkerBox">Line markers group box</param>
        public override void InitControl_LineMarkersGroupBox(Panel lineMarkerBox)
        {
            // Level markers have no line position to edit.
            lineMarkerBox.Visible = false;
        }

        /// <summary>
        /// Leaves the group box as it is
        /// </summary>
        /// <param name="levelMarkerBox">Level markers group box</param>
        public override void InitControl_LevelMarkersGroupBox(Panel levelMarkerBox)
        {
        }

        /// <summary>
        /// Initializes all controls regarding primary axis level.
        /// </summary>
        /// <param name="nudPrimary">The primary axis num up down  range control</param>
        /// <param name="lblUnit">The unit label associated with the nudPrimary control</param>
        /// <param name="lblDescription">The description label associated with the nudPrimary control</param>
        public override void InitControls_PrimaryAxis(
            NumericUpDown nudPrimary, 
            Label lblUnit, 
            Label lblDescription)
        {
            // Only for Ampere and Volt axes is the value rescaled to a display prefix; any other
            // unit is shown unscaled with its own name as the label.
            if ((Y1AxisUnit != Unit.Ampere) && (Y1AxisUnit != Unit.Volt))
            {
                double nudMinimum = this.FullDisplayArea1.Top;
                double nudMaximum = this.FullDisplayArea1.Bottom;
                // A marker outside the full display area would fall outside the spin box range, so
                // the control starts at the minimum instead.
                if( (m_markerPosition >= this.FullDisplayArea1.Top) &&
                    (m_markerPosition <= this.FullDisplayArea1.Bottom) )
                {
                    WinFormUtil.SetupNud(nudPrimary, nudMinimum, nudMaximum, m_markerPosition);
                }
                else
                {
                    WinFormUtil.SetupNud(nudPrimary, nudMinimum, nudMaximum, nudMinimum);
                }
                lblUnit.Text = "[" + Y1AxisUnit.ToString() +"]";
            }
            else
            {
                double originalDisplayMagOrder = Y1AxisUnit.PrefixOrder();
                // The prefix is picked from the bottom of the zoomed area, but the spin box range
                // below covers the full display area.
                int newDisplayMagOrder = NumberFormat.GetSuitablePrefixOrder(ZoomDisplayArea1.Bottom, originalDisplayMagOrder);
                this.SetUnitLabelText(lblUnit, newDisplayMagOrder);
                
                //Calculate the magnitude with respected to the unit
                m_magnitude[0] = Math.Pow(10, newDisplayMagOrder - Y1AxisUnit.PrefixOrder());

                // The spin box shows values divided by m_magnitude[0]; UpdateMarkerPosition
                // multiplies by it again when reading them back.
                double multiplier = 1/m_magnitude[0];

                double nudMinimum = FullDisplayArea1.Top * multiplier;
                double nudMaximum = FullDisplayArea1.Bottom * multiplier;

                WinFormUtil.SetupNud(nudPrimary, nudMinimum, nudMaximum, m_markerPosition * multiplier);
            }
        }

        /// <summary>
        /// Initializes all controls regarding secondary axis level.
        /// </summary>
        /// <param name="nudSecondary">The secondary axis num up down  range control</param>
        /// <param name="lblUnit">The unit label associated with the nudSecondary control</param>
        /// <param name="lblDescription">The description label associated with the nudSecondary control</param>
        public override void InitControls_SecondaryAxis(
            NumericUpDown nudSecondary,
            Label lblUnit,
            Label lblDescription)
        {
            // Disable/Hide all controls regarding second axis
            nudSecondary.Visible = false;
            lblUnit.Visible = false;
            lblDescription.Visible = false;
        }

        /// <summary>
        /// Initializes all controls regarding relative levels.
        /// </summary>
        /// <param name="nudRelativePrimary">The primary axis num up down relative range control</param>
        /// <param name="nudRelativeSecondary">The secondary axis num up down relative range control</param>
        /// <param name="lblDescription">The description label</param>
        public override void InitControls_RelativeLevel(NumericUpDown nudRelativePrimary,
            NumericUpDown nudRelativeSecondary, Label lblDescription)
        {
            // The relative level is shown only when the other marker is on; otherwise all relative
            // controls are hidden.
            if (m_otherMarkerEnabled)
            {
                nudRelativePrimary.Enabled = true;

                // Marker index 0 is shown as relative to marker 3 and any other index as relative
                // to marker 4.
                int relativeMarkerIndex = (m_markerIndex == 0) ? 3 : 4;
                lblDescription.Text = String.Format("Level Relative Marker {0:D}", relativeMarkerIndex);

                // This starting value is replaced in both branches below.
                decimal nudMinimum = 0;
                decimal nudMaximum;
                decimal relativePrimaryPosition;
                if ((Y1AxisUnit != Unit.Ampere) && (Y1AxisUnit != Unit.Volt))
                {
                    // Range and value are given relative to the other marker, so zero means both
                    // markers sit at the same level.
                    nudMinimum = (decimal)(FullDisplayArea1.Top - m_otherMarkerPosition);
                    nudRelativePrimary.Minimum = nudMinimum;

                    nudMaximum = (decimal)(FullDisplayArea1.Bottom - m_otherMarkerPosition);
                    nudRelativePrimary.Maximum = nudMaximum;

                    relativePrimaryPosition = (decimal)(m_markerPosition - m_otherMarkerPosition);
                }
                else
                {
                    double originalDisplayMagOrder = Y1AxisUnit.PrefixOrder();
                    int newDisplayMagOrder = NumberFormat.GetSuitablePrefixOrder(ZoomDisplayArea1.Bottom, originalDisplayMagOrder);
                    
                    double multiplier = Math.Pow(10, newDisplayMagOrder - Y1AxisUnit.PrefixOrder());
                    // Stored so that UpdateMarkerPosition can convert the displayed value back;
                    // this overwrites the value set by InitControls_PrimaryAxis with the same
                    // prefix rule.
                    m_magnitude[0] = multiplier;

                    multiplier = 1/m_magnitude[0];

                    nudMinimum = (decimal)((FullDisplayArea1.Top-m_otherMarkerPosition) * multiplier);
                    nudRelativePrimary.Minimum = nudMinimum;

                    nudMaximum = (decimal)((FullDisplayArea1.Bottom-m_otherMarkerPosition)*multiplier);
                    nudRelativePrimary.Maximum = nudMaximum;

                    relativePrimaryPosition = (decimal)((m_markerPosition - m_otherMarkerPosition) * multiplier);
                }
                // Minimum and Maximum are set before the value so that it is checked against the
                // new range.
                SetNudValue(nudRelativePrimary, relativePrimaryPosition);
            }
            else
            {
                nudRelativePrimary.Visible = false;
                nudRelativeSecondary.Visible = false;
                lblDescription.Visible = false;
            }
        }

        /// <summary>
        /// Initializes all controls regarding absolute position.
        /// </summary>
        /// <param name="nudAbsolutePosition">The absolute position num up down control</param>
        /// <param name="lblUnit">The absolute position unit label</param>
        public override void InitControls_AbsolutePosition(NumericUpDown nudAbsolutePosition, Label lblUnit)
        {
            // Hide the controls
            nudAbsolutePosition.Visible = false;
            lblUnit.Visible = false;
        }

        /// <summary>
        /// Initializes all controls regarding relative position.
        /// </summary>
        /// <param name="nudRelativePosition">The relative position num up down control</param>
        /// <param name="lblDescription">The relative position description label</param>
        /// <param name="lblUnit">The relative position unit label</param>
        public override void InitControls_RelativePosition(NumericUpDown nudRelativePosition, 
            Label lblDescription, Label lblUnit)
        {
            // Hide the controls
            nudRelativePosition.Visible = false;
            lblUnit.Visible = false;
            lblDescription.Visible = false;
        }

        /// <summary>
        /// updates the stored member containing the level marker position
        /// </summary>
        /// <param name="nudPosition">The Num up down for level marker</param>
        public override void UpdateMarkerPosition(NumericUpDown nudPosition)
        {
            decimal tmp = nudPosition.Value;
            // The spin box shows the level scaled by 1/m_magnitude[0], so multiplying by
            // m_magnitude[0] turns the shown value back into the level in Y1AxisUnit. This depends
            // on an InitControls method having set m_magnitude[0] for the current prefix first.
            m_markerPosition = (double)(tmp) * m_magnitude[0];
        }
        #endregion //Public Functions


        #region Protected Functions

        /// <summary>
        /// Sets the Unit's label. Added SI prefix to the unit
        /// </summary>
        /// <param name="lblUnit">The label for unit</param>
        /// <param name="refLevelOrder">The reference level order</param>
        protected void SetUnitLabelText(Label lblUnit, int refLevelOrder)
        {
            // The prefix is added to the ampere or volt unit of Y1AxisUnit, otherwise to a watt unit.
            string unitSymbol = (Y1AxisUnit == Unit.Ampere) ? "A" : ((Y1AxisUnit == Unit.Volt) ? "V" : "W");
            lblUnit.Text = "[" + Unit.GetSIPrefix(refLevelOrder) + unitSymbol + "]";
        }

        #endregion // Protected Functions
    }
}
