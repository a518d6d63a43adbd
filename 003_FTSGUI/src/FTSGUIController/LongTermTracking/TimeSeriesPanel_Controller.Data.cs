using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using LinePlot;
using RalleLin;
using RalleLin.LongTermTracking;
using RalleLin.Statistics;

namespace FTSGUIController.LongTermTracking
{
    /// <summary>
    /// Copies the points of a time series into the per-parameter plot buffers and hands them to
    /// the graph.
    /// </summary>
    public partial class TimeSeriesPanel_Controller
    {
        /// <summary>Smallest number of points a parameter buffer is allocated with.</summary>
        private const UInt32 MinimumArraySize = 64;

        /// <summary>Number of buckets a new histogram of the data is built with.</summary>
        private const UInt32 HistogramBucketNumber = 10;

        /// <summary>
        /// Controller with its own display settings, for a panel that shares no time axis.
        /// </summary>
        /// <param name="parameterNum">Number of parameter lines to allocate buffers for.</param>
        /// <param name="maximumXValue">Upper end of the full X range until data arrive.</param>
        /// <param name="showXAxis">Whether the panel shows its X axis.</param>
        public TimeSeriesPanel_Controller(UInt32 parameterNum, Double maximumXValue, Boolean showXAxis)
            : this(new TimeSeriesPanelSettings())
        {
            m_settings.MaximumXValue = maximumXValue;
            m_showXAxis = showXAxis;
            if (parameterNum > 0)
            {
                AllocateBuffers(parameterNum, MinimumArraySize);
            }
        }

