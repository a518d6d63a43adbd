using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using GraphAxes;
using LinePlot;
using RalleLin;
using RalleLin.LongTermTracking;
using FTSGUI;
using System.Drawing.Printing;
using FTSUserInterface.Printing;
using RalleLin.Statistics;

namespace FTSGUIController.LongTermTracking
{
    //A class to assist in plotting time series data.
    public partial class TimeSeriesPanel_Controller : IDisposable
    {
        #region Fields
        /// <summary>
        /// Count of data points held; reset to zero by Clear.
        /// </summary>
        private UInt32 m_dataSumLength;
        private Type m_dataType;
        private UInt32 m_parameterNum;
        private UInt32 m_allocatedParameterNum;
        private UInt32 allocatedArraySize;
        private String m_paramName;
        private TimeSeriesStatistics m_statistics;
        private Histogram m_histogram;

        private TimeSeriesPanelSettings m_settings;

        private bool m_showXAxis;
        private Boolean m_showStatistics;

        /// <summary>
        /// y axis min - fixed if this member Y axis min has actual value. y axis is not fixed if this is null
        /// </summary>
        private ValueType m_fixedYAxisRange;


        private IGraphAxes m_xAxis;
        private IGraphAxes m_yAxis;

        private IDataDisplay m_display;

        /// <summary>(Default: Unit.none) the unit of the data for Y axis drawing</summary>
        /// <remarks>see also <see cref="TimeSeriesPanel_Controller.YAxisUnit"/></remarks>
        private Unit m_yAxisUnit;
        /// <summary>Default for <see cref="TimeSeriesPanel_Controller.ForegroundColor"/>.</summary>
        private Color graphColor;
        /// <summary>
        /// True if the X-axis in the graph is displayed.
        /// </summary>
        public Boolean ShowXAxis
        {
            get => m_showXAxis;
            set => m_showXAxis = value;
        }

        /// <summary>
        /// Unmanaged per-parameter arrays; they are released only through ReleaseBuffers and
        /// Dispose, never by Clear.
        /// </summary>
        private unsafe Single** xValues;

        private unsafe Single** yValues;

        private UInt32[] len;

        private Color[] colors;

        #endregion Fields

        /// <summary>
        ///   Initializes a new instance of the <see cref="TimeSeriesPanel_Controller" /> class.
        /// </summary>
        /// <param name="settings">The time series panel settings.</param>
        public TimeSeriesPanel_Controller(TimeSeriesPanelSettings settings)
        {
            // Black until ForegroundColor is set.
            this.graphColor = Color.Black;

            this.m_settings = settings;
            // Goes through the setter so no histogram is kept from the start.
            this.ShowStatistics = false;
        }

        /// <summary>
        /// Attempts to register the X and Y axes with the controller.
        /// </summary>
        /// <param name="xAxis">The X axis.</param>
        /// <param name="yAxis">The Y axis.</param>
        public void RegisterGraphAxes(IGraphAxes xAxis, IGraphAxes yAxis)
        {
            this.m_xAxis = xAxis;
            this.m_yAxis = yAxis;
        }

        /// <summary>
        /// Attempts to register the <see cref="LinePlot.IDataDisplay"/> (Graph) with the controller.
        /// </summary>
        /// <param name="graph">The Graph.</param>
        public void RegisterDisplay(IDataDisplay graph)
        {
            this.m_display = graph;
        }

        private void ReleaseBuffers()
        {
            this.qj();
        }

        /// <summary>Color of displayed line.</summary>
        public Color ForegroundColor
        {
            get => graphColor;
            set
            {
                this.graphColor = value;
                // Recolours every allocated parameter line, so all series share one colour.
                var colorArray = this.colors;
                if (null != colorArray)
                {
                    for (var i = 0; i < colorArray.Length; i++)
                    {
                        colorArray[i] = graphColor;
                    }
                }
            }
        }

