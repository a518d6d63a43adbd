using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using FTSGUI;
using RalleLin.Formatting;
using RalleLin;

namespace FTSGUIController
{

    /// <summary>
    /// Tthis class is used to acces the logic used by all boxes in the main window allowing
    /// to select a range in a given unit
    /// </summary>
    internal abstract class RangeSelectorController
    {
        /// <summary>
        /// Values for the range in rawValues. This functions will compute the prefixOrder which
        /// should be used for the range and will scale the values accoringly
        /// </summary>
        /// <param name="minValue">Minimum value</param>
        /// <param name="maxValue">Maximum value</param>
        /// <param name="unit">the physical unit used in the range</param>
        /// <returns>the prefix order used for the values</returns>
        protected int UpdateValuesWithPrefixOrder(ref double minValue, ref double maxValue, Unit unit)
        {
            // Units without SI prefixes leave the values unscaled and report order 0.
            if (unit.CanUseSIPrefix())
            {
                int prefixOrder = GetPreferredPrefixOrder(minValue, maxValue, unit);
                // Rescales from the unit's own prefix order to the chosen one, e.g. unit order 0
                // and chosen order -3 multiply by 1000, so 0.002 becomes 2.
                minValue = Math.Pow(10.0, unit.PrefixOrder() - prefixOrder) * minValue;
                maxValue = Math.Pow(10.0, unit.PrefixOrder() - prefixOrder) * maxValue;
                return prefixOrder;
            }

            return 0;

        }

        /// <summary>
        /// Returns the preferred prefix order for the given range
        /// </summary>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected int GetPreferredPrefixOrder(double minValue, double maxValue, Unit unit)
        {
            if (unit.CanUseSIPrefix())
            {
                // The larger magnitude picks the prefix, so a range like -5000 to 10 is shown in
                // the prefix that suits 5000.
                double absMax = Math.Max(Math.Abs(maxValue), Math.Abs(minValue));
                return NumberFormat.GetSuitablePrefixOrder(absMax, unit.PrefixOrder());
            }

            return 0;
        }

        /// <summary>
        /// Scales the given value which represents an SI value with prefix order inputPrefixOrder
        /// to the given unit
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="inputPrefixOrder">Prefix order used for input value</param>
        /// <param name="unit">Unit which should be converted to</param>
        /// <returns></returns>
        protected double ScaleValueToPrefixOrder(double value, int inputPrefixOrder, Unit unit)
        {

            // Multiplies by 10^(unitOrder - inputOrder); ScaleValueToCurrentPrefixOrder applies
            // the inverse exponent.
            return Math.Pow(10.0, unit.PrefixOrder() - inputPrefixOrder) * value;
        }

        /// <summary>
        /// Returns the format string used to diplay the given range
        /// </summary>
        /// <param name="xMin">Min Value</param>
        /// <param name="xMax">Max value</param>
        /// <returns></returns>
        protected string GetValueFormatString(double xMin, double xMax)
        {
            // Decimals follow the span, not the magnitude, so narrow ranges show more digits.
            int decimalsToDisplay = (int)NumberFormat.GetDecimalsToDisplayForRange((double)(xMax - xMin));

            // Beyond a magnitude of 1e6 scientific notation is used, with two more digits than
            // fixed notation would show.
            if ((Math.Abs(xMax) > 1e6) || (Math.Abs(xMin) > 1e6))
            {
                return "E" + (decimalsToDisplay + 2).ToString("D0");
            }
            else
            {
                return "F" + decimalsToDisplay.ToString("D0");
            }
        }

        /// <summary>
        /// Returns a string representing the given unit and prefix order
        /// </summary>
        /// <param name="prefixOrder"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        protected string GetUnitString(int prefixOrder, Unit unit)
        {
            // Order 0 uses the unit's own text, which may carry its own prefix; other orders swap
            // in the prefix from the order.
            if (0 != prefixOrder)
            {
                return Unit.GetSIPrefix(prefixOrder) + unit.ToStringWithoutPrefix();
            }
            else
            {
                return unit.ToString();
            }
        }

