/*
 * Moves setup values between one shared parameter query panel and the tag of the selected tree
 * node, which is either an analysis result or a device status. Each LoadNewNode overload puts the
 * panel into the options panel, retitles it for the node's source, and then fills it; for an
 * analysis node it turns each query section on only when the controller's option set lists the
 * matching key. SaveSettingsOfNode writes back the sections that are both listed and currently
 * queried, then copies the panel's parameter selection onto the tag. RegisterDisplay must be
 * called before an analysis node with an X range is loaded, because the range code reads the
 * display's unit and full range.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Analysis;

namespace FTSGUIController.LongTermTracking
{
    internal class TimeSeriesSetupController_ParameterSelection : IDisplayAwareController
    {
        /// <summary>
        /// Set only by RegisterDisplay; it gives the X unit for range conversion and the full
        /// display range for tags that have no X range of their own.
        /// </summary>
        private IDisplay m_mainWindowDisplay;
        /// <summary>
        /// One panel serves every node. Each load overwrites its query flags and values, so a
        /// node's edits have to be saved before the next node is loaded.
        /// </summary>
        private ILongTermParameterQuery m_userInterfacePanel;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TimeSeriesSetupController_ParameterSelection(ILongTermParameterQuery userInterface)
        {
            m_userInterfacePanel = userInterface;
        }

        /// <summary>
        /// Nothing is saved when the tag is null, or when an options panel is passed that still has
        /// no controls. An analysis tag without a controller is not a device tag either, so nothing
        /// is saved for it.
        /// </summary>
        public void SaveSettingsOfNode(object nodeTag, Panel optionsPanel)
        {
            if (null != nodeTag && (optionsPanel == null || optionsPanel.Controls.Count != 0))
            {
                LongTermSetup_AnalysisResult analysisSetup = nodeTag as LongTermSetup_AnalysisResult;
                if ((null != analysisSetup) && (null != analysisSetup.controller))
                {
                    this.SaveSettings_AnalysisResult(analysisSetup);
                    return;
                }

                LongTermSetup_DeviceStatus deviceSetup = nodeTag as LongTermSetup_DeviceStatus;
                if (null != deviceSetup)
                {
                    // Device tags have no option values, so only the panel's parameter selection
                    // is stored.
                    deviceSetup.parameters = m_userInterfacePanel.Parameters;
                    return;
                }
            }
        }

        /// <summary>
        /// Device status nodes use none of the analysis option sections, so all six query flags are
        /// cleared and only the parameter list is shown.
        /// </summary>
        public void LoadNewNode(LongTermSetup_DeviceStatus nodeTag, Panel optionsPanel)
        {
            // A null tag gives no source name, so only the panel is attached.
            UpdateOptionsPanel(optionsPanel, null != nodeTag ? nodeTag.Source : null);

            if (null != nodeTag)
            {
                m_userInterfacePanel.QueryXAxisRange = false;
                m_userInterfacePanel.QueryThreshold = false;
                m_userInterfacePanel.QueryMinStrength = false;
                m_userInterfacePanel.QueryArraySize = false;
                m_userInterfacePanel.QueryAverageNum = false;
                m_userInterfacePanel.QueryPositions = false;
                m_userInterfacePanel.Parameters = nodeTag.parameters;
                m_userInterfacePanel.UpdateDisplay();
            }
        }

        public void LoadNewNode(LongTermSetup_AnalysisResult nodeTag, Panel optionsPanel)
        {
            // As with the device overload, a null tag gives no source name.
            UpdateOptionsPanel(optionsPanel, null != nodeTag ? nodeTag.Source : null);
            if (null != nodeTag)
            {
                // When the tag has no controller, only the panel titles change, and the flags and
                // parameters from the previously loaded node stay in the panel.
                IAnalysisController analyzer = nodeTag.controller;
                if (null != analyzer)
                {
                    // Each Load call below sets its section's query flag from the matching key in
                    // this set and fills the section only when the flag is set.
                    HashSet<string> parameterNames = analyzer.Options.ListAllParameters();
                    LoadXAxisRange(nodeTag, NeedsXAxisRange(parameterNames));
                    LoadThreshold(nodeTag, NeedsThreshold(parameterNames));
                    LoadMinStrength(nodeTag, NeedsMinStrength(parameterNames));
                    LoadAverageNum(nodeTag, NeedsAverage(parameterNames));
                    LoadPositions(nodeTag, NeedsPositions(parameterNames));
                    LoadArraySize(nodeTag, NeedsArraySize(parameterNames));

                    // Refresh the displayed parameters
                    m_userInterfacePanel.Parameters = nodeTag.parameters;
                    m_userInterfacePanel.UpdateDisplay();
                }
            }
        }

        /// <summary>
        /// Also passes the display to the panel.
        /// </summary>
        public virtual void RegisterDisplay(IDisplay display)
        {
            m_userInterfacePanel.RegisterDisplay(display);
            m_mainWindowDisplay = display;
        }

        /// <summary>
        /// The X range section depends on XMin alone, but saving it writes both XMin and XMax.
        /// </summary>
        private bool NeedsXAxisRange(HashSet<string> parameterNames)
        {
            return parameterNames.Contains(FTSAnalysisOptions.XMin);
        }

        private bool NeedsThreshold(HashSet<string> parameterNames)
        {
            return parameterNames.Contains(FTSAnalysisOptions.Threshold);
        }

        private bool NeedsMinStrength(HashSet<string> parameterNames)
        {
            return parameterNames.Contains(FTSAnalysisOptions.MinStrength);
        }

        private bool NeedsAverage(HashSet<string> parameterNames)
        {
            return parameterNames.Contains(FTSAnalysisOptions.Average);
        }

        private bool NeedsPositions(HashSet<string> parameterNames)
        {
            return parameterNames.Contains(FTSAnalysisOptions.Positions);
        }

        private bool NeedsArraySize(HashSet<string> parameterNames)
        {
            // The array size section is keyed on the MaxNumber option.
            return parameterNames.Contains(FTSAnalysisOptions.MaxNumber);
        }

        /// <summary>
        /// Stores the low end of the panel's selected range as XMin and the high end as XMax,
        /// replacing any values already in the options.
        /// </summary>
        private void SaveSelectedXAxisRange(LongTermSetup_AnalysisResult tag)
        {
            XAxisRange selectedRange = m_userInterfacePanel.GetSelectedXAxisRange();
            PhysicalValue lowValue = selectedRange.LowValue();
            tag.controller.Options.Parameters[FTSAnalysisOptions.XMin] = lowValue;

            XAxisRange selectableRange = m_userInterfacePanel.GetSelectedXAxisRange();
            PhysicalValue highValue = selectableRange.HighValue();
            tag.controller.Options.Parameters[FTSAnalysisOptions.XMax] = highValue;
        }

        private void SaveSetThreshold(LongTermSetup_AnalysisResult tag)
        {
            PhysicalValue thresholdValue = m_userInterfacePanel.SelectedThreshold;
            tag.controller.Options.Parameters[FTSAnalysisOptions.Threshold] = thresholdValue;
        }

        /// <summary>
        /// The panel holds a plain dB number, so it is wrapped with a dB unit before it is stored.
        /// </summary>
        private void SaveSetMinStrength(LongTermSetup_AnalysisResult tag)
        {
            PhysicalValue minStrengthValue =
                new PhysicalValue(m_userInterfacePanel.SelectedMinStrength_dB, new dBUnit());
            tag.controller.Options.Parameters[FTSAnalysisOptions.MinStrength] = minStrengthValue;
        }

        /// <summary>
        /// The average count is stored as a number with a null unit.
        /// </summary>
        private void SaveSetAverageNum(LongTermSetup_AnalysisResult tag)
        {
            PhysicalValue averageValue =
                new PhysicalValue(m_userInterfacePanel.SelectedAverageNum, null);
            tag.controller.Options.Parameters[FTSAnalysisOptions.Average] = averageValue;
        }

        /// <summary>
        /// Positions are not kept in the options dictionary. They are kept as markers in the
        /// controller's last result, and if that result is not FixedMarkerData nothing is saved.
        /// The old markers are cleared first, so the result ends up with exactly the panel's
        /// positions, each in the panel's position unit and tagged with this tag's index as trace
        /// index.
        /// </summary>
        private void SaveSetPositions(LongTermSetup_AnalysisResult tag)
        {
            IEnumerable<double> selectedPositions = m_userInterfacePanel.SelectedPositions;
            Unit unit = m_userInterfacePanel.PositionsUnit;

            FixedMarkerData markerData = tag.controller.LastResult as FixedMarkerData;
            if (null == markerData)
            {
                return;
            }
            markerData.Clear();
            foreach (var position in selectedPositions)
            {
                FixedMarker marker = new FixedMarker();
                PhysicalValue posVal = new PhysicalValue(position, unit);
                marker.Position = posVal;
                marker.TraceIndex = (uint) tag.Index;
                markerData.AddMarker(marker);
            }
        }

        /// <summary>
        /// Stored without a unit; LoadArraySize clamps the value to 1..2048 when the node is loaded
        /// again.
        /// </summary>
        private void SaveSetArraySize(LongTermSetup_AnalysisResult tag)
        {
            uint selectedSize = (uint)m_userInterfacePanel.SelectedArraySize;
            PhysicalValue arraySizeValue = new PhysicalValue(selectedSize, new NoUnit());
            tag.controller.Options.Parameters[FTSAnalysisOptions.MaxNumber] = arraySizeValue;
        }

        /// <summary>
        /// Loads the X axis range from the tag into the user interface.
        /// </summary>
        private void LoadXAxisRange(LongTermSetup_AnalysisResult tag, bool enable)
        {
            m_userInterfacePanel.QueryXAxisRange = enable;

            if (enable)
            {
                // When the tag has no range of its own, the selectable range is the full display
                // range.
                XAxisRange selectableRange = GetSelectableRange(tag);
                XAxisRange analyzedRange = GetAnalyzedRange(tag);

                PhysicalValue excitationValue;
                // When the options hold no excitation wavelength, double.MaxValue is passed to the
                // conversion.
                double excitationWavelength = double.MaxValue;
                if (tag.controller.Options.Parameters.TryGetValue(FTSAnalysisOptions.ExcitationWavelength, out excitationValue))
                {
                    excitationWavelength = excitationValue.value;
                }

                try
                {
                    // The stored range is converted into the display's current X unit. If that
                    // conversion throws ConversionException, the whole selectable range is shown
                    // as the analyzed range.
                    analyzedRange = m_mainWindowDisplay.GetXAxisUnit().ConvertValueTo(analyzedRange,
                                                                                      excitationWavelength);
                }
                catch (ConversionException)
                {
                    analyzedRange = selectableRange;
                }

                m_userInterfacePanel.SetupXAxisRange(selectableRange, analyzedRange);
            }
        }

        /// <summary>
        /// With no stored threshold, the panel keeps the threshold left by the previously loaded
        /// node.
        /// </summary>
        private void LoadThreshold(LongTermSetup_AnalysisResult tag, bool enable)
        {
            m_userInterfacePanel.QueryThreshold = enable;

            if (enable)
            {
                PhysicalValue value;
                if (tag.controller.Options.Parameters.TryGetValue(FTSAnalysisOptions.Threshold, out value))
                {
                    m_userInterfacePanel.SelectedThreshold = value;
                }
            }
        }

        private void LoadMinStrength(LongTermSetup_AnalysisResult tag, bool enable)
        {
            m_userInterfacePanel.QueryMinStrength = enable;

            if (enable)
            {
                PhysicalValue value;
                // A missing MinStrength shows as 1.0 in the panel.
                if (!tag.controller.Options.Parameters.TryGetValue(FTSAnalysisOptions.MinStrength, out value))
                {
                    value.value = 1.0;
                }

                m_userInterfacePanel.SelectedMinStrength_dB = value.value;

                IAnalysisController analyzer = tag.controller;
                // The section label is the controller's own name for the MinStrength option.
                m_userInterfacePanel.MinStrengthName = analyzer.GetParameterName(
                    FTSAnalysisOptions.MinStrength);
            }
        }

        /// <summary>
        /// A missing Average shows as 1, and so does a negative stored value. Any other value is
        /// cut to a whole number by the uint cast, so 3.7 shows as 3.
        /// </summary>
        private void LoadAverageNum(LongTermSetup_AnalysisResult tag, bool enable)
        {
            m_userInterfacePanel.QueryAverageNum = enable;

            if (enable)
            {
                PhysicalValue value;
                if (!tag.controller.Options.Parameters.TryGetValue(FTSAnalysisOptions.Average, out value))
                {
                    value.value = 1.0;
                }

                if (value.value >= 0)
                {
                    m_userInterfacePanel.SelectedAverageNum = (uint)value.value;
                }
                else
                {
                    m_userInterfacePanel.SelectedAverageNum = 1;
                }
            }
        }

        /// <summary>
        /// Positions are read from the markers in the controller's last result. If that result is
        /// not FixedMarkerData, the panel keeps its previous positions, but the unit is still taken
        /// from the tag's X axis unit.
        /// </summary>
        private void LoadPositions(LongTermSetup_AnalysisResult tag, bool enable)
        {
            m_userInterfacePanel.QueryPositions = enable;

            if (enable)
            {
                FixedMarkerData fixedMarkers = tag.controller.LastResult as FixedMarkerData;

                if (null != fixedMarkers)
                {
                    List<double> currentPositions = new List<double>();
                    for (int index = 0; index < fixedMarkers.Number; ++index)
                    {
                        currentPositions.Add(fixedMarkers.MarkerPosition(index));
                    }

                    m_userInterfacePanel.SelectedPositions = currentPositions;
                }
                m_userInterfacePanel.PositionsUnit = tag.xAxisUnit;
            }
        }

        /// <summary>
        /// A stored MaxNumber is cut to a uint and clamped to 1..2048, so 0 shows as 1 and 5000
        /// shows as 2048. When it is missing, the panel keeps its previous size; the label is set
        /// in both cases.
        /// </summary>
        private void LoadArraySize(LongTermSetup_AnalysisResult tag, bool enable)
        {
            m_userInterfacePanel.QueryArraySize = enable;

            if (enable)
            {
                PhysicalValue arraySize;
                if (tag.controller.Options.Parameters.TryGetValue(FTSAnalysisOptions.MaxNumber, out arraySize))
                {
                    var size = (uint)(arraySize.value);
                    m_userInterfacePanel.SelectedArraySize = System.Math.Max((uint)1, System.Math.Min((uint)2048, size));
                }

                IAnalysisController analyzer = tag.controller;
                m_userInterfacePanel.ArraySizeName = analyzer.GetParameterName(FTSAnalysisOptions.MaxNumber);
            }
        }

        /// <summary>
        /// Every direct child of the query panel is retitled. The child named gb_Parameters becomes
        /// "Parameters for &lt;source&gt;" and every other child becomes "Options for
        /// &lt;source&gt;", so a source of "Trace A" gives "Options for Trace A". A null or empty
        /// source leaves the titles as they are.
        /// </summary>
        private void UpdateOptionsPanel(Panel optionsPanel, string nodeTag)
        {
            var control = m_userInterfacePanel as Control;

            // Update group box title text
            if (null != control)
            {
                foreach (Control childControl in control.Controls)
                {
                    if (!string.IsNullOrEmpty(nodeTag))
                    {
                        string groupName = "gb_Parameters";
                        if (childControl.Name.Equals(groupName))
                        {
                            childControl.Text = "Parameters";
                        }
                        else
                        {
                            childControl.Text = "Options";
                        }

                        childControl.Text = childControl.Text + " for " + nodeTag;
                    }
                }
            }

            // The panel is docked into the options panel only while the options panel is empty, so
            // repeated loads reuse the instance already attached.
            if (null != optionsPanel && optionsPanel.Controls.Count <= 0)
            {
                control.Dock = DockStyle.Fill;
                optionsPanel.Controls.Add(control);
            }
        }

        /// <summary>
        /// Relies on the query flags set by the last LoadNewNode call, so it expects the node being
        /// saved to be the one loaded last.
        /// </summary>
        private void SaveSettings_AnalysisResult(LongTermSetup_AnalysisResult aSetupTag)
        {
            HashSet<string> parameterNames = aSetupTag.controller.Options.ListAllParameters();

            if (parameterNames.Contains(FTSAnalysisOptions.XMin) && m_userInterfacePanel.QueryXAxisRange)
            {
                SaveSelectedXAxisRange(aSetupTag);
            }

            if (parameterNames.Contains(FTSAnalysisOptions.Threshold) && m_userInterfacePanel.QueryThreshold)
            {
                SaveSetThreshold(aSetupTag);
            }

            if (parameterNames.Contains(FTSAnalysisOptions.MaxNumber) && m_userInterfacePanel.QueryArraySize)
            {
                SaveSetArraySize(aSetupTag);
            }

            if (parameterNames.Contains(FTSAnalysisOptions.MinStrength) && m_userInterfacePanel.QueryMinStrength)
            {
                SaveSetMinStrength(aSetupTag);
            }

            if (parameterNames.Contains(FTSAnalysisOptions.Average) && m_userInterfacePanel.QueryAverageNum)
            {
                SaveSetAverageNum(aSetupTag);
            }

            if (parameterNames.Contains(FTSAnalysisOptions.Positions) && m_userInterfacePanel.QueryPositions)
            {
                SaveSetPositions(aSetupTag);
            }

            // The parameter selection is stored for every analysis tag that gets here, even when
            // no option section was saved.
            aSetupTag.parameters = m_userInterfacePanel.Parameters;
        }

        /// <summary>
        /// Returns the X axis range that has been analyzed based on the tag.
        /// </summary>
        private XAxisRange GetAnalyzedRange(LongTermSetup_AnalysisResult curTag)
        {
            RalleLin.PhysicalValue xLowValue = new RalleLin.PhysicalValue();
            RalleLin.PhysicalValue xHighValue = new RalleLin.PhysicalValue();
            bool lowEnabled = curTag.controller.Options.Parameters.TryGetValue(FTSAnalysisOptions.XMin, out xLowValue);
            bool highEnabled = curTag.controller.Options.Parameters.TryGetValue(FTSAnalysisOptions.XMax, out xHighValue);

            // A missing end becomes -1.0 and takes the unit of the end that exists. For example,
            // only XMax = 1600 gives -1.0..1600 in XMax's unit, and with neither end the range is
            // -1.0..-1.0 in pixels.
            if (lowEnabled && highEnabled)
            {
                return new XAxisRange(xLowValue.value, xHighValue.value, xLowValue.unit);
            }
            else if (!lowEnabled && highEnabled)
            {
                return new XAxisRange(-1.0, xHighValue.value, xHighValue.unit);
            }
            else if (lowEnabled && !highEnabled)
            {
                return new XAxisRange(xLowValue.value, -1.0, xLowValue.unit);
            }
            else
            {
                return new XAxisRange(-1.0, -1.0, Unit.Create(Unit.pixels));
            }
        }

        /// <summary>
        /// Gets the selectable range of the currently selected tag.
        /// </summary>
        private XAxisRange GetSelectableRange(LongTermSetup_AnalysisResult curTag)
        {
            // Uses the display's full bottom-axis range, in the display's current X unit.
            if (curTag.xAxisRange.IsEmpty)
            {
                DisplayRange displayRange = m_mainWindowDisplay.GetFullDisplayRange(PlotAxis.Bottom);
                Unit unit = m_mainWindowDisplay.GetXAxisUnit();
                return new XAxisRange(displayRange.XMin, displayRange.XMax, unit);
            }

            return curTag.xAxisRange;
        }
    }
}
