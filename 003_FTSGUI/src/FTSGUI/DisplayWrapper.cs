/*
 * Adapts a DataPlotControl and the main window to the IDisplay interface, so callers can read and
 * set axis units, scaling, zoom ranges, markers and graph options through one object. Change
 * requests for the x unit, y scaling, power mode, electric current mode, graph updates and fixed
 * markers go to the MainViewController. The matching getters read the global user settings instead
 * of the control. Ranges, grid density, fade-out, line width and marker collections talk to the
 * plot control directly. The constructor subscribes to the control's bar and scale events, and the
 * private handlers re-raise them as this wrapper's events.
 */
using System;
using System.Windows.Forms;

using RalleLin;

using DataPlot;
using GraphAxes;
using DisplayRange = RalleLin.DisplayRange;
using DisplaySettings = RalleLin.DisplaySettings;
using MovableMarker = RalleLin.MovableMarker;

namespace FTSGUI
{
    class DisplayWrapper : IDisplay
    {
        private DataPlotControl m_display;
        private MainViewController m_viewController;
        private FTSGUIMainUserInterface m_gui;

        public DisplayWrapper(MainViewController viewController, DataPlotControl display, FTSGUIMainUserInterface mainInterface)
        {
            m_viewController = viewController;
            m_display = display;
            m_gui = mainInterface;

            // These four subscriptions are the only place the wrapper's events come from; without
            // them none of OnLineMarkerMove, OnLevelMarkerMove or the range-change events would
            // ever fire.
            m_display.HorizontalChanged += OnHorizontalScaleChange;
            m_display.VerticalChanged += OnVerticalScaleChange;

            m_display.VerticalBarChanged += OnVerticalBarChanged;
            m_display.HorizontalBarChanged += OnHorizontalBarChanged;
        }

        #region IDisplay events

        /// <summary>
        /// Marker-move events use the moved marker object as sender, while the range-change events
        /// use this wrapper.
        /// </summary>
        public new event EventHandler OnLineMarkerMove;
        public new event EventHandler OnLevelMarkerMove;

        public new event EventHandler OnHorizontalRangeChange;
        public new event EventHandler OnVerticalRangeChange;

        #endregion


        #region IDisplay Properties

        public DisplaySettings Settings
        {
            get
            {
                // Builds a fresh snapshot from the user settings on each read, so changing the
                // returned object has no effect until it is assigned back through the setter.
                DisplaySettings newSettings = new DisplaySettings(GetXAxisUnit(), GetYAxisScaling(), GetYAxisPowerMode());

                return newSettings;
            }
            set 
            {
                // Each field is forwarded only when it differs from the current value, so
                // assigning unchanged settings makes no controller calls; changes are applied in
                // this order: x unit, power mode, then scaling.
                if (value.XAxisUnit != GetXAxisUnit())
                {
                    SetXAxisUnit(value.XAxisUnit);
                }

                if (value.YAxisPowerMode != GetYAxisPowerMode())
                {
                    SetYAxisPowerMode(value.YAxisPowerMode);
                }

                if (value.YAxisScaling != GetYAxisScaling())
                {
                    SetYAxisScaling(value.YAxisScaling);
                }
            }
        }


        /// <summary>
        /// The current view is owned by the main user interface; the wrapper only passes it
        /// through.
        /// </summary>
        public DisplayView CurrentDisplayView { get => m_gui.CurrentDisplayView; set => m_gui.CurrentDisplayView = value; }

        #endregion


        #region IDisplay methods

        public void SetXAxisUnit(Unit newUnit)
        {
            m_viewController.OnUserChangeXAxisUnit(newUnit);
        }

        public Unit GetXAxisUnit()
        {
            return GlobalData.UserSettings().xAxisUnit;
        }


        public void SetYAxisScaling(AxisScaling scaling)
        {
            m_viewController.OnUserChangeYAxisScaling(scaling);
        }

        public AxisScaling GetYAxisScaling()
        {
            return GlobalData.UserSettings().yAxisScaling;
        }


        public void SetYAxisPowerMode(AxisPowerMode powerMode)
        {
            m_viewController.OnUserChangePowerMode(powerMode);
        }

        public void SetElectricCurrentMode(ElectricCurrentMode electricCurrentMode)
        {
            m_viewController.OnUserChangeElectricCurrentMode(electricCurrentMode);
        }