        /// <summary>
        /// Updates the textbox with the given value using the given formatString
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="value"></param>
        /// <param name="formatString"></param>
        protected void SetText(ToolStripNumericInputBox textBox, double value, string formatString)
        {
            // A focused box is never overwritten, so text the user is typing stays put.
            if (!textBox.Focused)
            {
                double convertedValue = value;
                // The invariant culture always writes a dot, which the input box parses first.
                textBox.Text = convertedValue.ToString(formatString, CultureInfo.InvariantCulture.NumberFormat);
            }
        }

        /// <summary>
        /// Updates the display with the given XAxis range and redraws the GUI
        /// </summary>
        /// <param name="newRange"></param>
        protected void UpdateDisplayRange(DisplayRange newRange)
        {
            // Only the primary axis range is set; the caller builds the whole range, x and y
            // together.
            m_display.SetDisplayRange(PlotAxis.Left, newRange);
            m_display.UpdateGraph(false, false);
        }

        protected IDisplay m_display;


    }


    /// <summary>
    /// This class acts as the control function for the input boxes, which can be used to set the
    /// x-axis range displayed in the plot.
    /// 
    /// The class is notified whenever the display range of the plot has changed and will update
    /// the input boxes accordingly. If the user enteres values into the min or max box
    /// the changed range will be written to the graph.
    /// 
    /// </summary>
    internal class MainMenuXRangeSelectorController : RangeSelectorController, IDisplayAwareController
    {
       
        /// <summary>
        /// Registers the input boxes for min and max OPD
        /// </summary>
        /// <param name="xMin"></param>
        /// <param name="xMax"></param>
        public void RegisterXMinAndMaxButtons(ToolStripNumericInputBox xMin, ToolStripNumericInputBox xMax)
        {
            m_xMin = xMin;
            m_xMax = xMax;

            // TextChanged fires on every keystroke, but TryGetValue only yields a value after user
            // typing, so programmatic SetText does not feed back into the display.
            m_xMin.TextChanged += new EventHandler(tbXMin_TextChanged);
            m_xMax.TextChanged += new EventHandler(tbXMax_TextChanged);

            m_xMin.Leave += new EventHandler(tbXMin_LostFocus);
            m_xMax.Leave += new EventHandler(tbXMax_LostFocus);

            // Leave is subscribed again here, so each handler runs twice per focus loss.
            m_xMin.Leave += new EventHandler(tbXMin_LostFocus);
            m_xMax.Leave += new EventHandler(tbXMax_LostFocus);
        }

        /// <summary>
        /// Registers the Range Descriptionlabel
        /// </summary>
        /// <param name="rangeDescriptionLabel"></param>
        public void RegisterRangeDescriptionLabel(ToolStripLabel rangeDescriptionLabel)
        {
            m_xRangeLabel = rangeDescriptionLabel;
        }

        /// <summary>
        /// Registers the unit label
        /// </summary>
        /// <param name="unitLabel"></param>
        public void RegisterUnitLabel(ToolStripLabel unitLabel)
        {
            m_xUnitLabel = unitLabel;
        }

        public void RegisterSettings(SoftwareSettings settings)
        {
            m_settings = settings;
        }

        #region IDisplayAwareController implementation
        /// <summary>
        /// Registers the plot display
        /// </summary>
        /// <param name="display"></param>
        public virtual void RegisterDisplay(IDisplay display)
        {
            m_display = display;
        }
        #endregion IDisplayAwareController implementation
        /// <summary>
        /// Updates the input boxes and labels if the x-axis range of the display has changed
        /// </summary>
        public void Update()
        {
            // While either box holds unparsed user input, the display must not overwrite it.
            if (m_xMin.HasUserChangedValue || m_xMax.HasUserChangedValue)  // prevent updating the display when the user types an entry
            {
                return; // user is in input mode
            }

            DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Left);
            double xMin = displayRange.XMin;
            double xMax = displayRange.XMax;
            // The last range is cached so the boxes are only rewritten when the display range
            // actually moved.
            if (System.Math.Abs(xMin - m_lastXMinValue) < Math.Abs(float.Epsilon) && System.Math.Abs(xMax - m_lastXMaxValue) < Math.Abs(float.Epsilon))
            {
                return; //t he display did not change -> nothing to do for the unit
            }
            m_lastXMinValue = xMin;
            m_lastXMaxValue = xMax;
            