        /// <summary>
        /// Copies the points of the series that are not held yet.
        /// </summary>
        /// <returns>False when the series holds nothing new since the last call.</returns>
        public virtual unsafe Boolean CopyData(ITimeSeries data)
        {
            UInt32 dataLength = data.Length;
            UInt32 parameterNum = data.GetMaximumDimension();
            if (dataLength == m_dataSumLength && parameterNum == m_parameterNum)
            {
                return false;
            }

            // A shorter series was cleared, so everything is copied again.
            if (dataLength < m_dataSumLength)
            {
                Clear();
            }
            UInt32 firstNewPoint = m_dataSumLength;
            UInt32 firstPointToCopy = firstNewPoint;

            if (parameterNum > m_allocatedParameterNum || dataLength > allocatedArraySize)
            {
                UInt32 newArraySize = Math.Max(Math.Max(dataLength, 2 * allocatedArraySize), MinimumArraySize);
                UInt32 newParameterNum = Math.Max(parameterNum, m_allocatedParameterNum);
                ReleaseBuffers();
                AllocateBuffers(newParameterNum, newArraySize);
                firstPointToCopy = 0;
            }
            if (0 == firstPointToCopy)
            {
                for (var p = 0; p < len.Length; p++)
                {
                    len[p] = 0;
                }
            }
            m_parameterNum = parameterNum;

            for (UInt32 i = firstPointToCopy; i < dataLength; i++)
            {
                Single x = (Single)data.TimeOffset(i);
                UInt32 valueNum = Math.Min(data.DataPointsCount(i), parameterNum);
                for (UInt32 p = 0; p < valueNum; p++)
                {
                    xValues[p][len[p]] = x;
                    yValues[p][len[p]] = (Single)data.Value(p, i);
                    len[p]++;
                }
            }

            if (null == m_statistics)
            {
                CreateStatistics(data);
                firstNewPoint = 0;
            }
            Boolean updateHistogram = (null != m_histogram) && m_showStatistics && ShouldDisplayHistogram();
            for (UInt32 i = firstNewPoint; i < dataLength; i++)
            {
                UInt32 valueNum = Math.Min(data.DataPointsCount(i), parameterNum);
                for (UInt32 p = 0; p < valueNum; p++)
                {
                    Double value = data.Value(p, i);
                    m_statistics.AddValue(value);
                    if (updateHistogram)
                    {
                        m_histogram.AddData(value);
                    }
                }
            }

            if (dataLength > 0)
            {
                // The settings are shared by all panels of a window, so the full X range covers
                // the latest point of any of them.
                m_settings.MaximumXValue = Math.Max(m_settings.MaximumXValue, data.TimeOffset(dataLength - 1));
            }
            m_dataSumLength = dataLength;
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Hands the copied parameter lines to the graph.
        /// </summary>
        /// <param name="graph">The graph of the panel.</param>
        /// <param name="showingFullDisplay">Whether the X axis is rescaled to the whole data.</param>
        public virtual unsafe void RegisterDataWithGraph(LinePlotControl graph, Boolean showingFullDisplay)
        {
            var channels = new List<DisplayedDataChannel>();
            for (UInt32 p = 0; p < m_parameterNum; p++)
            {
                channels.Add(new DisplayedDataChannel(xValues[p], yValues[p], 1.0f, 0.0f, DateTime.Now, len[p],
                    VerticalAxis.Primary, colors[p], XAxisDataFormat.Array, (int)p));
            }

            Boolean yAxisIsFixed = (null != m_fixedYAxisRange);
            graph.RegisterData(channels, showingFullDisplay, !yAxisIsFixed, false);
            if (yAxisIsFixed)
            {
                var range = (ValueRange)m_fixedYAxisRange;
                graph.SetLeftAxis(range.Min, range.Max, false);
            }
            if (showingFullDisplay)
            {
                graph.SetBottomAxis(graph.FullPlotMinX, Math.Max(graph.FullPlotMaxX, m_settings.MaximumXValue), false);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Brings the axes of the panel to the range shown by the graph and redraws it.
        /// </summary>
        public virtual void UpdateAxes(LinePlotControl graph)
        {
            UpdateDisplayedYAxisUnit();
            if (null != m_yAxis)
            {
                m_yAxis.UpdateGridPoints(graph.MinY(0), graph.MaxY(0));
            }
            if (ShowXAxis && null != m_xAxis)
            {
                m_xAxis.UpdateGridPoints(graph.MinX(), graph.MaxX(), m_xAxis.GridDivisions + 1);
            }
            graph.UpdateDisplay(true);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Fixes the Y axis to the given range, e.g. the lowest and highest value of an enum.
        /// </summary>
        public virtual void SetAllowedYAxisRange(Double yMin, Double yMax)
        {
            m_fixedYAxisRange = new ValueRange(yMin, yMax);
            if (null != m_display)
            {
                m_display.SetLeftAxis(yMin, yMax, false);
            }
        }

        /// <summary>
        /// The histogram of all copied values; it is built anew after statistics were hidden.
        /// </summary>
        public virtual Histogram GetDataHistogram()
        {
            if (null == m_histogram && m_showStatistics && m_dataSumLength > 0 && ShouldDisplayHistogram())
            {
                m_histogram = new Histogram(CopiedValues(), HistogramBucketNumber);
            }
            return m_histogram;
        }

        private unsafe List<Double> CopiedValues()
        {
            var values = new List<Double>();
            for (UInt32 p = 0; p < m_parameterNum; p++)
            {
                for (UInt32 i = 0; i < len[p]; i++)
                {
                    values.Add(yValues[p][i]);
                }
            }
            return values;
        }

        private unsafe void AllocateBuffers(UInt32 parameterNum, UInt32 arraySize)
        {
            xValues = (Single**)Marshal.AllocHGlobal((IntPtr)(parameterNum * sizeof(Single*))).ToPointer();
            yValues = (Single**)Marshal.AllocHGlobal((IntPtr)(parameterNum * sizeof(Single*))).ToPointer();
            for (UInt32 p = 0; p < parameterNum; p++)
            {
                xValues[p] = (Single*)Marshal.AllocHGlobal((IntPtr)(arraySize * sizeof(Single))).ToPointer();
                yValues[p] = (Single*)Marshal.AllocHGlobal((IntPtr)(arraySize * sizeof(Single))).ToPointer();
            }
            len = new UInt32[parameterNum];
            colors = new Color[parameterNum];
            for (var p = 0; p < colors.Length; p++)
            {
                colors[p] = graphColor;
            }
            m_allocatedParameterNum = parameterNum;
            allocatedArraySize = arraySize;
        }

        /// <summary>
        /// Frees the unmanaged parameter buffers.
        /// </summary>
        private unsafe void qj()
        {
            if (null != xValues)
            {
                for (UInt32 p = 0; p < m_allocatedParameterNum; p++)
                {
                    Marshal.FreeHGlobal((IntPtr)xValues[p]);
                    Marshal.FreeHGlobal((IntPtr)yValues[p]);
                }
                Marshal.FreeHGlobal((IntPtr)xValues);
                Marshal.FreeHGlobal((IntPtr)yValues);
                xValues = null;
                yValues = null;
            }
            len = null;
            colors = null;
            m_allocatedParameterNum = 0;
            allocatedArraySize = 0;
            m_parameterNum = 0;
        }
    }
}
