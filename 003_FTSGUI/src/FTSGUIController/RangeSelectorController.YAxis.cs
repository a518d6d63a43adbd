using System;
using System.Windows.Forms;
using FTSGUI;
using RalleLin;

namespace FTSGUIController
{
    /// <summary>
    /// This class acts as the control function for the input boxes, which can be used range for the YAxis in the plot.
    /// 
    /// The class is notified whenever the display range of the plot has changed and will update
    /// the input boxes accordingly in selted physical unit.If the user enteres values into 
    /// the textboxes the changed range will be set for the display.
    /// 
    /// </summary>
    internal class MainMenuYRangeSelectorController : RangeSelectorController, IDisplayAwareController
    {

        /// <summary>
        /// Registers the input boxes for min and max RawValues
        /// </summary>
        /// <param name="yMin"></param>
        /// <param name="yMax"></param>
        public void RegisterYMinAndMaxButtons(ToolStripNumericInputBox yMin, ToolStripNumericInputBox yMax)
        {
            m_yMin = yMin;
            m_yMax = yMax;

            m_yMin.TextChanged += new EventHandler(tbYMin_TextChanged);
            m_yMax.TextChanged += new EventHandler(tbYMax_TextChanged);
            m_yMin.Leave += new EventHandler(tbYMin_LostFocus);
            m_yMax.Leave += new EventHandler(tbYMax_LostFocus);
        }

        /// <summary>
        /// Registers the option box
        /// </summary>
        /// <param name="optionBox"></param>
        public void RegisterOptionSelector(ToolStripComboBox optionBox)
        {
            m_yInputOption = optionBox;
            m_yInputOption.SelectedIndexChanged += new EventHandler(cbYRangeOption_SelectedIndexChanged);
        }

        /// <summary>
        /// Registers the unit label
        /// </summary>
        /// <param name="unitLabel"></param>
        public void RegisterUnitLabel(ToolStripLabel unitLabel)
        {
            m_yUnitLabel = unitLabel;
        }

        /// <summary>
        /// Registers the software settings unit
        /// </summary>
        /// <param name="settings"></param>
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
        /// Updates the controls to the state of the plot display, needs to becalled after the
        /// display is registered
        /// </summary>
        public void Update()
        { 
            // Typed but unparsed input must not be overwritten by the display's range.
            if (m_yMin.HasUserChangedValue || m_yMax.HasUserChangedValue)  // prevent updating the display when the user types an entry
            {
                return; // user is in input mode
            }

            DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Left);
            double minValue = displayRange.YMin;
            double maxValue = displayRange.YMax;
            // The display range and the option index are both cached; a changed option alone
            // forces the boxes to be rewritten.
            if (Math.Abs(m_lastMinValue - minValue) < Math.Abs(float.Epsilon) && 
                        Math.Abs(m_lastMaxValue - maxValue) < Math.Abs(float.Epsilon) && m_lastRangeOption == m_yInputOption.SelectedIndex)
            {
                   // The unit label is still refreshed, since the unit can change while the range
                   // stays the same.
                   UpdateUnitLabel(); 
                   return; //the display did not change -> nothing to do for the unit
            }

            m_lastMinValue = minValue;
            m_lastMaxValue = maxValue;
            m_lastRangeOption = m_yInputOption.SelectedIndex;
            // we want to display all Y values in one prefix order. We use the SI with the greatest absolute value

            m_refLevelOrder = UpdateValuesWithPrefixOrder(ref minValue, ref maxValue, m_settings.PrimaryYAxisUnit);
           
            string formatString = GetValueFormatString(minValue, maxValue);

            SetText(m_yMin, minValue, formatString);

            // Option 0 shows min and max; any other option shows the per-division step, e.g. range
            // 0 to 100 with grid density 10 shows 10 in the max box.
            if (AreDisplayingMinAndMaxValue())
            {
                SetText(m_yMax, maxValue, formatString);
            }
            else
            {
                var deltaRange = maxValue - minValue;
                var yRange = deltaRange / m_display.GridDensityY;
                SetText(m_yMax, yRange, formatString);
            }

            UpdateUnitLabel(); 
        }

