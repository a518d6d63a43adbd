using System;

namespace LinePlot
{
    internal partial class DataRenderer
    {
        /// <summary>
        /// Maps the y values of the points from..to to pixel rows y = ky * value + my, stored from
        /// index 0 of the cache. A point that is not finite is flagged as not drawable; rows are
        /// limited to just outside the plot, as in ConvertToVerticalPixel.
        /// </summary>
        private unsafe void CalculateYTransform(NativeDisplayData data, float ky, float my, int from, int to, int plotHeight)
        {
            float* y = data.m_yAxisData;
            int maxPixel = plotHeight + 1;
            for (int i = from; i <= to; ++i)
            {
                int idx = i - from;
                double value = y[i];
                bool valid = !double.IsNaN(value) && !double.IsInfinity(value);
                m_scrV[idx] = valid;
                m_scrY[idx] = valid ? (int)Math.Max(MinimumAllowedPixelValue, Math.Min(ky * value + my, maxPixel)) : 0;
            }
        }

        /// <summary>
        /// Reduces the points from..to to one vertical span per pixel column: a pair of entries
        /// holding the column with its top row and the column with its bottom row. Each span
        /// also reaches the last row of the column before it, so the drawn bars join up. Points
        /// that are not finite are skipped. Returns the number of entries written.
        /// </summary>
        private unsafe UInt32 CalcDisplay_Compact_Sub(NativeDisplayData data, UInt32 from, UInt32 to, int[] scrX, int[] scrY)
        {
            float* y = data.m_yAxisData;
            int maxPixel = (int)m_plotHeight + 1;
            UInt32 count = 0;
            bool haveColumn = false;
            bool haveLast = false;
            int column = 0, top = 0, bottom = 0, last = 0;

            for (UInt32 i = from; i <= to; ++i)
            {
                double value = y[i];
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    continue;
                }
                int x = (int)(m_mx + data.m_xAxisData.GetAt(i) * m_kx);
                int row = (int)Math.Max(MinimumAllowedPixelValue, Math.Min(m_ky * value + m_my, maxPixel));

                if (haveColumn && x != column)
                {
                    // The finished column is written out, and the next one starts from its last
                    // row.
                    if (!AddColumn(scrX, scrY, ref count, column, top, bottom))
                    {
                        return count + 2;
                    }
                    haveColumn = false;
                }
                if (!haveColumn)
                {
                    column = x;
                    top = haveLast ? Math.Min(last, row) : row;
                    bottom = haveLast ? Math.Max(last, row) : row;
                    haveColumn = true;
                }
                top = Math.Min(top, row);
                bottom = Math.Max(bottom, row);
                last = row;
                haveLast = true;
            }
            if (haveColumn && !AddColumn(scrX, scrY, ref count, column, top, bottom))
            {
                return count + 2;
            }
            GC.KeepAlive(this);
            return count;
        }

        /// <summary>
        /// Writes the span of one column as two entries at count; false, with count unchanged,
        /// when they do not fit.
        /// </summary>
        private static bool AddColumn(int[] scrX, int[] scrY, ref UInt32 count, int column, int top, int bottom)
        {
            if (count + 2 > (UInt32)scrX.Length)
            {
                return false;
            }
            scrX[count] = column;
            scrY[count] = top;
            scrX[count + 1] = column;
            scrY[count + 1] = bottom;
            count += 2;
            return true;
        }
    }
}