            // The prefix order is frozen while a box has focus, so values typed in one prefix are
            // not reinterpreted mid-edit.
            if (!m_xMin.Focused && !m_xMax.Focused )
            {
                m_inputPrefixOrder = GetPreferredPrefixOrder(xMin, xMax, m_settings.xAxisUnit);
            }
            xMin = ScaleValueToPrefixOrder(xMin, m_inputPrefixOrder, m_settings.xAxisUnit);
            xMax = ScaleValueToPrefixOrder(xMax, m_inputPrefixOrder, m_settings.xAxisUnit);

            string formatString = GetValueFormatString(xMin, xMax);

            SetText(m_xMin, xMin, formatString);
            SetText(m_xMax, xMax, formatString);
           
            UpdateUnitLabel();
            UpdateRangeLabel();
        }

        /// <summary>
        /// Sets the display range to the full display range
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public void DisplayFullXAxisRange(object sender, EventArgs e)
        {
            DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Left);
            DisplayRange fullDisplayRange = m_display.GetFullDisplayRange(PlotAxis.Left);
            // Only x is reset to the full range; the current y range is kept.
            DisplayRange newDisplayRange = new DisplayRange(fullDisplayRange.XMin, fullDisplayRange.XMax, displayRange.YMin, displayRange.YMax);

