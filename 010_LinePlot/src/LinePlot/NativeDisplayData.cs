using System;
using System.Drawing;

namespace LinePlot
{
    /// <summary>
    /// Use a linear equation to represent data scaling for data points.
    /// Apply y = mx + b to unscaled data (x) to rescale it (y)
    /// </summary>
    public struct LinearScaling
    {
        /// <summary>
        /// m, where y = mx + b
        /// </summary>
        public float ScaleFactor;
        /// <summary>
        /// b, where y = mx + b
        /// </summary>
        public float Offset;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="scaling"></param>
        public LinearScaling(float offset, float scaling)
        {
            // The parameter order is offset first, then scale factor, the reverse of the field
            // order.
            Offset = offset;
            ScaleFactor = scaling;
        }
    }

    /// <summary>
    /// Display Data interface for real or smoothed data that the actual waterfall or line plot uses
    /// Functions/members must be managed
    /// </summary>
    public struct DisplayedDataChannel
    {
        /// <summary>
        /// Array of x-axis data points
        /// </summary>
        public unsafe float* xAxisData;
        /// <summary>
        /// Array of y-axis data points
        /// </summary>
        public unsafe float* yAxisData;
        /// <summary>
        /// Length of array
        /// </summary>
        public uint length;
        /// <summary>
        /// Which verticle axis the channel uses
        /// </summary>
        public VerticalAxis verticalAxis;
        /// <summary>
        /// Color that the channel is to be displayed as in the plot
        /// </summary>
        public System.Drawing.Color color;
        /// <summary>
        /// Format of the x-axis data
        /// </summary>
        public XAxisDataFormat xAxisFormat;
        /// <summary>
        /// Data scaling information
        /// </summary>
        public LinearScaling dataScaling;
        /// <summary>
        /// Time in which the data was acquired
        /// </summary>
        public DateTime timeStamp;
        /// <summary>
        /// Channel ID number
        /// </summary>
        public int identifier;

        /// <summary>
        /// Display all attributes
        /// </summary>
        /// <param name="xData"></param>
        /// <param name="ydata"></param>
        /// <param name="dataOffset"></param>
        /// <param name="dataScaling"></param>
        /// <param name="dataTimeStamp"></param>
        /// <param name="dataLength"></param>
        /// <param name="axis"></param>
        /// <param name="color"></param>
        /// <param name="xAxisOption"></param>
        /// <param name="indexIdentifier"></param>
        public unsafe DisplayedDataChannel(float* xData, float* ydata, float dataScaling,
            float dataOffset, DateTime dataTimeStamp, uint dataLength,
            VerticalAxis axis, System.Drawing.Color color, XAxisDataFormat xAxisOption, int indexIdentifier)
        {
            // Only the pointers are stored; the float arrays they point at must stay allocated and
            // pinned for as long as this struct is used, and length must not exceed their size.
            xAxisData = xData;
            yAxisData = ydata;
            // The constructor takes the scale factor before the offset, while LinearScaling takes
            // the offset first, so the arguments are swapped here on purpose; e.g. scale 2 and
            // offset 5 give y = 2x + 5.
            this.dataScaling = new LinearScaling(dataOffset, dataScaling);

            timeStamp = dataTimeStamp;
            length = dataLength;
            verticalAxis = axis;
            this.color = color;
            xAxisFormat = xAxisOption;
            identifier = indexIdentifier;
        }
    }
}