        /// <summary>The unit of the ordinate (data) axis.</summary>
        /// <remarks>
        /// <para>Not normally less than a "square" unit, though this not checked.</para>
        /// <para>When set to an unit, caller is responsible for ensuring correct display
        /// of magnitude-ordered prefixes if used.</para>
        /// </remarks>
        public Unit YAxisUnit
        {
            get => m_yAxisUnit;
            set
            {
                m_yAxisUnit = value;
                // Pushes the change to the Y axis at once if one is registered; otherwise it waits
                // until the unit is set again.
                UpdateDisplayedYAxisUnit();
            }
        }

        /// <summary>Parameter Name</summary>
        public String ParameterName
        {
            get => m_paramName;
            set
            {
                // Null becomes empty so GetTitle and callers never see null after a set.
                if (String.IsNullOrEmpty(value))
                {
                    m_paramName = String.Empty;
                }
                else
                {
                    m_paramName = value;
                }
            }
        }

        /// <summary>The data type of individual datapoints</summary>
        public Type DataType
        {
            get => m_dataType;
            set => m_dataType = value;
        }


        /// <summary>
        /// whether the graph is currently showing all data read so far, or a subset of the data.
        /// </summary>
        /// <settingsGroup>Task,TimeSeriesTask</settingsGroup>
        /// <settingsXpath>/PanelState/Graph/@fullDisplay</settingsXpath>
        public Boolean ShowingFullDisplay
        {
            get
            {
                var result = m_settings.ShowingFullDisplay;
                GC.KeepAlive(this);
                return result;
            }
            set
            {
                m_settings.ShowingFullDisplay = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// A flag indicating if we should refresh the histograph and other statistical values
        /// </summary>
        public bool ShowStatistics
        {
            get => m_showStatistics;
            set
            {
                m_showStatistics = value;
                //if were not showing statistics there is no reason to keep the objects around
                if (!value)
                {
                    // Statistics objects are dropped when hidden; they must be rebuilt before
                    // being shown again.
                    m_histogram = null;
                }
            }
        }

        /// <summary> 
        ///   Delete all the time series that are currently in memory.
        /// </summary>
        /// <remarks>
        ///   This does not remove the arrays themselves, which are still needed.
        /// </remarks>
        public virtual void Clear()
        {
            m_dataSumLength = 0u;
            // Resets the full-display upper limit, so SetFullXAxisRange afterwards spans from the
            // plot minimum to zero until new data arrive.
            m_settings.MaximumXValue = 0;
            m_statistics = null;
            if (null != m_histogram)
            {
                m_histogram = null;
            }
        }

        public UInt32 GetDataLength()
        {
            return m_dataSumLength;
        }

        public UInt32 GetNumberOfParameters()
        {
            return m_parameterNum;
        }

        /// <summary>
        /// Sets the graph's X axis settings to show the full available X range.
        /// </summary>
        /// <param name="graph">The graph</param>
        public virtual void SetFullXAxisRange(IDataDisplay graph)
        {
            // Uses the registered display, not the argument passed in.
            this.m_display.SetBottomAxis(this.m_display.FullPlotMinX, m_settings.MaximumXValue, true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Sets the graph's X axis settings to the specified range.
        /// </summary>
        /// <param name="xMin">Lower limit to set.</param>
        /// <param name="xMax">Upper limit to set.</param>
        public virtual void SetDisplayedXRange(Double xMin, Double xMax)
        {
            // Axis is only reset when a limit moves by more than Single.Epsilon, avoiding
            // redundant redraws.
            if (Math.Abs(xMax - m_display.MaxX()) > Single.Epsilon || Math.Abs(xMin - m_display.MinX()) > Single.Epsilon)
            {
                var graphData = this.m_settings;
                this.m_display.SetBottomAxis(xMin, xMax, true);
                // Full display is claimed only when both limits match the full plot extents.
                graphData.ShowingFullDisplay = (Math.Abs(xMin - this.m_display.FullPlotMinX) < Single.Epsilon
                                                && Math.Abs(xMax - this.m_display.FullPlotMaxX) < Single.Epsilon);
            }
            if (this.ShowXAxis)
            {
                // Intervals are one more than divisions, e.g. 4 divisions give 5 intervals.
                var numIntervals = (this.m_xAxis.GridDivisions + 1);
                this.m_xAxis.UpdateGridPoints(xMin, xMax, numIntervals);
            }
        }
        public virtual String FormatStatistics()
        {
            var stats = m_statistics;
            if (null == stats)
            {
                return String.Empty;
            }
            else
            {
                var result = stats.ToString();
                return result;
            }
        }
        public virtual Boolean ShouldDisplayHistogram()
        {
            // Enum and bool series have no meaningful distribution, so no histogram; DataType must
            // be set before calling or this throws.
            if (m_dataType.IsEnum || m_dataType == typeof(bool))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Used to control display of unit for data (Y axis).
        /// </summary>
        /// <returns>Default to same as for data display.</returns>
        /// <remarks>Note applicable only to classes which
        /// are generic over the type <see cref="TimeSeries{T}"/>, so always
        /// returns the same as <see cref="ShouldDisplayHistogram"/>
        /// for <see cref="TimeSeriesPanel_Controller"/>.</remarks>
        public virtual Boolean ShouldDisplayUnitOfData()
        {
            var result = ShouldDisplayHistogram();
            return result;
        }
        /// <summary>Constructs the name to be displayed for the panel</summary>
        public virtual string GetTitle()
        {
            var result = new StringBuilder(40);
            if (null != this.m_paramName)
            {
                result.Append(m_paramName);
            }
            // The unit is omitted for series with no histogram, such as enum or bool data.
            if ((null != m_yAxisUnit) && ShouldDisplayUnitOfData())
            {
                var yAxis = m_yAxis;
                if ((null != yAxis) && yAxis.DoesUsePrefix())
                {
                    // With prefixes the current SI prefix is rebuilt, e.g. order 3 with unit m
                    // could read [km].
                    result.Append(" [" + Unit.GetSIPrefix(m_yAxis.GetCurrentPrefixOrder()) + m_yAxisUnit.ToStringWithoutPrefix() + "]");
                }
                else
                {
                    result.Append(" [" + m_yAxisUnit + "]");
                }
            }
            var resulStr =  result.ToString();
            GC.KeepAlive(this);
            return resulStr;
        }


        private Double ExcitationWavelengthRaman
        {
            get
            {
                var result = GlobalData.UserSettings().ExcitationWavelengthRaman_nm;
                GC.KeepAlive(this);
                return result;
            }
        }
        private void CreateStatistics(ITimeSeries data)
        {
            // A new statistics object is built from the series' original type and unit, discarding
            // the previous one.
            m_statistics = TimeSeriesStatistics.Create(data.OriginalDataType(), data.Unit);
            GC.KeepAlive(this);
        }

        private void UpdateDisplayedYAxisUnit()
        {
            if ((null != m_yAxis) && (null != m_yAxisUnit))
            {
                // Unitless data shows a blank unit and no grid divisions on the Y axis.
                if (Unit.IsNoUnit(m_yAxisUnit))
                {
                    if (!String.Empty.Equals(m_yAxis.GetUnit()))
                    {
                        m_yAxis.SetAxisUnit(String.Empty);
                    }
                    if (m_yAxis.GridDivisions > 0)
                    {
                        m_yAxis.GridDivisions = 0;
                    }
                    GC.KeepAlive(this);
                }
                else if (!m_yAxisUnit.ToStringWithoutPrefix().Equals(m_yAxis.GetUnit()))
                {
                    var usePrefix = m_yAxisUnit.CanUseSIPrefix();
                    var prefixOrder = m_yAxisUnit.PrefixOrder();
                    var abbreviations = m_yAxisUnit.ToStringWithoutPrefix();

                    this.m_yAxis.SetAxisUnit(abbreviations, String.Empty, usePrefix, prefixOrder);
                    GC.KeepAlive(this);
                }
                else
                {
                    GC.KeepAlive(this);
                }
            }
            else
            {
                GC.KeepAlive(this);
            }
        }
        /// <summary>Release resources.</summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Both branches release the unmanaged buffers, since they are never reclaimed by
                // the garbage collector.
                this.qj();
            }
            else
            {
                this.qj();
            }

            return;

        }


        public void Dispose()
        {
            this.Dispose(true);
            // ReSharper disable once GCSuppressFinalizeForTypeWithoutDestructor
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