            UpdateDisplayRange(newDisplayRange);
        }
        /// <summary>
        /// Sets the display range to the minium/maximum range value of the line markers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SetDisplayRangeToLineMarkerRange(object sender, EventArgs e)
        {
            IMarker[] markers = m_display.LineMarkers().GetEnabledMarkers();

            // Only acts when exactly two line markers are enabled; the order of markers does not
            // matter because min and max are taken.
            if (null != markers && markers.Length == 2)
            {
                double xMin = Math.Min(markers[0].Position, markers[1].Position);
                double xMax = Math.Max(markers[0].Position, markers[1].Position);
                DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Left);

                DisplayRange newDisplayRange = new DisplayRange(xMin, xMax, displayRange.YMin, displayRange.YMax);
                UpdateDisplayRange(newDisplayRange);
            }
        }

        #region Text changed event handlers

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void tbXMin_TextChanged(object sender, EventArgs e)
        {
            try
            {
                double xMin = 0;

                // Returns false unless the text came from the user and parses, so programmatic
                // updates do nothing here.
                if (m_xMin.TryGetValue(ref xMin))
                {
                    DisplayRange newDisplayRange;

                    DisplayRange oldDisplayRange = m_display.GetDisplayRange(PlotAxis.Left);
                    // Typed values are in the displayed prefix and are converted back to the
                    // unit's own order before comparing with the display range.
                    xMin = ScaleValueToCurrentPrefixOrder(xMin);

                    // A minimum at or above the current maximum is ignored, so the range never
                    // inverts or collapses.
                    if (xMin < oldDisplayRange.XMax)
                    {
                        DisplayRange displayRange = m_display.GetFullDisplayRange(PlotAxis.Left);
                        // Clamped to the full range, so zooming out cannot go past the data.
                        xMin = Math.Max(xMin, displayRange.XMin);

                        // Skips redrawing when the clamped value equals the current minimum.
                        if (xMin != oldDisplayRange.XMin)
                        {
                            newDisplayRange = new DisplayRange(xMin, oldDisplayRange.XMax, oldDisplayRange.YMin, oldDisplayRange.YMax);
                            UpdateDisplayRange(newDisplayRange);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced, so a bad entry never throws out of the UI event.
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void tbXMax_TextChanged(object sender, EventArgs e)
        {
            try
            {
                double xMax = 0;

                if (m_xMax.TryGetValue(ref xMax))
                {
                    DisplayRange newDisplayRange;
                    DisplayRange oldDisplayRange = m_display.GetDisplayRange(PlotAxis.Left);

                    xMax = ScaleValueToCurrentPrefixOrder(xMax);         
                    // A maximum at or below the current minimum is ignored; the value is then
                    // clamped to the full range's maximum.
                    if (xMax > oldDisplayRange.XMin)
                    {

                        DisplayRange displayRange = m_display.GetFullDisplayRange(PlotAxis.Left);
                        xMax = Math.Min(xMax, displayRange.XMax);

                        if (xMax != oldDisplayRange.XMax)
                        {
                            newDisplayRange = new DisplayRange(oldDisplayRange.XMin, xMax, oldDisplayRange.YMin, oldDisplayRange.YMax);
                            UpdateDisplayRange(newDisplayRange);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }

        /// <summary>
        /// On leaving, the box is reset to the display's actual value, showing any clamping or a
        /// rejected entry.
        /// </summary>
        private void tbXMax_LostFocus(object sender, EventArgs e)
        {            
            DisplayRange oldDisplayRange = m_display.GetDisplayRange(PlotAxis.Left);           
            var xMin = oldDisplayRange.XMin;
            var xMax = oldDisplayRange.XMax;

            xMin = ScaleValueToPrefixOrder(xMin, m_inputPrefixOrder, m_settings.xAxisUnit);
            xMax = ScaleValueToPrefixOrder(xMax, m_inputPrefixOrder, m_settings.xAxisUnit);
            string formatString = GetValueFormatString(xMin, xMax);
            SetText(m_xMax, xMax, formatString);
           
        }

        private void tbXMin_LostFocus(object sender, EventArgs e)
        {
            DisplayRange oldDisplayRange = m_display.GetDisplayRange(PlotAxis.Left);
            var xMin = oldDisplayRange.XMin;
            var xMax = oldDisplayRange.XMax;
            
            xMin = ScaleValueToPrefixOrder(xMin, m_inputPrefixOrder, m_settings.xAxisUnit);
            xMax = ScaleValueToPrefixOrder(xMax, m_inputPrefixOrder, m_settings.xAxisUnit);
            string formatString = GetValueFormatString(xMin, xMax);
            SetText(m_xMin, xMin, formatString);
        }
        /// <summary>
        /// Returns the given value in the current prefix order
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private double ScaleValueToCurrentPrefixOrder(double value)
        {

            if (m_settings.xAxisUnit.CanUseSIPrefix())
            {
                // Inverse of ScaleValueToPrefixOrder: with input order -3 and unit order 0 a typed
                // 2 becomes 0.002.
                return Math.Pow(10.0, m_inputPrefixOrder - m_settings.xAxisUnit.PrefixOrder()) * value;
            }

            return value;
        }
        #endregion

        /// <summary>
        /// Returns a string for the current Input prefix order and settings unit
        /// </summary>
        /// <returns></returns>
        private string GetUnitString()
        {
            return GetUnitString(m_inputPrefixOrder, m_settings.xAxisUnit);
        }

        /// <summary>
        /// Updates the label displaying the used physical unit 
        /// </summary>
        private void UpdateUnitLabel()
        {
            string unitString = GetUnitString();

            // The label is only assigned when the text differs, avoiding needless repaints.
            if (!unitString.Equals(m_xUnitLabel.Text))
            {
                m_xUnitLabel.Text = unitString;
            }
        }

        /// <summary>
        /// Updates the label displaying range label
        /// </summary>
        private void UpdateRangeLabel()
        {
            {
                
                // OPD is the label text when no spectrum is shown; in spectrum mode the unit
                // description goes in.
                string labelString = "Zoom OPD Range";
                if (m_settings.IsShowingSpectrum)
                {
                    string spectrumString = " Range";
                    labelString = "Zoom " + m_settings.xAxisUnit.Description() + spectrumString;
                }
               

              
                if (!labelString.Equals(m_xRangeLabel.Text))
                {
                    m_xRangeLabel.Text = labelString;
                }
            }
        }

        #region private members

        private ToolStripNumericInputBox m_xMin;
        private ToolStripNumericInputBox m_xMax;

        private ToolStripLabel m_xRangeLabel;
        private ToolStripLabel m_xUnitLabel;

        private SoftwareSettings m_settings;

        // transient values to find out if some other source had changed the range
        double m_lastXMinValue;
        double m_lastXMaxValue;

        /// <summary>
        /// Order last chosen for the boxes; typed values are read back with it, so it must match
        /// what is on screen.
        /// </summary>
        int m_inputPrefixOrder = 0;

        #endregion private members
    }

}
