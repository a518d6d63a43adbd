/*
 * An abstract base for the cursor dialog's mode logic: the dialog fills the public axis units,
 * display areas and marker state, then calls the abstract Init* methods so the derived mode can
 * show, hide and range its controls. It also provides two shared helpers. InitSecondaryValue maps
 * a primary-axis value onto the secondary axis through both zoom areas. SetNudValue assigns a
 * value to a NumericUpDown, clamping it to the control's range.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GraphAxes;
using RalleLin;
using RalleLin.Formatting;
using LinePlot;


namespace DataPlot {
    public abstract class CursorDialog_Logic {

        public Unit XAxisUnit;
        public Unit Y1AxisUnit;
        public Unit Y2AxisUnit;
        public bool m_fShowY2;

        /// <summary>
        /// Full and zoomed data ranges for the primary (1) and secondary (2) vertical axes; their
        /// vertical extent is read as Top..Bottom.
        /// </summary>
        public RectangleF FullDisplayArea1;
        public RectangleF FullDisplayArea2;

        public RectangleF ZoomDisplayArea1;
        public RectangleF ZoomDisplayArea2;

        /// <summary>
        /// Derived modes read this to name the other marker: 0 refers to marker 2, any other value
        /// to marker 1.
        /// </summary>
        public uint m_markerIndex;
        public double m_markerPosition;

        /// <summary>
        /// Reference position for relative readouts, used only while m_otherMarkerEnabled is true.
        /// </summary>
        public double m_otherMarkerPosition;
        public double m_otherMarkerPosition2;
        public bool m_otherMarkerEnabled;

        /// <summary>
        /// Set to 10×10 by the constructor until SetWindowSize replaces the values.
        /// </summary>
        protected int windowWidth;
        protected int windowHeight;


        // interface of derived class        
        public abstract void InitControl_LineMarkersGroupBox(Panel lineMarkerBox);
        public abstract void InitControl_LevelMarkersGroupBox(Panel levelMarkerBox);
        public abstract void InitControls_PrimaryAxis(NumericUpDown nudPrimary, Label lblUnit, Label lblDescription);
        public abstract void InitControls_SecondaryAxis(NumericUpDown nudSecondary, Label lblUnit, Label lblDescription);
        public abstract void InitControls_RelativeLevel(NumericUpDown nudRelativePrimary, NumericUpDown nudRelativeSecondary, Label lblDescription);
        public abstract void InitControls_AbsolutePosition(NumericUpDown nudAbsolutePosition, Label lblUnit);
        public abstract void InitControls_RelativePosition(NumericUpDown nudRelativePosition, Label lblDescription, Label lblUnit);
        public abstract void UpdateMarkerPosition(NumericUpDown nudPosition);


        public CursorDialog_Logic() {
            windowWidth = 10;
            windowHeight = 10;

            m_otherMarkerEnabled = false;
            m_otherMarkerPosition = 0.0;
            m_otherMarkerPosition2 = 0.0;
        }

        public void SetWindowSize(int width, int height) {
            windowWidth = width;
            windowHeight = height;

        }

        public void InitSecondaryValue(NumericUpDown nudPrimary, NumericUpDown nudSecondary) {
            // Does nothing when the secondary axis is hidden, leaving nudSecondary untouched.
            if (m_fShowY2) {
              // The display prefix for each axis is chosen from the bottom of its full area
              // (RectangleF.Bottom = Y + Height).
              int primaryFinalPrefixOrder = NumberFormat.GetSuitablePrefixOrder(FullDisplayArea1.Bottom, Y1AxisUnit.PrefixOrder());

              int secondaryFinalPrefixOrder = NumberFormat.GetSuitablePrefixOrder(FullDisplayArea2.Bottom, Y2AxisUnit.PrefixOrder());

              // Converts raw axis values into the prefixed scale shown in the controls: with unit
              // prefix order 0 and chosen order 3, the factor is 10^-3.
              decimal factorFromZoomRatioToPrefixed1 = (decimal)(1 / System.Math.Pow(10, (primaryFinalPrefixOrder - Y1AxisUnit.PrefixOrder())));
              decimal factorFromZoomRatioToPrefixed2 = (decimal)(1 / System.Math.Pow(10, (secondaryFinalPrefixOrder - Y2AxisUnit.PrefixOrder())));
              
              // Primary zoom area and values
              double z1b = ZoomDisplayArea1.Bottom;
              decimal zoomHeight = (decimal)(float)(z1b - ZoomDisplayArea1.Top);
              decimal absZoomHeight = zoomHeight * factorFromZoomRatioToPrefixed1;

              decimal zoomTop = (decimal)ZoomDisplayArea1.Top;
              decimal absoluteVerticalZoomTop = zoomTop * factorFromZoomRatioToPrefixed1;

              // Secondary zoom area and values
              decimal relativeValue = (nudPrimary.Value - absoluteVerticalZoomTop) / absZoomHeight;

              double z2b = ZoomDisplayArea2.Bottom;
              decimal zoom2Height = (decimal)(float)(z2b - ZoomDisplayArea2.Top);
              decimal absZoom2Height = relativeValue * zoom2Height;

              decimal zoom2Top = (decimal)ZoomDisplayArea2.Top;
              // The same fraction applied to the secondary zoom range: top 100, height 40 and
              // fraction 0.25 give 110, which is then scaled by the secondary factor.
              decimal zoom2Value = (zoom2Top + absZoom2Height) * factorFromZoomRatioToPrefixed2;


              // Routed through SetNudValue so a result outside the control's range is clamped
              // rather than thrown.
              SetNudValue(nudSecondary, zoom2Value);
            }
        }

        /// <summary>
        /// Assigning an out-of-range Value to a NumericUpDown throws ArgumentOutOfRangeException.
        /// The catch then uses Maximum for values at or above it and Minimum otherwise, so with a
        /// range of 0..50, 70 becomes 50 and -3 becomes 0.
        /// </summary>
        public void SetNudValue(NumericUpDown nud, decimal newValue) {
            try {
                nud.Value = newValue;
            } catch (ArgumentOutOfRangeException) {
                if (newValue >= nud.Maximum) {
                    nud.Value = nud.Maximum;
                } else {
                    nud.Value = nud.Minimum;
                }
            }
        }

    }
}
