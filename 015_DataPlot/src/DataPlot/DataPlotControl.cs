/*
 * Shows a trace collection in a LinePlotControl inside a GeneralDataPlot, translating trace
 * indices, user settings and axis units into calls on the graph held in m_graph. Either
 * constructor runs InitializeComponent and then wraps the graph's symbol layer as the annotation
 * layer. If any of these steps throws, the base control is disposed before the exception leaves
 * the constructor. The display is driven by a TraceCollectionToDataPlotConversion that Traces or
 * Data installs, and once Data has set one, Traces no longer replaces it. Legend edits made in the
 * graph flow back into each trace's name or comment, and two unmanaged float buffers are released
 * on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Data;
using LinePlot;
using GraphAxes;
using DataPlot.Data;
using DortaTo;
using RalleLin.Formatting;

namespace DataPlot
{
    /// <summary>
    /// Pairs a marker position and level with the plot axis the level is read against.
    /// </summary>
    public struct FixedMarkerDisplayInfo
    {
        public double Position;
        public double Level;
        public PlotAxis Axis;

        public FixedMarkerDisplayInfo(double position, double level, PlotAxis axis) : this()
        {
            this.Position = position;
            this.Level = level;
            this.Axis = axis;
        }
    }

    public unsafe partial class DataPlotControl : GeneralDataPlot
    {
        #region class members
        protected SoftwareSettings m_settings;
        protected ITraceCollection m_traces;

        // the display is driven by the conversion object
        protected TraceCollectionToDataPlotConversion m_displayTrace;
        // set once Data has given the conversion object the collections of every view
        private bool m_displayTraceFromData;
        #endregion

        #region members common to shapes
        /// <summary>
        /// Unmanaged pointer buffers; CleanUp frees each non-null one with FreeMemory and then
        /// nulls it, so a second Dispose frees nothing twice.
        /// </summary>
        protected float** plotData;
        protected float** xPlotData;
        #endregion

        private bool m_showTraceLetterInLegend;

        #region members for shapes
        Dictionary<RalleLin.Data.TraceDataModifiableFunction, UserModifiableFunctionLink> m_displayedModifiableShapes;
        #endregion

        #region class constructors
        /// <summary>
        /// Traces is assigned before InitializeComponent, so the conversion object already exists
        /// while the components are built.
        /// </summary>
        public DataPlotControl(SoftwareSettings settings, ITraceCollection traces)
        {
            bool initialized = false;
            try
            {
                this.m_settings = settings;
                m_showTraceLetterInLegend = true;
                Traces = traces;
                InitializeComponent();
                m_symbolLayer = new AnnotationLayer(m_graph.GetSymbolLayer());

                // KeepAlive keeps this instance reachable until construction has finished, the
                // same pattern used after each graph call in this class.
                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                // initialized is still false only when a step above threw; the partly built
                // control is disposed and the exception keeps propagating.
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Leaves m_settings and m_traces null. ActiveChannel and OnLegendUpdated dereference them,
        /// so they must be assigned before those members are used.
        /// </summary>
        public DataPlotControl()
        {
            bool initialized = false;
            try
            {
                m_showTraceLetterInLegend = false;
                InitializeComponent();
                m_symbolLayer = new AnnotationLayer(m_graph.GetSymbolLayer());

                GC.KeepAlive(this);
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }
        #endregion

        #region helper methods for destruction
        unsafe void CleanUp()
        {
            // get rid of our memory
            if (null != plotData)
            {
                FreeMemory(plotData);
            }
            plotData = null;

            if (null != xPlotData)
            {
                FreeMemory(xPlotData);
            }
            xPlotData = null;
        }

        /// <summary>
        /// On the managed path CleanUp runs inside try, so base.Dispose(true) still runs if freeing
        /// throws; the finalizer path leaves the buffers alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    CleanUp();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
        #endregion

        #region Settings
        public bool ShowTraceLetterInLegend
        {
            get
            {
                return m_showTraceLetterInLegend;
            }
            set
            {
                m_showTraceLetterInLegend = value;
            }
        }

        public SoftwareSettings UserSettings
        {
            get
            {
                return m_settings;
            }

            set
            {
                m_settings = value;
            }
        }

        public ITraceCollection Traces
        {
            get
            {
                return m_traces;
            }
            // Each new non-null collection gets a conversion object of its own, unless Data has
            // set one; that one already holds the collections of every view, so it is kept.
            set
            {
                // Reassigning the same collection keeps the current conversion object, and
                // assigning null clears m_traces but leaves that object in place.
                if (null != value && value != m_traces && !m_displayTraceFromData)
                {
                    m_displayTrace = new TraceCollectionToDataPlotConversion(value);
                }
                m_traces = value;
            }
        }

        public IDataCollection Data
        {
            // Write-only. Each assignment replaces the conversion object, and this happens even
            // when Traces has already set one. Later Traces assignments keep it.
            set
            {
                m_displayTrace = new TraceCollectionToDataPlotConversion(value);
                m_displayTraceFromData = true;
            }
        }
        #endregion

        #region query display status
        [System.ComponentModel.Description("Number of currently displayed arrays"),
        System.ComponentModel.Category("Display")]
        public uint DisplayedArrayNum
        {
            get
            {
                // The cast throws InvalidCastException if m_graph holds any other graph type, here
                // and in the other count queries.
                uint value = ((LinePlotControl)m_graph).NumChannels;
                GC.KeepAlive(this);
                return value;
            }
        }

        [System.ComponentModel.Category("Display"),
        System.ComponentModel.Description("Number of currently displayed functions")]
        public uint DisplayedCurveNum
        {
            get
			{
                var value = ((LinePlotControl)m_graph).NumCurves;
                GC.KeepAlive(this);
                return value;
            }
        }

        [System.ComponentModel.Category("Properties"),
        System.ComponentModel.Description("The currently active channel")]
        public uint ActiveChannel
        {
            // The graph numbers data channels and function curves separately and counts only
            // traces that are shown and not empty. For example, with trace 0 data shown, 1 a
            // function, 2 data hidden and 3 data shown, value 3 counts only trace 0 and sets
            // ActiveChannel 1.
            set
            {
                if (m_traces.GetTrace(value).IsFunction)
                {
                    uint curveChanIndex = 0;
                    for(uint i = 0; i < value; ++i)
                    {
                        if( m_traces[i].Show && !m_traces[i].Empty && m_traces.GetTrace(i).IsFunction )
                            curveChanIndex++;
                    }
                    ((LinePlotControl)m_graph).ActiveCurve = curveChanIndex;
                }
                else
                {
                    uint dataChanIndex = 0;
                    for(uint i = 0; i < value; ++i)
                    {
                        if( m_traces[i].Show && !m_traces[i].Empty && !m_traces.GetTrace(i).IsFunction )
                            dataChanIndex++;
                    }
                    ((LinePlotControl)m_graph).ActiveChannel = dataChanIndex;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Wraps the graph's symbol layer; it is created in both constructors right after
        /// InitializeComponent.
        /// </summary>
        private IAnnotationLayer m_symbolLayer;
        public IAnnotationLayer Annotations
        {
            get
            {
                return m_symbolLayer;
            }
        }
        #endregion

        #region overridden methods

        /// <summary>
        /// Passes the Y rescale flag for both of the overload's last two parameters.
        /// </summary>
        public override void UpdateDisplay(bool bRescaleX, bool bRescaleY)
        {
            UpdateDisplay(bRescaleX, bRescaleY, bRescaleY);
        }

        public override void ClearGraph(bool keepDisplayRange)
        {
            base.ClearGraph(keepDisplayRange);

            // reset 'unit' features only once all markers have been removed, otherwise the area of the plot
            // which has to be updated is un-defined leading to exceptions.
            if (!keepDisplayRange)
            {
                /// Clear up YUnits for unit-specific Markers
                set_YAxisUnit(PlotAxis.Left, new NoUnit());
                set_YAxisUnit(PlotAxis.Right, new NoUnit());

                // With the captions emptied, the comparison in UpdateXAxisUnit no longer matches
                // any non-empty unit, so the next call sets the unit again.
                bottomAxis.display.SetAxisUnit(string.Empty);
                secondaryXAxis.display.SetAxisUnit(string.Empty);
                leftAxis.display.SetAxisUnit(string.Empty);
                rightAxis.display.SetAxisUnit(string.Empty);
            }
            GC.KeepAlive(this);
        }
        #endregion

        #region display events
        /// <summary>
        /// A null text counts as empty and is converted to Unicode before it is compared. It is
        /// written to the trace name or comment according to LegendOption, and any other option
        /// ignores the edit.
        /// </summary>
        public void OnLegendUpdated(int traceIndex, string newText)
        {
            if (null == newText)
                newText = string.Empty;

            // convert newText to Unicode
            newText = new TexParser().ToUnicodeString(newText);

            var measurementName = m_traces[traceIndex].data.Name;
            var measurementComment = m_traces[traceIndex].data.Comment;

            var legendShowOption = m_settings.Graph.LegendOption;
            if (legendShowOption == LegendShowOption.Name)
            {
                // Unchanged text sends no change notification and leaves the legend as it is.
                if (!newText.Equals(measurementName))
                {
                    m_traces[traceIndex].data.Name = newText;
                    m_traces.NotifyTraceChange((uint)traceIndex, true, false);
                    UpdateLegend();
                }
            }
            else if (legendShowOption == LegendShowOption.Comment)
            {
                if (!newText.Equals(measurementComment))
                {
                    m_traces[traceIndex].data.Comment = newText;
                    m_traces.NotifyTraceChange((uint)traceIndex, true, false);
                    UpdateLegend();
                }
            }
        }

        public void OnLegendResizedEvent(double legendFontSizeInPoints)
        {
            // Saves the legend font size in the settings, narrowed to float, so that
            // CreateUIComponents can restore it.
            m_settings.Graph.LegendFontSizeInPoints = (float)legendFontSizeInPoints;
        }

        /// <summary>
        /// Opens the position dialog of the marker that the cursor panel asks for; the index
        /// counts within the line markers or within the level markers.
        /// </summary>
        public void OnShowMovableMarkerDialog(object sender, MovableMarkerEventArgs e)
        {
            if (RalleLin.MovableMarker.Line == e.MarkerType)
                OnShowLineMarkerDialog(e.MarkerIndex);
            else
                OnShowLevelMarkerDialog(e.MarkerIndex);
        }
        #endregion

        protected override bool NoDataDisplayed()
        {
            // True only when the graph shows neither data channels nor function curves.
            return ((LinePlotControl)m_graph).NumChannels == 0 && ((LinePlotControl)m_graph).NumCurves == 0;
        }

        #region UI Creation methods

        protected override void UpdateXAxisUnit()
        {
            // The current bottom unit is read first so that SetAxisUnit is called only when the
            // unit actually changes.
            var text = bottomAxis.display.GetUnit();

            string unit;

            // Without settings neither X axis is touched, but UpdateYAxisUnit below still runs.
            if (null != m_settings)
            {
                if (m_settings.IsShowingInterferogram)
                {
                    String sNewText = "m";

                    if (null == text || !text.Equals(sNewText))
                    {
                        bottomAxis.display.SetAxisUnit("m", "Optical Path Difference", true, -2);
                    }
                }
                else
                {
                    unit = m_settings.xAxisUnit.ToStringWithoutPrefix();

                    if (null == text || !text.Equals(unit))
                    {
                        bottomAxis.display.SetAxisUnit(unit, null,
                            m_settings.xAxisUnit.CanUseSIPrefix(), m_settings.xAxisUnit.PrefixOrder());
                    }
                }

                // Unlike the bottom axis, the secondary axis is set again on every call while it
                // is shown. Raw interferogram, oscilloscope sampling and raw spectrum all label it
                // in seconds.
                if (secondaryXAxis.show)
                {
                    if (m_settings.IsShowingInterferogram)
                    {
                        secondaryXAxis.display.SetAxisUnit("m",
                            "Optical Path Difference", true, -2);
                    }
                    else if (m_settings.IsShowingRawInterferogram)
                    {
                        secondaryXAxis.display.SetAxisUnit("s", "Seconds", false, 0);
                    }
                    else if (m_settings.IsShowingOscilloscopeSampling)
                    {
                        secondaryXAxis.display.SetAxisUnit("s", "Seconds", false, 0);
                    }
                    else if (m_settings.IsShowingRawSpectrum)
                    {
                        secondaryXAxis.display.SetAxisUnit("s", "Seconds", false, 0);
                    }
                    else
                    {
                        secondaryXAxis.display.SetAxisUnit(secondaryXAxis.unit.ToStringWithoutPrefix(), null,
                            secondaryXAxis.unit.CanUseSIPrefix(), secondaryXAxis.unit.PrefixOrder());
                    }
                }


            }

            UpdateYAxisUnit();
        }

        protected override void CreateUIComponents()
        {
            // The graph and the axis controls are created here; the legend font size is restored
            // only when settings are present.
            m_graph = new LinePlotControl();

            bottomAxis.display = new GraphAxesControl(1);
            bottomAxis.slider = new DynaSlider.DynaHorizontalSliderControl();

            secondaryXAxis.display = new GraphAxesControl(2);

            leftAxis.display = new GraphAxesControl(0);
            leftAxis.slider = new DynaSlider.DynaVerticalSliderControl();

            rightAxis.display = new GraphAxesControl(0);
            rightAxis.slider = new DynaSlider.DynaVerticalSliderControl();

            if (null != m_settings)
                m_graph.RestoreLegendFontSize(m_settings.Graph.LegendFontSizeInPoints);

            // These handlers route legend resizes and legend text edits made in the graph to
            // OnLegendResizedEvent and OnLegendUpdated.
            m_graph.LegendResizedEvent += OnLegendResizedEvent;
            m_graph.LegendUpdatedEvent += OnLegendUpdated;
        }
        #endregion
    }
}