        /// <summary>
        /// Returns the unit which is currently displayed in y1, y2 or at the x-axis.
        /// </summary>
        /// <param name="axis">Axis to check for a unit.</param>
        /// <returns>The unit of the specified axis.</returns>
        public Unit GetDisplayedUnit(PlotAxis axis)
        {
            // Left and Right read the per-axis unit from the control and Bottom reads the
            // control's x unit; any other axis value falls through to the exception.
            switch (axis)
            {
                case PlotAxis.Left:
                    return m_display.get_YAxisUnit(PlotAxis.Left);
                case PlotAxis.Right:
                    return m_display.get_YAxisUnit(PlotAxis.Right);
                case PlotAxis.Bottom:
                    return m_display.XAxisUnit;
            }
            throw new System.ArgumentException("Invalid axis passed to DisplayWrapper.GetDisplayedUnit, the axis was: " + axis.ToString());
        }

           
        public AxisPowerMode GetYAxisPowerMode()
        {
            return GlobalData.UserSettings().SpectrumDisplay.YAxisPowerMode;
        }


        public ElectricCurrentMode GetElectricCurrentMode()
        {
            return GlobalData.UserSettings().OscilloscopeSamplingDisplay.ElectricCurrentMode;
        }


        #region ranges

        public DisplayRange GetDisplayRange(PlotAxis axis)
        {
            // The zoom area comes back as a rectangle in data coordinates for the requested axis.
            System.Drawing.RectangleF range = m_display.get_ZoomArea(axis);

            Unit yAxisUnit;
            // Any axis other than Left, including Bottom, is labelled with the secondary y unit.
            if (PlotAxis.Left == axis)
            {
                yAxisUnit = GlobalData.UserSettings().PrimaryYAxisUnit;
            }
            else
            {
                yAxisUnit = GlobalData.UserSettings().SecondaryYAxisUnit;
            }

            // RectangleF.Top is Y and Bottom is Y plus Height, so a rectangle with Y = -10 and
            // Height = 30 yields yMin -10 and yMax 20.
            double yMax = range.Bottom;
            double yMin = range.Top;
            double xMax = range.Right;
            double xMin = range.Left;
            DisplayRange newRange = new DisplayRange(xMin, xMax, GetXAxisUnit(), yMin, yMax, yAxisUnit);

            return newRange;
        }


        public void SetDisplayRange(PlotAxis axis, DisplayRange range)
        {
            // Inverse of GetDisplayRange: XMin 400 and XMax 1100 give X 400 and Width 700, and
            // YMin becomes Y with Height YMax minus YMin; all values are narrowed to float, so
            // digits beyond float precision are lost.
            float yMin = (float)range.YMin;
            float width = (float)(range.XMax - range.XMin);
            float height = (float)(range.YMax - range.YMin);

            System.Drawing.RectangleF rect = new System.Drawing.RectangleF((float)range.XMin, yMin, width, height);
            m_display.set_ZoomArea(axis, rect);
        }


        public DisplayRange GetFullDisplayRange(PlotAxis axis)
        {
            System.Drawing.RectangleF range = m_display.get_FullDisplayArea(axis);
            // Unlike GetDisplayRange, the full range is built with the four-value constructor and
            // carries no units.
            DisplayRange newRange = new DisplayRange(range.Left, range.Right, range.Top, range.Bottom);

            return newRange;
        }


        public void SetFullDisplayRange(PlotAxis axis, DisplayRange range)
        {
            float yMin = (float)range.YMin;
            float width = (float)(range.XMax - range.XMin);
            float height = (float)(range.YMax - range.YMin);

            // Same rectangle conversion as SetDisplayRange, applied to the full display area
            // instead of the zoom area.
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF((float)range.XMin, yMin, width, height);
            m_display.set_FullDisplayArea(axis, rect);
        }

        #endregion


        public void EnableAutoZoomY(PlotAxis axis, bool enable)
        {
            // Only the two y axes have an auto-zoom flag; Bottom or any other axis is ignored
            // without error.
            if (PlotAxis.Left == axis)
            {
                m_display.m_displaySettings[PlotAxis.Left].autoZoom = enable;
            }
            else if (PlotAxis.Right == axis)
            {
                m_display.m_displaySettings[PlotAxis.Right].autoZoom = enable;
            }
        }


        public void UpdateGraph(bool rescaleX, bool rescaleY)
        {
            // The single rescaleY flag is passed for both of the controller's last two parameters.
            m_viewController.OnUpdateGraph(rescaleX, rescaleY, rescaleY);
        }


