using System;
using System.Collections.Generic;

namespace LinePlot
{
    internal partial class ArrayData
    {
        /// <summary>
        /// Takes the channels to display. Entries without points or without y data are skipped, so
        /// a caller may pass a whole fixed-size channel array. With fade-out on, a trace whose
        /// time stamp changed first moves its current data into the history.
        /// </summary>
        public void RegisterData(IEnumerable<DisplayedDataChannel> data)
        {
            List<DisplayedDataChannel> channels = new List<DisplayedDataChannel>();
            foreach (DisplayedDataChannel channel in data)
            {
                unsafe
                {
                    if (channel.length == 0 || channel.yAxisData == null)
                    {
                        continue;
                    }
                }
                if (channels.Count < DisplayedData.Length)
                {
                    channels.Add(channel);
                }
            }

            // The history is filled before any slot is replaced, because it copies the data that
            // is displayed now.
            if (m_plotProperties.FadeOutEnabled)
            {
                foreach (DisplayedDataChannel channel in channels)
                {
                    int index = FindIndexOfTraceInDisplayedData(channel.identifier);
                    if (index != -1 && DisplayedData[index].m_dataTimeStamp != channel.timeStamp)
                    {
                        AddCurrentlyDisplayedDataToFadeOutData(channel.identifier, DisplayedData[index].m_color);
                    }
                }
            }

            for (int i = 0; i < m_isDisplayed.Length; i++)
            {
                m_isDisplayed[i] = false;
            }

            uint slot = 0;
            foreach (DisplayedDataChannel channel in channels)
            {
                if (null == DisplayedData[slot])
                {
                    DisplayedData[slot] = new NativeDisplayData(channel);
                }
                else
                {
                    DisplayedData[slot].SetData(channel);
                }
                if (channel.identifier >= 0 && channel.identifier < m_isDisplayed.Length)
                {
                    m_isDisplayed[channel.identifier] = true;
                }
                m_colorOfTraces[channel.identifier] = channel.color;
                ++slot;
            }
            for (uint i = slot; i < DisplayedData.Length; i++)
            {
                if (null != DisplayedData[i])
                {
                    DisplayedData[i].Dispose();
                    DisplayedData[i] = null;
                }
            }
            NumberOfChannels = slot;

            if (m_plotProperties.FadeOutEnabled && null != FadeOutData)
            {
                FadeOutOldData();
            }
        }

        /// <summary>
        /// Lowest and highest drawn value of a channel between the indices from (inclusive) and
        /// to (exclusive). Values that are not finite are left out.
        /// </summary>
        public DortaTo.Range GetMinAndMax(uint channel, int from, int to)
        {
            NativeDisplayData data = DisplayedData[channel];
            double min = double.PositiveInfinity;
            double max = double.NegativeInfinity;
            for (int i = from; i < to; i++)
            {
                double value = GetDrawnValue(data, i);
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    continue;
                }
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }
            return new DortaTo.Range(min, max);
        }

        /// <summary>
        /// Drawn value of a channel at a fractional index, interpolated linearly between the two
        /// neighbouring points.
        /// </summary>
        public double GetValueAtIndex(uint channel, double index)
        {
            NativeDisplayData data = DisplayedData[channel];
            if (double.IsNaN(index) || index < 0 || index > data.NumberOfPoints - 1)
            {
                return double.NaN;
            }
            int lower = (int)Math.Floor(index);
            int upper = Math.Min(lower + 1, (int)data.NumberOfPoints - 1);
            double fraction = index - lower;
            return GetDrawnValue(data, lower) * (1.0 - fraction) + GetDrawnValue(data, upper) * fraction;
        }

        /// <summary>
        /// A point as the renderer draws it: the data scale factor applied to the value less the
        /// data offset.
        /// </summary>
        private static unsafe double GetDrawnValue(NativeDisplayData data, int index)
        {
            return data.m_yScaleFactor * (data.m_yAxisData[index] - (double)data.m_yOffset);
        }
    }
}