        /// <summary>
        /// Sets the display range to the minium/maximum range value of the level markers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SetDisplayRangeToLevelMarkerRange(object sender, EventArgs e)
        {
            IMarker[] markers = m_display.LevelMarkers().GetEnabledMarkers();

            if (null != markers && markers.Length == 2)
            {
                double yMin = Math.Min(markers[0].Position, markers[1].Position);
                double yMax = Math.Max(markers[0].Position, markers[1].Position);
                DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Left);

                m_display.EnableAutoZoomY(PlotAxis.Left, false);
                DisplayRange newDisplayRange = new DisplayRange(displayRange.XMin, displayRange.XMax, yMin, yMax);
                UpdateDisplayRange(newDisplayRange);

                // Update runs right away so the boxes show the marker range without waiting for
                // the next display notification.
                this.Update();
              
            }
        }

        /// <summary>
        /// Returns true if the we show min and max value in the boxes
        /// </summary>
        /// <returns></returns>
        private bool AreDisplayingMinAndMaxValue() => (0 == m_yInputOption.SelectedIndex);

        /// <summary>
        /// Reurns a string for the current Input prefix order and settings unit
        /// </summary>
        /// <returns></returns>
        private string GetUnitString()
        {

            string unitString;

            // In power density mode the unit is shown per x unit, e.g. prefix plus unit plus "/"
            // plus the x-axis unit.
            if (m_settings.PrimaryYAxisUnit.CanUseSIPrefix() && m_refLevelOrder != 0)
            {
                if(m_settings.SpectrumDisplay.YAxisPowerMode == AxisPowerMode.PowerDensity) 
                { 
                   unitString = Unit.GetSIPrefix(m_refLevelOrder) + m_settings.PrimaryYAxisUnit.ToStringWithoutPrefix() +"/" + m_settings.xAxisUnit;
                }
                else
                {
                    unitString = Unit.GetSIPrefix(m_refLevelOrder) + m_settings.PrimaryYAxisUnit.ToStringWithoutPrefix();
                }
            }
            else
            {
                if (m_settings.SpectrumDisplay.YAxisPowerMode == AxisPowerMode.PowerDensity)
                {
                    unitString = m_settings.PrimaryYAxisUnit.ToString() + "/" + m_settings.xAxisUnit;
                }
                else
                {
                    unitString = m_settings.PrimaryYAxisUnit.ToString();
                }
            }

            return unitString;
        }

        /// <summary>
        /// Updates the label displaying the used physical unit 
        /// </summary>
        private void UpdateUnitLabel()
        {
            string unitString = GetUnitString();

            if (!unitString.Equals(m_yUnitLabel.Text))
            {
                m_yUnitLabel.Text = unitString;
            }
        }

        #region Event handler
        private void tbYMin_LostFocus(object sender, EventArgs e)
        {
            // Focus moving between the two y boxes does not refresh them, so an edit in progress
            // is not overwritten.
            if (!m_yMax.Focused)
            {
                this.Update();
            }
        }

        private void tbYMax_LostFocus(object sender, EventArgs e)
        {
            if (!m_yMin.Focused)
            {
                this.Update();
            }
        }

        private void tbYMax_TextChanged(object sender, EventArgs e)
        {
            try
            {
                double histValueABS = 0.0;

                if (m_yMax.TryGetValue(ref histValueABS))
                {
                    if (m_settings.PrimaryYAxisUnit.CanUseSIPrefix())
                    {
                        // Converts the displayed prefix back to the unit's own order, inverse of
                        // the scaling in Update.
                        histValueABS = Math.Pow(10.0, m_refLevelOrder - m_settings.PrimaryYAxisUnit.PrefixOrder()) * histValueABS;
                    }
                    DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Left);

                    double yMax;

                    if (AreDisplayingMinAndMaxValue())
                    {
                        yMax = histValueABS;
                    }
                    else
                    {
                        // In step mode the box holds the per-division value, so the maximum is min
                        // plus density times step; 10 per division at density 10 from 0 gives 100.
                        var scaling = m_display.GridDensityY * histValueABS;
                        yMax = displayRange.YMin + scaling;
                    }

                    // Auto-zoom is turned off first, otherwise it would undo the manual range.
                    m_display.EnableAutoZoomY(PlotAxis.Left, false);
                    DisplayRange newDisplayRange = new DisplayRange(displayRange.XMin, displayRange.XMax, displayRange.YMin, yMax);

                    UpdateDisplayRange(newDisplayRange);

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }

        }
        
        private void tbYMin_TextChanged(object sender, EventArgs e)
        {
            try
            {
                double histValueABS = 0.0;

                if (m_yMin.TryGetValue(ref histValueABS))
                {
                    if (m_settings.PrimaryYAxisUnit.CanUseSIPrefix())
                    {
                        histValueABS = Math.Pow(10.0, m_refLevelOrder - m_settings.PrimaryYAxisUnit.PrefixOrder()) * histValueABS;
                    }

                    DisplayRange displayRange = m_display.GetDisplayRange(PlotAxis.Left);

                    double yMin;
                    double yMax;
             

                    if (AreDisplayingMinAndMaxValue())
                    {
                        yMin = histValueABS;
                        yMax = displayRange.YMax;
                    }
                    else
                    {
                        yMin = histValueABS;
                        // In step mode the span is kept and the window moves, so min 5 on a 0 to
                        // 100 range gives 5 to 105.
                        var recentRange = displayRange.YMax - displayRange.YMin;
                        yMax = recentRange + histValueABS;
                    }
                    m_display.EnableAutoZoomY(PlotAxis.Left, false);
                    DisplayRange newDisplayRange = new DisplayRange(displayRange.XMin, displayRange.XMax, yMin, yMax);
                    UpdateDisplayRange(newDisplayRange);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
      
        private void cbYRangeOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            Update();
        }
        #endregion Event handler

        #region private members

        ToolStripNumericInputBox m_yMin;
        ToolStripNumericInputBox m_yMax;

        ToolStripLabel m_yUnitLabel;
        ToolStripComboBox m_yInputOption;
        SoftwareSettings m_settings;

        int m_refLevelOrder = 0;

        // transient values to find out if some other source had changed the range
        double m_lastMinValue;
        double m_lastMaxValue;
        int m_lastRangeOption;

        #endregion private members

    }

}
