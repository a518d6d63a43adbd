using DortaTo;

namespace LinePlot
{
    internal partial class NativeDisplayData
    {
        /// <summary>
        /// Builds the x axis of the channel from its format: the sample index, an array of x
        /// values, or a first and last x value (two floats) spread evenly over the points.
        /// </summary>
        protected virtual unsafe void SetupXAxisData(float* xData, uint length, XAxisDataFormat xAxisOption)
        {
            if (XAxisDataFormat.Array == xAxisOption && xData != null)
            {
                m_xAxisData = new DataSet_FloatArray(xData, length);
            }
            else if (XAxisDataFormat.MinMax == xAxisOption && xData != null)
            {
                m_xAxisData = new DataSet_MinMax(xData[0], xData[1], length);
            }
            else
            {
                m_xAxisData = new DataSet_Index(length);
            }
        }
    }

    internal partial class NativeDisplayData_DataOwner
    {
        /// <summary>
        /// Keeps its own copy of the x values, so the history stays valid after the source
        /// channel is replaced.
        /// </summary>
        protected override unsafe void SetupXAxisData(float* xData, uint length, XAxisDataFormat xAxisOption)
        {
            if (xData == null || XAxisDataFormat.Index == xAxisOption)
            {
                base.SetupXAxisData(xData, length, xAxisOption);
                return;
            }

            ulong count = XAxisDataFormat.Array == xAxisOption ? length : 2UL;
            if (m_xData == null || !CanReuseXData(xData, length, xAxisOption))
            {
                Native.Free(m_xData);
                m_xData = (float*)Native.Allocate((count + 1) * 4UL);
                m_allocatedLengthX = length;
            }
            Native.MemCopy(m_xData, count * 4UL, xData, count * 4UL);
            base.SetupXAxisData(m_xData, length, xAxisOption);
        }
    }
}