        public bool FreezeEmptyGraph
        { 
            get
            {
                return m_display.FreezeEmptyGraph;
            }
            set
            {
                m_display.FreezeEmptyGraph = value;
            }
        }


        /// <summary>
        /// Number of array traces currently displayed
        /// </summary>
        public int NumberOfDisplayedArrayTraces
        {
            get
            {
                return (int)m_display.DisplayedArrayNum;
            }
        }


        /// <summary>
        /// Number of function-based traces currentlu displayed
        /// </summary>
        public int NumberOfDisplayedFunctionalTraces
        {
            get
            {
                return (int)m_display.DisplayedCurveNum;
            }
        }


        /// <summary>
        /// Combined number of traces (both array and function-based) currently displayed
        /// </summary>
        public int NumberOfDisplayedTraces
        {
            get
            {
                // The two counts are added before the cast to int.
                return (int)(m_display.DisplayedArrayNum + m_display.DisplayedCurveNum);
            }
        }


        public IMarkerCollection LineMarkers()
        {
            return m_display.m_lineMarker;
        }


        public IMarkerCollection LevelMarkers()
        {
            return m_display.m_levelMarker;
        }


        public IMarkerCollection MovableMarkers(MovableMarker type)
        {
            switch (type)
            {
                // Only Line and Level markers are supported; any other value throws.
                case MovableMarker.Line:
                    return LineMarkers();
                case MovableMarker.Level:
                    return LevelMarkers();
            }
            throw new System.ArgumentException("Invalid type or movable marker passed to Display: " + type.ToString());
        }


        /// <summary>
        /// Enabling markers goes through the main user interface rather than the plot control.
        /// </summary>
        public void EnableLineMarker(int barIndex, bool enable)
        {
            m_gui.EnableLineMarker(barIndex, enable);
        }


        public void EnableLevelMarker(int barIndex, bool enable)
        {
            m_gui.EnableLevelMarker(barIndex, enable);
        }

        
        public int GridDensityX
        {
            get
            {
                return (int)m_display.GridDensityX;
            }
            set
            {
                // The value is cast to uint, so in an unchecked context a negative density such as
                // -1 becomes 4294967295.
                m_display.GridDensityX = (uint)value;
            }
        }

        public int GridDensityY
        {
            get
            {
                return (int)m_display.GridDensityY;
            }
            set
            {
                m_display.GridDensityY = (uint)value;
            }
        }


        public bool EnableFadeOut
        {
            get
            {
                return m_display.EnableFadeOut;
            }
            set
            {
                m_display.EnableFadeOut = value;
            }
        }

        public int DisplayLineWidth
        {
            get 
            {
                return m_display.LineWidth;
            }
            set 
            {
                // Widths below 1 are silently ignored, so assigning 0 leaves the current line
                // width unchanged.
                if (value >= 1) 
                {
                    m_display.LineWidth = value;
                }
            }
        }
        

        public LegendShowOption LegendOption
        {
            get
            {
                // The legend option is stored in the user settings, not in the plot control.
                return GlobalData.UserSettings().Graph.LegendOption;
            }
            set
            {
                GlobalData.UserSettings().Graph.LegendOption = value;
            }
        }

        #endregion
        
        #region IHost methods

        public void AddFixedMarker(double xAxisPosition, Unit xAxisUnit, int indexOfTrace)
        {
            // Pairs the raw position with its unit so the controller receives a single physical
            // value along with the trace index.
            PhysicalValue marker = new PhysicalValue(xAxisPosition, xAxisUnit);
            m_viewController.AddFixedMarker(marker, indexOfTrace);
        }

        #endregion

        private void OnVerticalBarChanged(uint index)
        {
            // The control reports the bar index as uint; it is cast to int to look up the matching
            // line marker, which becomes the event sender.
            OnLineMarkerMove?.Invoke(m_display.m_lineMarker[(int)index], EventArgs.Empty);
        }


        private void OnHorizontalBarChanged(uint index)
        {
            // Horizontal bars correspond to level markers, so the level-marker collection is
            // indexed here.
            OnLevelMarkerMove?.Invoke(m_display.m_levelMarker[(int)index], EventArgs.Empty);
        }


        private void OnHorizontalScaleChange()
        {
            OnHorizontalRangeChange?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// The axis argument is dropped, so subscribers cannot tell from the event which y axis
        /// changed.
        /// </summary>
        private void OnVerticalScaleChange(PlotAxis axis)
        {
            OnVerticalRangeChange?.Invoke(this, EventArgs.Empty);
        }
    }
}
