/*
 * Connects the main FTS plot, a secondary line plot, the trace and data collections, the software
 * settings and the analysis results, so that the plot follows what the user has chosen. After
 * construction, the Register methods must supply the traces, settings, data and, optionally, fixed
 * markers; UpdateDataDisplay and the unit-change handlers read these fields without checking them
 * first. UpdateDataDisplay is the central refresh: it pushes fixed markers, analysis symbols, axis
 * units and Y floors to the view, asks the view to redraw, and then updates the secondary
 * display's highlight. Unit-change handlers convert markers and zoom ranges from the old unit to
 * the new one, then call UpdateDataDisplay. Grid and tick edits made in the view flow the other
 * way, into the settings, and raise ModifiedUserSettings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using DataPlot;
using LinePlot;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Settings;
using RalleLin.Threading;

namespace FTSGUI
{
    /// <summary>
    /// Controller class for the display of FTS data.
    /// </summary>
    internal class DisplayController
    {
        //EXCLUDE_CS_BEGIN
        //EXCLUDE_DOT_RAW_BEGIN
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "Need event here for additional object using this class.")]
        //EXCLUDE_DOT_RAW_END
        //EXCLUDE_CS_END
        public event EventHandler ModifiedUserSettings;
        /// <summary>
        /// Null until RegisterFixedMarkers is called; RegisterFixedMarkersWithDisplay treats null
        /// as "no fixed markers" and does nothing.
        /// </summary>
        private FixedMarkerAnalysisController m_fixedMarkers;
        /// <summary>
        /// Created in RegisterFixedMarkers and reused: it is cleared and refilled on every display
        /// update, then handed to the view.
        /// </summary>
        private System.Collections.Generic.List<FixedMarkerDisplayInfo> m_fixedMarkerDisplayInfo;

        /// <summary>
        /// The primary plot; every marker, zoom range and axis unit this class changes lives in
        /// this control's state.
        /// </summary>
        private DataPlotControl m_view;
        /// <summary>
        /// May be null; RegisterAnalysisResultsWithDisplay then clears the analysis symbols instead
        /// of drawing them.
        /// </summary>
        private IAnalysisManager m_analysis;
        /// <summary>
        /// Source of the active trace index, trace visibility and excitation wavelength; set by
        /// RegisterTraces.
        /// </summary>
        private ITraceCollection m_traces;
        /// <summary>
        /// Set by RegisterSettings; the view event handlers and most public methods dereference it,
        /// so it must be registered before the view can raise grid or tick events.
        /// </summary>
        private SoftwareSettings m_settings;
        /// <summary>
        /// Owns the secondary plot; this class only forwards data, highlight ranges and settings
        /// changes to it.
        /// </summary>
        private SecondaryDisplayController m_secondaryDisplayController;
        private int saveSecondaryXaxis;

        /// <summary>
        /// Constructor to create the DisplayController object.
        /// </summary>
        /// <param name="primary">The main display.</param>
        /// <param name="secondary">The secondary display.</param>
        /// <param name="c">The analysis manager.</param>
        public DisplayController(DataPlotControl primary, LinePlotControl secondary, IAnalysisManager c)
        {
            // The view and analysis manager are stored first because the event subscriptions below
            // target this instance's handlers, which use m_view.
            m_view = primary;
            m_analysis = c;

            // The secondary plot is wrapped at once, so GetSecondary and RegisterData work before
            // any traces are registered.
            m_secondaryDisplayController = new SecondaryDisplayController(secondary);

            // These four subscriptions carry grid-density and tick-mark edits made in the view
            // back into m_settings and out through ModifiedUserSettings.
            m_view.HorizontalGridDensityChanged += Display_HorizontalGridDensityChange;
            m_view.VerticalGridDensityChanged += Display_VerticalGridDensityChange;
            m_view.HorizontalTickPropertyChanged += Display_HorizontalTickPropertyChange;
            m_view.VerticalTickPropertyChanged += Display_VerticalTickPropertyChange;
        }

        public void RegisterTraces(ITraceCollection t)
        {
            // The same collection is kept here for active-trace and visibility lookups and is also
            // given to the view for drawing.
            m_traces = t;
            m_view.Traces = t;
        }

        public void RegisterSettings(SoftwareSettings s)
        {
            // Only stores the reference; nothing is applied to the view until OnUserSettingsChange
            // or UpdateDataDisplay runs.
            m_settings = s;
        }

        //EXCLUDE_CS_BEGIN
        /// <summary>
        /// Rgisters a collection of TraceCollection datastructures with this class.
        /// </summary>
        /// <param name="d">The collection of traces.</param>
        //EXCLUDE_DOT_RAW_BEGIN
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        //EXCLUDE_DOT_RAW_END
        //EXCLUDE_CS_END
        public void RegisterData(IDataCollection d)
        {
            // The data goes to both displays so the secondary plot and the primary view draw from
            // the same collection.
            m_secondaryDisplayController.RegisterTraces(d);
            m_view.Data = d;
        }

        /// <summary>
        /// Registers fixed marker collections with this class.
        /// </summary>
        /// <param name="f">The fixed marker controller.</param>
        public virtual void RegisterFixedMarkers(FixedMarkerAnalysisController f)
        {
            // Replacing the controller also replaces the display list, so markers built for an
            // earlier controller are not reused.
            m_fixedMarkers = f;
            m_fixedMarkerDisplayInfo = new System.Collections.Generic.List<FixedMarkerDisplayInfo>();
        }

        /// <summary>
        /// Performs needed actions to change the xAxis unit.
        /// </summary>
        /// <param name="newUnit">The new XAxis unit to use.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need a catch-all-strategy here to by pass unexpected problems.")]
        public virtual void OnXAxisUnitChange(Unit newUnit)
        {
            // View state may only be touched on the UI thread, so calls from other threads
            // re-enter this method through the view's Invoke.
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    m_view.Invoke(new System.Action<Unit>(OnXAxisUnitChange), newUnit);
                }
                catch (Exception)
                {
                    // Any failure of the marshalled call is swallowed and the unit change is
                    // dropped.
                    return;
                }
            }
            else
            {
                // The old unit must be read before anything changes, because every conversion
                // below goes from this unit to newUnit.
                Unit oldXAxisUnit = m_view.XAxisUnit;

                // With no arrays or curves displayed there is nothing to convert, so the whole
                // change is skipped, including the zoom-area restore.
                if (0 < m_view.DisplayedArrayNum || 0 < m_view.DisplayedCurveNum)
                {
                    // Looked up once and used for both the marker and the range conversions; it
                    // falls back to the settings value when the active trace has no spectrum.
                    double excitationWavelength = GetActiveExcitationWavelength();
                    for (int i = 0; i < m_view.m_lineMarker.Count(); i++)
                    {
                        // Disabled line markers keep their stored position in the old unit.
                        if (m_view.m_lineMarker.op_Subscript(i).IsEnabled)
                        {
                            m_view.m_lineMarker.op_Subscript(i).Position = newUnit.ConvertValueTo(m_view.m_lineMarker.op_Subscript(i).Position, oldXAxisUnit, excitationWavelength);
                        }
                    }

                    // At most one saved zoom area is applied, taken from the first display type
                    // that is showing and still flagged; clearing the flag means a saved area is
                    // restored only once.
                    if (m_settings.IsShowingSpectrum && m_settings.SpectrumDisplay.serializeZoomArea)
                    {
                        System.Drawing.RectangleF loadArea = m_settings.SpectrumDisplay.ZoomArea;
                        m_view.set_ZoomArea(PlotAxis.Left, loadArea);

                        m_settings.SpectrumDisplay.serializeZoomArea = false;
                    }
                    else if (m_settings.IsShowingInterferogram && m_settings.InterferogramDisplay.serializeZoomArea)
                    {
                        System.Drawing.RectangleF loadArea = m_settings.InterferogramDisplay.ZoomArea;
                        m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                        m_settings.InterferogramDisplay.serializeZoomArea = false;
                    }
                    else if (m_settings.IsShowingRawInterferogram && m_settings.RawInterferogramDisplay.serializeZoomArea)
                    {
                        System.Drawing.RectangleF loadArea = m_settings.RawInterferogramDisplay.ZoomArea;
                        m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                        m_settings.RawInterferogramDisplay.serializeZoomArea = false;
                    }
                    else if (m_settings.IsShowingOscilloscopeSampling && m_settings.OscilloscopeSamplingDisplay.serializeZoomArea)
                    {
                        System.Drawing.RectangleF loadArea = m_settings.OscilloscopeSamplingDisplay.ZoomArea;
                        m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                        m_settings.OscilloscopeSamplingDisplay.serializeZoomArea = false;
                    }
                    else if (m_settings.IsShowingRawSpectrum && m_settings.RawSpectrumDisplay.serializeZoomArea)
                    {
                        System.Drawing.RectangleF loadArea = m_settings.RawSpectrumDisplay.ZoomArea;
                        m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                        m_settings.RawSpectrumDisplay.serializeZoomArea = false;
                    }

                    // The bottom zoom range is converted as a pair through XAxisRange rather than
                    // value by value, using Low and High for the new min and max.
                    double zoomRangeMax = m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.max;
                    XAxisRange zoomRange = new XAxisRange(m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.min, zoomRangeMax, oldXAxisUnit);
                    XAxisRange newZoomRange = newUnit.ConvertValueTo(zoomRange, excitationWavelength);
                    m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.min = newZoomRange.Low;
                    m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.max = newZoomRange.High;

                    // Fade-out is turned off for this redraw and put back afterwards.
                    bool tempEnableFadeOut = m_view.EnableFadeOut;
                    m_view.EnableFadeOut = false;

                    // The converted range is captured before UpdateDataDisplay and reapplied with
                    // SetBottomAxis afterwards, so the range applied is the converted one even if
                    // the update changes the stored range.
                    double min = m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.min;
                    double max = m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.max;

                    UpdateDataDisplay(false, false, false);
                    m_view.EnableFadeOut = tempEnableFadeOut;
                    m_view.SetBottomAxis(min, max, true);
                    // Returns keyboard focus to the graph after the unit switch.
                    m_view.SetFocusOnGraph();
                }
            }
        }

        /// <summary>
        /// Performs needed actions to change the yAxis unit.
        /// </summary>
        /// <param name="newUnit">The new YAxis unit to use.</param>
        public virtual void OnPrimaryYAxisUnitChange(Unit newUnit)
        {
            // Read before any marker or range conversion, since each conversion needs the unit the
            // stored values are currently in.
            Unit oldYAxisUnit = m_view.get_YAxisUnit(PlotAxis.Left);

            ushort markerIdx = 0;

            // Convert Level Markers
            for (markerIdx = 0; markerIdx < 2; ++markerIdx)
            {
                ChangeLevelMarkerYAxisUnit((ushort)markerIdx, newUnit, (int)oldYAxisUnit);
            }

            // Convert Line Markers
            for (markerIdx = 0; markerIdx < 2; ++markerIdx)
            {
                ChangeLineMarkerYAxisUnit((ushort)markerIdx, newUnit, (int)oldYAxisUnit);
            }

            // The lock state is saved here and restored at the end, so the rescale requested below
            // does not leave the user's lock changed.
            bool lockedY = m_view.get_LockedY(PlotAxis.Left);
            // When the axis auto-zooms freely, the range is converted only if a min or max limit
            // is on; with no limits it is left to the Y rescale requested from UpdateDataDisplay.
            // A locked or manual axis always gets its range converted.
            if (m_view.m_displaySettings[PlotAxis.Left].autoZoom && !lockedY)
            {
                if (m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.isMinLimitOn || m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.isMaxLimitOn)
                {
                    ChangeDisplayZoomRangeYAxisUnit_LimitedRange(newUnit, (int)oldYAxisUnit);
                }
            }
            else
            {
                ChangeDisplayZoomRangeYAxisUnit_ManuallySetRange(newUnit, (int)oldYAxisUnit);
            }

            // Annotations are cleared because they were placed in the old unit.
            m_view.Annotations.Clear();

            // The new unit is set before UpdateDataDisplay; UpdateDataDisplay sets both axis units
            // again from m_settings.
            m_view.set_YAxisUnit(PlotAxis.Left, newUnit);
            UpdateDataDisplay(false, true, true);
            // Zoom history holds ranges in the old unit, so it is cleared after the change.
            m_view.ClearHistory();

            m_view.set_LockedY(PlotAxis.Left, lockedY);
        }

        /// <summary>
        /// Performs needed actions to change the yAxis unit.
        /// </summary>
        /// <param name="newUnit">The new YAxis unit to use.</param>
        public virtual void OnSecondaryYAxisUnitChange(Unit newUnit)
        {
            // Unlike the primary axis, no markers or zoom ranges are converted here; the right
            // axis is only rescaled.
            m_view.set_YAxisUnit(PlotAxis.Right, newUnit);

            bool lockedY = m_view.get_LockedY(PlotAxis.Right); //Always unlock and lock YAxis if RankGreater or perspective.
            // The axis is unlocked so the Y2 rescale in UpdateDataDisplay can take effect, then
            // relocked if it was locked before.
            m_view.set_LockedY(PlotAxis.Right, false);
            UpdateDataDisplay(false, true, true);
            m_view.ClearHistory();

            m_view.set_LockedY(PlotAxis.Right, lockedY);
        }

        /// <summary>
        /// Performs all requried actions on user setting change
        /// </summary>
        public virtual void OnUserSettingsChange()
        {
            // Updating DataPlot user settings
            m_view.BackgroundColor = m_settings.Graph.BackgroundColor;
            // Each graph setting is copied straight onto the view; the casts turn the settings'
            // number types into the view's (int for line width, uint for grid density).
            m_view.GridColor = m_settings.Graph.GridColor;
            m_view.HBarColor = m_settings.Graph.HBarColor;
            m_view.VBarColor = m_settings.Graph.VBarColor;
            m_view.FixedMarkerColor = m_settings.Graph.FixedMarkerColor;
            m_view.LineWidth = (int)m_settings.Graph.LineWidth;
            m_view.ShowDataCrosses = m_settings.Graph.ShowDataCrosses;
            m_view.EnableFadeOut = m_settings.Graph.EnableDisplayPersistence;
            m_view.DisplayPersistenceSpeed = m_settings.Graph.DisplayPersistenceSpeed;
            m_view.GridDensityX = (uint)m_settings.Graph.gridDensityX;
            m_view.GridDensityY = (uint)m_settings.Graph.gridDensityY;
            m_view.TickMarksX = m_settings.Graph.tickMarksX;
            m_view.TickMarksY = m_settings.Graph.tickMarksY;

            // Set this to reflect the newly restored zoom area.
            if (m_settings.IsShowingSpectrum && m_settings.SpectrumDisplay.serializeZoomArea)
            {
                System.Drawing.RectangleF loadArea = m_settings.SpectrumDisplay.ZoomArea;
                m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                m_settings.SpectrumDisplay.serializeZoomArea = false;
            }
            else if (m_settings.IsShowingInterferogram && m_settings.InterferogramDisplay.serializeZoomArea)
            {
                System.Drawing.RectangleF loadArea = m_settings.InterferogramDisplay.ZoomArea;
                m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                m_settings.InterferogramDisplay.serializeZoomArea = false;
            }
            else if (m_settings.IsShowingRawInterferogram && m_settings.RawInterferogramDisplay.serializeZoomArea)
            {
                System.Drawing.RectangleF loadArea = m_settings.RawInterferogramDisplay.ZoomArea;
                m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                m_settings.RawInterferogramDisplay.serializeZoomArea = false;
            }
            else if (m_settings.IsShowingOscilloscopeSampling && m_settings.OscilloscopeSamplingDisplay.serializeZoomArea)
            {
                System.Drawing.RectangleF loadArea = m_settings.OscilloscopeSamplingDisplay.ZoomArea;
                m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                m_settings.OscilloscopeSamplingDisplay.serializeZoomArea = false;
            }
            else if (m_settings.IsShowingRawSpectrum && m_settings.RawSpectrumDisplay.serializeZoomArea)
            {
                System.Drawing.RectangleF loadArea = m_settings.RawSpectrumDisplay.ZoomArea;
                m_view.set_ZoomArea(PlotAxis.Left, loadArea);
                m_settings.RawSpectrumDisplay.serializeZoomArea = false;
            }

            // The left zoom range is read back from the zoom area: RectangleF.Top is the area's Y
            // and Bottom is Y plus Height. For example, Y = -10 and Height = 40 give min -10 and
            // max 30.
            m_view.m_displaySettings[PlotAxis.Left].zoomRange.max = m_view.get_ZoomArea(PlotAxis.Left).Bottom;
            m_view.m_displaySettings[PlotAxis.Left].zoomRange.min = m_view.get_ZoomArea(PlotAxis.Left).Top;
            m_view.SetLeftAxis(m_view.m_displaySettings[PlotAxis.Left].zoomRange.min, m_view.m_displaySettings[PlotAxis.Left].zoomRange.max, true);

            // The bottom axis is reapplied with its stored range, unchanged, so both axes are set
            // before the forced redraw.
            m_view.SetBottomAxis(m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.min, m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.max, true);
            m_view.ForceUpdate();

            // Updating secondary display user settings
            m_secondaryDisplayController.OnUserSettingsChange();
        }

        /// <summary>
        /// Switches the color of elements in display between dark theme and light theme.
        /// </summary>
        /// <param name="activate">Activation flag.</param>
        public void DarkRoomToggle([MarshalAs(UnmanagedType.U1)] bool activate)
        {
            // Only the background and grid colours change; other colours stay, and the next
            // OnUserSettingsChange puts the colours from the settings back.
            if (activate)
            {
                m_view.BackgroundColor = System.Drawing.Color.Black;
                m_view.GridColor = System.Drawing.Color.White;
            }
            else
            {
                m_view.BackgroundColor = System.Drawing.Color.White;
                m_view.GridColor = System.Drawing.Color.Black;
            }

            m_view.ForceUpdate();
        }

        /// <summary>
        /// Resets all settings that have specific values.
        /// Does not clear trace history.
        /// </summary>
        public virtual void RestoreDefaultSettings()
        {
            // The redraw is forced before the full display areas are read.
            m_view.ForceUpdate();

            // reset the zoom areas
            System.Drawing.RectangleF FullArea = m_view.get_FullDisplayArea(PlotAxis.Left);
            // Each axis zooms out to its own full area; the left and right axes are reset
            // separately.
            m_view.set_ZoomArea(PlotAxis.Left, FullArea);

            FullArea = m_view.get_FullDisplayArea(PlotAxis.Right);
            m_view.set_ZoomArea(PlotAxis.Right, FullArea);
        }

        /// <summary>
        /// Update the given data in graph according to current unit and users selection.
        /// </summary>
        /// <param name="bRescaleX">Whether the bRescaleX axis is moved back to show the full data.</param>
        /// <param name="bRescaleY">whether the bRescaleY axis is moved back to show the full data.</param>
        /// <param name="bRescaleY2">Whether the secondary Y axis is moved back to show the full data.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need a catch-all-strategy here to by pass unexpected problems.")]
        public void UpdateDataDisplay([MarshalAs(UnmanagedType.U1)] bool bRescaleX, [MarshalAs(UnmanagedType.U1)] bool bRescaleY, [MarshalAs(UnmanagedType.U1)] bool bRescaleY2)
        {
            // Same UI-thread marshalling as OnXAxisUnitChange, except that failures are logged
            // instead of dropped silently.
            if (!ThreadUtils.IsUiThread)
            {
                try
                {
                    m_view.Invoke(new System.Action<bool, bool, bool>(UpdateDataDisplay), bRescaleX, bRescaleY, bRescaleY2);
                }
                catch (Exception ex)
                {
                    TraceLogGUI.AddTrace(TraceLogLevel.Error, "Failed to invoke update data display, error was: " + ex.ToString());
                }
            }
            else
            {
                // Both Y axes get a default minimum chosen from the display type and that axis's
                // unit.
                PlotAxis[] axes = new PlotAxis[] { PlotAxis.Left, PlotAxis.Right };
                for (int i = 0; i < axes.Length; ++i)
                {
                    PlotAxis axis = axes[i];
                    // Fixing very weired failures when we are close to zero below/above 0/-1000 (underflow) of axis for negative responses.
                    if (m_settings.IsShowingSpectrum && UnitProperties.IsLogUnit(m_settings.AxisUnit(axis)))
                    {
                        m_view.set_DefaultMinY(axis, -100.0);
                    }
                    else if (m_settings.IsShowingSpectrum && (m_settings.AxisUnit(axis) == Unit.intensity || m_settings.AxisUnit(axis) == Unit.logIntensity))
                    {
                        m_view.set_DefaultMinY(axis, -1.0);
                    }
                    else
                    {
                        m_view.set_DefaultMinY(axis, float.MinValue);
                    }
                }

                // Markers and analysis symbols are rebuilt on every update, so they follow trace
                // visibility and the latest results.
                RegisterFixedMarkersWithDisplay();
                RegisterAnalysisResultsWithDisplay();
                // The axis units are taken from m_settings on every update, so any unit set
                // directly on the view is overwritten here.
                m_view.ActiveChannel = m_traces.ActiveTraceIdx;
                m_view.set_YAxisUnit(PlotAxis.Left, m_settings.PrimaryYAxisUnit);
                m_view.set_YAxisUnit(PlotAxis.Right, m_settings.SecondaryYAxisUnit);
                // The count of displayed arrays and curves before and after UpdateDisplay shows
                // whether data has just appeared on an empty graph.
                uint prevNumOfDisplayed = m_view.DisplayedArrayNum + m_view.DisplayedCurveNum;
                m_view.UpdateDisplay(bRescaleX, bRescaleY, bRescaleY2);

                // Note, that we rescale large to prevent empty background and/or cut-off 100% y of displayed data.
                // Rescaling could create up to 10% additional empty background.
                // Do not use FreezeEmptyGraph feature, if there now growing data left or right of displayed data in zoom area back to full data area (sample and hold).
                uint newNumOfDisplayed = m_view.DisplayedArrayNum + m_view.DisplayedCurveNum;
                // Only the change from nothing to something triggers the extra full rescale;
                // graphs that already showed data keep their zoom.
                if (prevNumOfDisplayed == 0 && newNumOfDisplayed > 0)
                {
                    if (!m_view.FreezeEmptyGraph) // default behavior.
                    {
                        // Setting the flag here also makes the OnHorizontalScaleChange call at the
                        // end of this method run, so the new full area is saved to the settings.
                        bRescaleX = true; // additional rescale for X axis, needed for "first time act when no data to display was before" - but not useful for cluster analysis every second, since previously shown data should not rescale - to avoid at least large rescaling resources.
                        m_view.UpdateDisplay(true, true, bRescaleY2); // secondary Y is handled differently.
                    }
                    else // exception case to not rescale resources anew by purpose.
                    {
                        // FreezeEmptyGraph holds for a single empty-to-filled change; it is reset
                        // here so later updates behave as default. This branch does not set
                        // bRescaleX, so the final OnHorizontalScaleChange runs only if the caller
                        // asked for it.
                        m_view.FreezeEmptyGraph = false; // Reset to work as default.
                        m_view.UpdateDisplay(true, true, bRescaleY2); // secondary Y is handled differently.
                    }
                }

                double max = m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.max;
                double min = m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.min;
                // The secondary plot highlights the part of the X range that the primary view
                // currently shows.
                m_secondaryDisplayController.UpdateHighLight(min, max);
                m_secondaryDisplayController.Update();

                // The secondary X axis is only offered for spectra, using the active excitation
                // wavelength; the other display types get option 0.
                if (m_settings.IsShowingSpectrum)
                {
                    double wavelength = GetActiveExcitationWavelength();
                    m_view.SetExcitationWavelengthForSecondaryAxis(wavelength);
                    int secondaryXaxis = m_settings.Graph.SecondaryXAxisOption;
                    m_view.SetSecondaryXAxis(secondaryXaxis);
                }
                else
                {
                    m_view.SetSecondaryXAxis(0);
                }

                m_view.RedrawDisplay(true);

                // Saves the rescaled region to the settings and re-syncs the highlight when the X
                // axis was rescaled.
                if (bRescaleX)
                {
                    OnHorizontalScaleChange();
                }
            }
        }

        /// <summary>
        /// Gets the collection of horizontal markers in the graph.
        /// </summary>
        /// <returns>The collection for horizomtam markers.</returns>
        public LineMarkerCollection GetLineMarkers()
        {
            // Returns the view's collection directly, not a separate list.
            return m_view.m_lineMarker;
        }

        /// <summary>
        /// Gets the collection of vertical markers in the graph.
        /// </summary>
        /// <returns>The collection of vertical markers.</returns>
        public LevelMarkerCollection GetLevelMarkers()
        {
            return m_view.m_levelMarker;
        }

        /// <summary>
        /// Performs actions required when the scale of the X axis changes.
        /// </summary>
        public void OnHorizontalScaleChange()
        {
            // Both areas are taken from the left axis and stored together, so the settings can
            // restore the zoom later.
            System.Drawing.RectangleF zoomArea = m_view.get_ZoomArea(PlotAxis.Left);
            System.Drawing.RectangleF fullArea = m_view.get_FullDisplayArea(PlotAxis.Left);
            m_settings.SetDisplayRegion(fullArea, zoomArea);

            // Keeps the secondary display's highlight in step with the new bottom range.
            double max = m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.max;
            double min = m_view.m_displaySettings[PlotAxis.Bottom].zoomRange.min;
            m_secondaryDisplayController.UpdateHighLight(min, max);
        }

        /// <summary>
        /// Performs actions required when the scale of the Y axis changes.
        /// </summary>
        /// <param name="axis">The axis that changed.</param>
        public void OnVerticalScaleChange(PlotAxis axis)
        {
            // Stores the left-axis full and zoom areas, as the horizontal case does, but leaves
            // the secondary highlight alone.
            System.Drawing.RectangleF zoomArea = m_view.get_ZoomArea(PlotAxis.Left);
            System.Drawing.RectangleF fullArea = m_view.get_FullDisplayArea(PlotAxis.Left);
            m_settings.SetDisplayRegion(fullArea, zoomArea);
        }

        /// <summary>
        /// Returns the primary display.
        /// </summary>
        /// <returns></returns>
        public DataPlotControl GetPrimary()
        {
            return m_view;
        }

        /// <summary>
        /// Returns the secondary display.
        /// </summary>
        /// <returns></returns>
        public LinePlotControl GetSecondary()
        {
            // The secondary plot is owned by the secondary controller, so it is fetched from
            // there.
            return m_secondaryDisplayController.GetDisplay();
        }

        /// <summary>
        /// The old unit arrives as an int and is cast back to Unit. When the conversion throws
        /// ConversionException, the caller's default is returned instead; callers pass -99.9 for
        /// minimums and 99.9 for maximums.
        /// </summary>
        private double ConvertValue(double Value, Unit newYAxisUnit, int oldYAxisUnit, float defaultValue)
        {
            try
            {
                return newYAxisUnit.ConvertValueTo(Value, (Unit)oldYAxisUnit, GetActiveExcitationWavelength());
            }
            catch (ConversionException)
            {
                return defaultValue;
            }
        }

        private void Display_HorizontalGridDensityChange()
        {
            // The view's new density is copied into the settings first, so ModifiedUserSettings
            // subscribers read the updated value.
            m_settings.Graph.gridDensityX = (int)m_view.GridDensityX;
            EventArgs eventArgs = EventArgs.Empty;
            // The handler is copied to a local before the null check, so an unsubscribe between
            // the check and the call cannot cause a null invocation.
            EventHandler handler = ModifiedUserSettings;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void Display_VerticalGridDensityChange()
        {
            // Same pattern as the horizontal handler, for the Y grid density.
            m_settings.Graph.gridDensityY = (int)m_view.GridDensityY;
            EventArgs eventArgs = EventArgs.Empty;
            EventHandler handler = ModifiedUserSettings;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void Display_HorizontalTickPropertyChange()
        {
            // Going through a byte 1 or 0 and comparing with 1 gives back the same boolean that
            // TickMarksX holds.
            byte enabled = (byte)(m_view.TickMarksX ? 1 : 0);
            m_settings.Graph.tickMarksX = (enabled == 1);
            EventArgs eventArgs = EventArgs.Empty;
            EventHandler handler = ModifiedUserSettings;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void Display_VerticalTickPropertyChange()
        {
            // Same round trip as the horizontal tick handler, for TickMarksY.
            byte enabled = (byte)(m_view.TickMarksY ? 1 : 0);
            m_settings.Graph.tickMarksY = (enabled == 1);
            EventArgs eventArgs = EventArgs.Empty;
            EventHandler handler = ModifiedUserSettings;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        private void ChangeLineMarkerYAxisUnit(ushort markerIdx, Unit newUnit, int oldYAxisUnit)
        {
            // A disabled marker is left as it is.
            if (m_view.m_lineMarker.op_Subscript(markerIdx).IsEnabled == true)
            {
                try
                {
                    // The marker value is converted from the old unit; when the conversion fails,
                    // the marker is set to 0.0 rather than kept in the old unit.
                    m_view.m_lineMarker.op_Subscript(markerIdx).Value = newUnit.ConvertValueTo(m_view.m_lineMarker.op_Subscript(markerIdx).Value, (Unit)oldYAxisUnit, GetActiveExcitationWavelength());
                }
                catch (ConversionException)
                {
                    m_view.m_lineMarker.op_Subscript(markerIdx).Value = 0.0;
                }
            }
        }

        private void ChangeLevelMarkerYAxisUnit(ushort markerIdx, Unit newUnit, int oldYAxisUnit)
        {
            // Only Value1 is converted, and the marker is moved with MoveTo rather than by
            // assigning the value.
            if (m_view.m_levelMarker.op_Subscript(markerIdx).IsEnabled == true)
            {
                float convertedValue1 = 0.0f;
                try
                {
                    convertedValue1 = (float)newUnit.ConvertValueTo(m_view.m_levelMarker.op_Subscript(markerIdx).Value1, (Unit)oldYAxisUnit, GetActiveExcitationWavelength());
                }
                catch (ConversionException)
                {
                    // On a failed conversion the marker goes to the middle of the current left
                    // axis instead. For example, MinY -10 and MaxY 30 give a middle of 10, which
                    // is then converted.
                    double minY = m_view.MinY(PlotAxis.Left);
                    double middleY = (m_view.MaxY(PlotAxis.Left) + minY) * 0.5;
                    convertedValue1 = (float)newUnit.ConvertValueTo(middleY, (Unit)oldYAxisUnit, double.MaxValue);
                }

                m_view.m_levelMarker.op_Subscript(markerIdx).MoveTo(convertedValue1, PlotAxis.Left);
            }
        }

        /// <summary>
        /// The range is converted first, then the limits; the range is clamped only after both are
        /// in the new unit.
        /// </summary>
        private void ChangeDisplayZoomRangeYAxisUnit_LimitedRange(Unit newUnit, int oldYAxisUnit)
        {
            // Convert Display Range
            ChangeDisplayZoomRangeYAxisUnit(newUnit, oldYAxisUnit);

            // Convert Point Limits for Auto Zoom
            double minLimit = ConvertValue(m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.min, newUnit, oldYAxisUnit, -99.9f);
            // Each limit falls back to -99.9 or 99.9 when it cannot be converted, like the range.
            m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.min = minLimit;
            double maxLimit = ConvertValue(m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.max, newUnit, oldYAxisUnit, 99.9f);
            m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.max = maxLimit;

            // keep fixed
            if (m_view.m_displaySettings[PlotAxis.Left].zoomRange.min < m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.min)
            {
                m_view.m_displaySettings[PlotAxis.Left].zoomRange.min = m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.min;
            }

            if (m_view.m_displaySettings[PlotAxis.Left].zoomRange.max > m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.max)
            {
                m_view.m_displaySettings[PlotAxis.Left].zoomRange.max = m_view.m_displaySettings[PlotAxis.Left].zoomRangeLimit.max;
            }

            double max = m_view.m_displaySettings[PlotAxis.Left].zoomRange.max;
            double min = m_view.m_displaySettings[PlotAxis.Left].zoomRange.min;
            // The clamped range is applied to the left axis.
            m_view.SetLeftAxis(min, max, true);
        }

        /// <summary>
        /// No clamping here: the converted range is applied as it stands.
        /// </summary>
        private void ChangeDisplayZoomRangeYAxisUnit_ManuallySetRange(Unit newUnit, int oldYAxisUnit)
        {
            // convert Display Range
            ChangeDisplayZoomRangeYAxisUnit(newUnit, oldYAxisUnit);

            // Set Axis to new range
            double max = m_view.m_displaySettings[PlotAxis.Left].zoomRange.max;
            double min = m_view.m_displaySettings[PlotAxis.Left].zoomRange.min;
            m_view.SetLeftAxis(min, max, true);
        }

        private void ChangeDisplayZoomRangeYAxisUnit(Unit newUnit, int oldYAxisUnit)
        {
            // Min and max are converted on their own, each with its own fallback on failure.
            double min = ConvertValue(m_view.m_displaySettings[PlotAxis.Left].zoomRange.min, newUnit, oldYAxisUnit, -99.9f);
            m_view.m_displaySettings[PlotAxis.Left].zoomRange.min = min;
            double max = ConvertValue(m_view.m_displaySettings[PlotAxis.Left].zoomRange.max, newUnit, oldYAxisUnit, 99.9f);
            m_view.m_displaySettings[PlotAxis.Left].zoomRange.max = max;
        }

        private void RegisterFixedMarkersWithDisplay()
        {
            // Without a fixed-marker controller the display list has never been created, so the
            // method leaves.
            if (m_fixedMarkers == null)
            {
                return;
            }

            // The list is cleared first so that markers dropped from the results, or on traces now
            // hidden, disappear.
            m_fixedMarkerDisplayInfo.Clear();

            // Markers are shown only when the last result is a FixedMarkerData; any other result
            // leaves the list empty.
            if (m_fixedMarkers.LastResult is FixedMarkerData)
            {
                FixedMarkerData results = m_fixedMarkers.LastResult as FixedMarkerData;
                if (results != null)
                {
                    foreach (RalleLin.Analysis.FixedMarker marker in results)
                    {
                        {
                            uint traceIdx = marker.TraceIndex;
                            // A marker is shown only if its trace index is within the collection
                            // and that trace is visible; other markers are skipped without error.
                            // The marker is drawn against that trace's axis.
                            if (traceIdx < m_traces.Number && m_traces[traceIdx].Show)
                            {
                                FixedMarkerDisplayInfo newMarker =
                                    new FixedMarkerDisplayInfo(marker.Position.value, marker.Level.value,
                                                               m_traces[traceIdx].Axis);
                                m_fixedMarkerDisplayInfo.Add(newMarker);
                            }
                            else
                            {
                                // Let's be fault tolerant
                            }
                        }
                    }
                }
            }

            // Set new markers
            m_view.RegisterFixedMarkers(m_fixedMarkerDisplayInfo);
        }

        private void RegisterAnalysisResultsWithDisplay()
        {
            // With no analysis manager, any symbols shown earlier are removed instead of being
            // left on screen.
            if (m_analysis == null)
            {
                ClearAnalyisSymbolsWithDisplay();
                return;
            }

            // Results and options are both fetched for the current display view; the symbols are
            // cleared only when both come back null.
            LinkedList<IDrawableAnalysisResult> graphResults = m_analysis.GetResultsForGraph(m_settings.DisplayView);
            LinkedList<IDrawableAnalysisOption> graphOptions = m_analysis.GetOptionsForGraph(m_settings.DisplayView);

            if (null == graphResults && null == graphOptions)
            {
                ClearAnalyisSymbolsWithDisplay();
                return;
            }

            LinkedList<IDrawableAnalysisResult> drawablePointers = new LinkedList<IDrawableAnalysisResult>();

            if (null != graphResults && graphResults.Count > 0)
            {
                foreach (IDrawableAnalysisResult drawableResult in graphResults)
                {
                    // Single-trace results are filtered by the visibility of their trace, like
                    // fixed markers; any other result is always drawn.
                    AnalysisDataOfSingleTrace dResult = drawableResult as AnalysisDataOfSingleTrace;
                    if (null != dResult)
                    {
                        uint traceIdx = dResult.analyzedTrace.index;
                        if (traceIdx < m_traces.Number && m_traces[traceIdx].Show)
                        {
                            drawablePointers.AddLast(drawableResult);
                        }
                    }
                    else
                    {
                        drawablePointers.AddLast(drawableResult);
                    }
                }
            }

            if (null != graphOptions && graphOptions.Count > 0)
            {
                foreach (IDrawableAnalysisOption graphOption in graphOptions)
                {
                    // Each option is told the view's current X and left Y units before it is
                    // drawn, so it can draw in those units.
                    graphOption.CurrentDisplayedSettings = new RalleLin.DisplaySettings(m_view.XAxisUnit, m_view.get_YAxisUnit(PlotAxis.Left));
                    drawablePointers.AddLast(graphOption);
                }
            }

            // Results come first and options follow in the one list given to the view.
            m_view.Annotations.RegisterAnalysisSymbols(drawablePointers);
        }

        private void ClearAnalyisSymbolsWithDisplay()
        {
            // Passing null to RegisterAnalysisSymbols is how the view's analysis symbols are
            // cleared.
            m_view.Annotations.RegisterAnalysisSymbols(null);
        }

        private double GetActiveExcitationWavelength()
        {
            TraceDataWithArray dataArray;
            ITraceCollection t = m_traces;
            // The wavelength comes from the active trace only when its data is a
            // TraceDataWithArray that has a spectrum; missing traces, no active trace, no data or
            // any other data type fall back to the settings value.
            if (null != t && null != t.ActiveTrace() && null != t.ActiveTrace().data)
            {
                dataArray = t.ActiveTrace().data as TraceDataWithArray;
                if (null != dataArray && null != dataArray.GetSpectrum())
                {
                    return dataArray.ExcitationWavelengthRaman;
                }
                else
                {
                    return m_settings.ExcitationWavelengthRaman_nm;
                }
            }
            else
            {
                return m_settings.ExcitationWavelengthRaman_nm;
            }
        }
    }
}
