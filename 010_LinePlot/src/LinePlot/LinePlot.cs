/*
 * Keeps the axis ranges and pixel scales for a line plot with a bottom axis and two vertical axes,
 * and holds the data that gets drawn. PlotProperties stores each axis as a min/max pair in
 * zoomRange and fullPlotRange, and turns the visible span plus the control size into
 * pixels-per-unit scales; every range setter recomputes the matching scale, so Width and Height
 * must be set before those scales are meaningful. NativeDisplayData refers to native float buffers
 * for one channel without owning them, while NativeDisplayData_DataOwner copies the y samples into
 * its own native buffer and frees its buffers on Dispose. CurveData keeps a fixed table of
 * function curves, each with a colour and a vertical axis.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Drawing = System.Drawing;

namespace LinePlot
{
    /// <summary>
    /// Column 0 of each range row is the minimum and column 1 the maximum, for all three axes.
    /// zoomRange is what is visible, and fullPlotRange is the extent that SetRange widens and
    /// SetBottomAxis falls back to.
    /// </summary>
    public class PlotProperties
    {
        public static float DEFAULT_X_MIN = 0.0f;
        public static float DEFAULT_X_MAX = 10.0f;
        public static float DEFAULT_Y_MIN = 0.0f;
        public static float DEFAULT_Y_MAX = 10.0f;

        /// <summary>
        /// The arrays must be allocated before ClearDisplayRange runs, because it writes into
        /// zoomRange and fullPlotRange. The scales start at 1 and are not derived from the ranges
        /// until Width, Height or a range setter triggers UpdateXScale or UpdateYScale.
        /// </summary>
        public PlotProperties()
        {
            m_fixed = new bool[3] { false, false, false };
            m_scaleX = 1.0f;
            m_scaleY = new double[2] { 1.0f, 1.0f };

            zoomRange = new double[3, 2];
            fullPlotRange = new double[3, 2];

            indexZoomRange = new uint[26, 2];
            NumberOfArraysDisplayed = 0;

            ClearDisplayRange();

            // Double.MinValue as the default floor means SetYZoomRange never raises a requested
            // minimum until SetDefaultMinY sets a real floor.
            m_defaultMinY = new double[2] { Double.MinValue, Double.MinValue };

            this.marginSpaceY = new double[2] { 0, 0 };
            m_GridDensity = new System.Drawing.Point(9, 9);

            FadeOutEnabled = false;
            FadeOutSpeed = 2;

            IntegerDivisionY = false;
            BooleanDivisionY = false;
        }
        public Drawing.Color BackgroundColor;

        public bool IntegerDivisionY;
        public bool BooleanDivisionY;
        public bool FadeOutEnabled;
        public short FadeOutSpeed;
        public bool ShowDataCrosses;

        public double m_scaleX;             // Scaling factor for x axis drawing (control width / zoom range).
        public double[] m_scaleY;           // Scaling factor for y axis drawing (control height / zoom range).
        public bool[] m_fixed;              // Flag whether the axis are fixed, i.e. they cannot be zoomed.

        public double[,] zoomRange;         // Zoom range for each axis.
        public double[,] fullPlotRange;     // Extent of all plot data.
        public uint[,] indexZoomRange;
        public int NumberOfArraysDisplayed;
        public double[] m_defaultMinY;

        public double[] marginSpaceY;
        public Drawing.Point m_GridDensity;

        private int m_width;
        private int m_height;

        /// <summary>
        /// Gives pixels per data unit on the bottom axis. For example, a width of 500 with a zoom
        /// of 0..10 gives 50. A zero span divides by zero, so SetExtents replaces an empty or
        /// reversed bottom range with the defaults before calling this.
        /// </summary>
        public void UpdateXScale()
        {
            m_scaleX = m_width / (zoomRange[(int)Axes.Bottom, 1] - zoomRange[(int)Axes.Bottom, 0]);
        }

        /// <summary>
        /// Both vertical axes share the control height but keep their own spans, so one vertical
        /// pixel can stand for a different number of units on each side.
        /// </summary>
        public void UpdateYScale()
        {
            m_scaleY[(int)Axes.Left] = m_height / (zoomRange[(int)Axes.Left, 1] - zoomRange[(int)Axes.Left, 0]);
            m_scaleY[(int)Axes.Right] = m_height / (zoomRange[(int)Axes.Right, 1] - zoomRange[(int)Axes.Right, 0]);
        }

        public void SetGridDensity(Drawing.Point gridDensity)
        {
            m_GridDensity = gridDensity;
        }

        /// <summary>
        /// Only the left and right axes are updated from the array. The bottom row is applied only
        /// through SetBottomZoomRange.
        /// </summary>
        public void SetZoomRange(double[,] newZoomRange)
        {
            SetLeftZoomRange(newZoomRange);
            SetRightZoomRange(newZoomRange);
        }

        public void SetBottomZoomRange(double[,] newZoomRange)
        {
            SetBottomAxis(newZoomRange[(int)Axes.Bottom, 0], newZoomRange[(int)Axes.Bottom, 1]);
        }

        public void SetLeftZoomRange(double[,] newZoomRange)
        {
            SetYZoomRange((int)Axes.Left, newZoomRange);
        }

        public void SetRightZoomRange(double[,] newZoomRange)
        {
            SetYZoomRange((int)Axes.Right, newZoomRange);
        }

        /// <summary>
        /// Values are written first and checked afterwards. Any axis whose min is not below its max
        /// is reset to the defaults, so both scale updates always divide by a positive span. For
        /// example, a left range of 5..5 becomes 0..10. fullPlotRange is not touched here.
        /// </summary>
        public void SetExtents(double lmin, double lmax, double rmin, double rmax, double bmin, double bmax)
        {
            zoomRange[(int)Axes.Left, 0] = lmin;
            zoomRange[(int)Axes.Left, 1] = lmax;
            zoomRange[(int)Axes.Right, 0] = rmin;
            zoomRange[(int)Axes.Right, 1] = rmax;
            zoomRange[(int)Axes.Bottom, 0] = bmin;
            zoomRange[(int)Axes.Bottom, 1] = bmax;

            if (zoomRange[(int)Axes.Bottom, 0] >= zoomRange[(int)Axes.Bottom, 1])
            {
                zoomRange[(int)Axes.Bottom, 0] = DEFAULT_X_MIN;
                zoomRange[(int)Axes.Bottom, 1] = DEFAULT_X_MAX;
            }
            if (zoomRange[(int)Axes.Right, 0] >= zoomRange[(int)Axes.Right, 1])
            {
                zoomRange[(int)Axes.Right, 0] = DEFAULT_Y_MIN;
                zoomRange[(int)Axes.Right, 1] = DEFAULT_Y_MAX;
            }
            if (zoomRange[(int)Axes.Left, 0] >= zoomRange[(int)Axes.Left, 1])
            {
                zoomRange[(int)Axes.Left, 0] = DEFAULT_Y_MIN;
                zoomRange[(int)Axes.Left, 1] = DEFAULT_Y_MAX;
            }
            UpdateXScale();
            UpdateYScale();
        }

        /// <summary>
        /// A non-finite or NaN bound leaves the axis and its scale unchanged. Otherwise the range
        /// is applied through SetRange, which also grows fullPlotRange to include it. Min is not
        /// checked against max here.
        /// </summary>
        public void SetLeftAxis(double lmin, double lmax)
        {
            if (!IsInvalidRange(lmin, lmax))
            {
                SetRange((int)Axes.Left, lmin, lmax);
                UpdateYScale();
            }
        }

        public void SetRightAxis(double rmin, double rmax)
        {
            if (!IsInvalidRange(rmin, rmax))
            {
                SetRange((int)Axes.Right, rmin, rmax);
                UpdateYScale();
            }
        }

        /// <summary>
        /// A finite request is accepted only if it is increasing and overlaps fullPlotRange.
        /// Anything else snaps the zoom back to the full extent. For example, with a full range of
        /// 0..100, a request of 120..150 fails the bmin &lt;= 100 test and the zoom becomes 0..100,
        /// while 50..150 overlaps and is kept as is.
        /// </summary>
        public void SetBottomAxis(double bmin, double bmax)
        {
            if (!IsInvalidRange(bmin, bmax))
            {
                if ((bmin < bmax)
                    && (bmin <= fullPlotRange[(int)Axes.Bottom, 1])
                    && (bmax >= fullPlotRange[(int)Axes.Bottom, 0]))
                {
                    zoomRange[(int)Axes.Bottom, 0] = bmin;
                    zoomRange[(int)Axes.Bottom, 1] = bmax;
                }
                else
                {
                    zoomRange[(int)Axes.Bottom, 0] = fullPlotRange[(int)Axes.Bottom, 0];
                    zoomRange[(int)Axes.Bottom, 1] = fullPlotRange[(int)Axes.Bottom, 1];
                }
                UpdateXScale();
            }
        }

        /// <summary>
        /// Resets both the visible ranges and the full extents to the defaults, so that a later
        /// SetRange widens from 0..10 rather than from earlier data.
        /// </summary>
        public void ClearDisplayRange()
        {
            zoomRange[(int)Axes.Left, 0] = DEFAULT_Y_MIN;
            zoomRange[(int)Axes.Left, 1] = DEFAULT_Y_MAX;
            zoomRange[(int)Axes.Right, 0] = DEFAULT_Y_MIN;
            zoomRange[(int)Axes.Right, 1] = DEFAULT_Y_MAX;
            zoomRange[(int)Axes.Bottom, 0] = DEFAULT_X_MIN;
            zoomRange[(int)Axes.Bottom, 1] = DEFAULT_X_MAX;

            fullPlotRange[(int)Axes.Left, 0] = DEFAULT_Y_MIN;
            fullPlotRange[(int)Axes.Left, 1] = DEFAULT_Y_MAX;
            fullPlotRange[(int)Axes.Right, 0] = DEFAULT_Y_MIN;
            fullPlotRange[(int)Axes.Right, 1] = DEFAULT_Y_MAX;
            fullPlotRange[(int)Axes.Bottom, 0] = DEFAULT_X_MIN;
            fullPlotRange[(int)Axes.Bottom, 1] = DEFAULT_X_MAX;
        }

        /// <summary>
        /// Checks only that both bounds are finite numbers. It does not check that min is below
        /// max.
        /// </summary>
        public bool IsValidZoomRange(int axis)
        {
            return !double.IsInfinity(zoomRange[axis, 0]) && !double.IsNaN(zoomRange[axis, 0]) &&
                    !double.IsInfinity(zoomRange[axis, 1]) && !double.IsNaN(zoomRange[axis, 1]);
        }

        public double GetDefaultMinY(VerticalAxis axis)
        {
            return m_defaultMinY[((int)axis)];
        }

        public void SetDefaultMinY(VerticalAxis axis, double newValue)
        {
            this.m_defaultMinY[((int)axis)] = newValue;
        }

        /// <summary>
        /// The stored minimum is raised to the axis floor only when the requested maximum lies
        /// above that floor. With a floor of 0, a request of -3..5 becomes 0..5, while -3..-1 is
        /// kept unchanged because clamping it would make min exceed max. The maximum is always
        /// taken as requested.
        /// </summary>
        private void SetYZoomRange(int axis, double[,] newZoomRange)
        {
            double m_defaultMinYAxis;

            m_defaultMinYAxis = this.m_defaultMinY[axis];
            if (newZoomRange[axis, 1] > m_defaultMinYAxis)
            {
                zoomRange[axis, 0] = Math.Max(newZoomRange[axis, 0], m_defaultMinYAxis);
            }
            else
            {
                zoomRange[axis, 0] = newZoomRange[axis, 0];
            }
            zoomRange[axis, 1] = newZoomRange[axis, 1];
            UpdateYScale();
        }

        /// <summary>
        /// Reads true only when none of the three axes is fixed. Setting it fixes or frees all
        /// three at once.
        /// </summary>
        public bool Zoomable
        {
            get
            {
                return !m_fixed[(int)Axes.Bottom]
                    && !m_fixed[(int)Axes.Left]
                    && !m_fixed[(int)Axes.Right];
            }
            set
            {
                m_fixed[(int)Axes.Bottom] = !value;
                m_fixed[(int)Axes.Left] = !value;
                m_fixed[(int)Axes.Right] = !value;
            }
        }

        public bool Zoomable_X
        {
            get
            {
                return !m_fixed[(int)Axes.Bottom];
            }
            set
            {
                m_fixed[(int)Axes.Bottom] = !value;
            }
        }
        /// <summary>
        /// Uses the numeric value of the VerticalAxis directly as an index into m_fixed, and
        /// exposes it under the name Zoomable_Y for languages without indexers.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Zoomable_Y")]
        public bool this[VerticalAxis axis]
        {
            get
            {
                return !m_fixed[(int)axis];
            }
            set
            {
                m_fixed[(int)axis] = !value;
            }
        }
        public bool LeftAxisZoomable
        {
            get
            {
                return !m_fixed[(int)Axes.Left];
            }
            set
            {
                m_fixed[(int)Axes.Left] = !value;
            }
        }

        public bool RightAxisZoomable
        {
            get
            {
                return !m_fixed[(int)Axes.Right];
            }
            set
            {
                m_fixed[(int)Axes.Right] = !value;
            }
        }

        /// <summary>
        /// Each assignment recomputes the scale at once, so the scale always matches the latest
        /// size and zoom range.
        /// </summary>
        public int Width
        {
            get
            {
                return m_width;
            }
            set
            {
                m_width = value;
                UpdateXScale();
            }
        }

        public int Height
        {
            get
            {
                return m_height;
            }
            set
            {
                m_height = value;
                UpdateYScale();
            }
        }

        private bool IsInvalidRange(double newMinValue, double newMaxValue)
        {
            return double.IsInfinity(newMinValue) || double.IsInfinity(newMaxValue) ||
                   double.IsNaN(newMinValue) || double.IsNaN(newMaxValue);
        }

        /// <summary>
        /// Sets the visible range and widens the full extent to cover it, but never shrinks it. For
        /// example, a full range of 0..10 followed by a call with -5..8 leaves the full range at
        /// -5..10.
        /// </summary>
        private void SetRange(int axis, double newMinValue, double newMaxValue)
        {
            zoomRange[axis, 0] = newMinValue;
            zoomRange[axis, 1] = newMaxValue;
            fullPlotRange[axis, 0] = Math.Min(fullPlotRange[axis, 0], zoomRange[axis, 0]);
            fullPlotRange[axis, 1] = Math.Max(fullPlotRange[axis, 1], zoomRange[axis, 1]);
        }
    }


    internal partial class NativeDisplayData : IDisplayData, IDisposable
    {
        /// <summary>
        /// Each instance points at one channel's x and y samples held in native memory. The base
        /// class only copies pointers, so the buffers belong to whoever supplied them and must stay
        /// valid while this object is drawn.
        /// </summary>
        public System.DateTime m_dataTimeStamp;

        protected bool m_isDisposed = false;
        protected unsafe float* m_originalXAxisData;
        protected XAxisDataFormat m_originalXAxisFormat;

        public unsafe float* m_yAxisData;
        public float m_yScaleFactor;
        public float m_yOffset;

        public DortaTo.DataSet m_xAxisData = null;
        public Color m_color;
        public int m_identifier;

        private UInt32 m_numPoints;         // Number of data points.
        private VerticalAxis m_axis;

        /// <summary>
        /// Takes the pointers, length, colour, scaling and axis from the channel through SetData.
        /// </summary>
        public NativeDisplayData(DisplayedDataChannel data)
        {
            SetData(data);
            m_isDisposed = false;
        }

        public NativeDisplayData()
        {
            m_numPoints = 0;
            m_axis = VerticalAxis.Primary;
            m_color = Color.Black;
            unsafe
            {
                m_originalXAxisData = (float*)0;
                m_originalXAxisFormat = XAxisDataFormat.Index;
                m_yAxisData = (float*)0;
            }
            m_xAxisData = null;

            m_yScaleFactor = 0f;
            m_yOffset = 0f;
            m_isDisposed = false;
        }


        /// <summary>
        /// Copies the pointers themselves, so both objects end up referring to the same native
        /// buffers. The x data is then passed through SetupXAxisData again for this instance.
        /// </summary>
        protected NativeDisplayData(NativeDisplayData data)
        {
            this.m_numPoints = data.m_numPoints;
            this.m_axis = data.m_axis;
            this.m_color = data.m_color;

            unsafe
            {
                this.m_originalXAxisData = data.m_originalXAxisData;
                this.m_originalXAxisFormat = data.m_originalXAxisFormat;

                this.m_yAxisData = data.m_yAxisData;
                this.m_yScaleFactor = data.m_yScaleFactor;
                this.m_yOffset = data.m_yOffset;
            }
            this.m_dataTimeStamp = data.m_dataTimeStamp;
            this.m_identifier = data.m_identifier;

            unsafe
            {
                SetupXAxisData(data.m_originalXAxisData, data.m_numPoints, data.m_originalXAxisFormat);
            }

            m_isDisposed = false;
        }


        /// <summary>
        /// The point count and axis come from the parameters, while the length passed to
        /// SetupXAxisData comes from data.length, so the two counts can differ.
        /// </summary>
        protected unsafe NativeDisplayData(UInt32 numberOfPoints, VerticalAxis axis, DisplayedDataChannel data)
        {
            m_numPoints = numberOfPoints;
            m_axis = axis;

            this.m_color = data.color;

            float* xAxisData = this.m_originalXAxisData = data.xAxisData;
            XAxisDataFormat xAxisFormat = this.m_originalXAxisFormat = data.xAxisFormat;

            this.m_yAxisData = data.yAxisData;
            this.m_yScaleFactor = data.dataScaling.ScaleFactor;
            this.m_yOffset = data.dataScaling.Offset;
            this.m_dataTimeStamp = data.timeStamp;
            this.m_identifier = data.identifier;

            this.SetupXAxisData(xAxisData, data.length, xAxisFormat);

            m_isDisposed = false;
        }

        /// <summary>
        /// Clears the pointers without releasing anything, which fits the base class not owning the
        /// buffers. Once it has run, HasDataToDraw returns false.
        /// </summary>
        private void FinalizeResources()
        {
            unsafe
            {
                this.m_originalXAxisData = (float*)0;
                this.m_yAxisData = (float*)0;
            }
            m_isDisposed = true;
        }

        virtual public VerticalAxis Axis
        {
            get { return m_axis; }
            set { m_axis = value; }
        }

        virtual public UInt32 NumberOfPoints
        {
            get { return m_numPoints; }
            set { m_numPoints = value; }
        }

        /// <summary>
        /// Stored as int and exposed as uint, so each direction goes through a cast.
        /// </summary>
        virtual public UInt32 Identifier
        {
            get { return (UInt32)m_identifier; }
            set { m_identifier = (int)value; }
        }

        /// <summary>
        /// Needs at least one point and a non-null y buffer. The x pointer may be null, for example
        /// when the x axis is in Index format.
        /// </summary>
        virtual public bool HasDataToDraw()
        {
            unsafe
            {
                return (m_numPoints >= 1) && (m_yAxisData != null);
            }
        }

        virtual public unsafe bool CanReuse(float* xData, float* pdata, uint len, XAxisDataFormat xAxisOption)
        {
            return true;
        }

        /// <summary>
        /// Replaces every field from the channel. The pointers are kept as given and the scale
        /// factor and offset are stored for drawing, then the x buffer is passed to SetupXAxisData
        /// with the channel length.
        /// </summary>
        virtual public unsafe void SetData(DisplayedDataChannel newData)
        {
            uint numberOfPoints = newData.length;
            float* xAxisData = (float*)0;
            XAxisDataFormat xAxisFormat = XAxisDataFormat.Index;

            m_numPoints = numberOfPoints;
            m_axis = newData.verticalAxis;

            this.m_color = newData.color;

            xAxisData = this.m_originalXAxisData = newData.xAxisData;
            xAxisFormat = this.m_originalXAxisFormat = newData.xAxisFormat;

            this.m_yAxisData = newData.yAxisData;
            this.m_yScaleFactor = newData.dataScaling.ScaleFactor;
            this.m_yOffset = newData.dataScaling.Offset;

            this.m_dataTimeStamp = newData.timeStamp;
            this.m_identifier = newData.identifier;

            this.SetupXAxisData(xAxisData, numberOfPoints, xAxisFormat);
        }

        public unsafe float* GetXAxisData()
        {
            return m_originalXAxisData;
        }

        public XAxisDataFormat GetXAxisFormat()
        {
            return m_originalXAxisFormat;
        }

        protected virtual void Dispose(bool disposing)
        {
            this.FinalizeResources();
        }

        /// <summary>
        /// GC.KeepAlive keeps the object reachable until Dispose(true) has finished, so a finalizer
        /// cannot run on it in the middle of releasing.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    internal partial class NativeDisplayData_DataOwner : NativeDisplayData
    {
        /// <summary>
        /// The x buffer owned by this instance. It is released in FinalizeResources only when it is
        /// non-null.
        /// </summary>
        unsafe private float* m_xData;

        private UInt32 m_allocatedLengthX;
        private UInt32 m_allocatedLengthY;

        public NativeDisplayData_DataOwner()
            : base()
        {
        }

        /// <summary>
        /// The implicit base constructor runs first and zeroes the pointers. The y samples are then
        /// copied into a new native buffer, so this instance owns its y data. If any step throws,
        /// the finally block disposes the base part, leaving the pointers cleared and the object
        /// marked as disposed.
        /// </summary>
        public unsafe NativeDisplayData_DataOwner(NativeDisplayData data)
        {
            var constructed = false;
            try
            {
                this.m_isDisposed = false;
                this.NumberOfPoints = data.NumberOfPoints;
                this.Axis = data.Axis;
                this.m_color = data.m_color;

                // This still points at the source's buffer until SetupYAxisData replaces it with
                // the copy two steps later.
                this.m_yAxisData = data.m_yAxisData;
                this.m_yScaleFactor = data.m_yScaleFactor;
                this.m_yOffset = data.m_yOffset;

                this.m_dataTimeStamp = data.m_dataTimeStamp;
                this.m_identifier = data.m_identifier;


                float* yAxisData = data.m_yAxisData;
                this.SetupYAxisData(yAxisData, data.NumberOfPoints);
                XAxisDataFormat xAxisFormat;
                float* xAxisData;


                xAxisFormat = data.GetXAxisFormat();
                xAxisData = data.GetXAxisData();
                this.SetupXAxisData(xAxisData, data.NumberOfPoints, xAxisFormat);
                // For a source that is itself an owner, the original x pointer is taken from the
                // source's own x buffer rather than from its stored original pointer.
                NativeDisplayData_DataOwner dataOwner = data as NativeDisplayData_DataOwner;
                if (null != dataOwner)
                {
                    this.m_originalXAxisData = dataOwner.m_xData;
                }
                else
                {
                    this.m_originalXAxisData = data.GetXAxisData();
                }

                this.m_originalXAxisFormat = data.GetXAxisFormat();

                GC.KeepAlive(this);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Frees the y copy and, if allocated, the x buffer, then zeroes both pointers and the
        /// recorded lengths. It hides the base method of the same name, so the base version still
        /// runs later through base.Dispose.
        /// </summary>
        unsafe private void FinalizeResources()
        {
            Native.Free(m_yAxisData);
            m_yAxisData = (float*)0;
            float* xData = this.m_xData;
            if (xData != (float*)0)
            {
                Native.Free(xData);
                this.m_xData = (float*)0;
            }
            m_xAxisData = null;

            m_yAxisData = (float*)0;
            this.m_allocatedLengthY = 0;
            this.m_allocatedLengthX = 0;

            m_isDisposed = true;
        }

        /// <summary>
        /// Allocates room for len + 1 floats but copies only len of them. For example, len 1000
        /// allocates 4004 bytes and copies 4000. The ulong literal keeps the byte count from
        /// overflowing 32 bits for large lengths.
        /// </summary>
        unsafe private void SetupYAxisData(float* pdata, uint len)
        {
            ulong byteCount;
            float* buffer = (float*)Native.Allocate((len + 1) * 4UL);
            byteCount = len * 4UL;
            Native.MemCopy(buffer, byteCount, pdata, byteCount);
            this.m_yAxisData = buffer;
            this.m_allocatedLengthY = len;
        }

        /// <summary>
        /// A null pointer or the Index format needs no x buffer, so it always counts as reusable.
        /// Array format is reusable only at the same allocated length, so 100 allocated against 120
        /// requested returns false. MinMax is always reusable, and any other format is not.
        /// </summary>
        unsafe private bool CanReuseXData(float* xData, uint length, XAxisDataFormat xAxisOption)
        {
            if ((xData != (float*)0) && (XAxisDataFormat.Index != xAxisOption))
            {
                if (XAxisDataFormat.Array == xAxisOption)
                {
                    return this.m_allocatedLengthX == length;
                }
                return XAxisDataFormat.MinMax == xAxisOption;
            }

            return true;
        }

        /// <summary>
        /// Both branches release the native buffers first and then let the base class clear its
        /// pointers. The finally block ensures the base step runs even if freeing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.FinalizeResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.FinalizeResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }

    internal partial class CurveData : DisplayData
    {
        /// <summary>
        /// The curve table is sized once to this count, and RegisterCurves cannot hold more than
        /// that.
        /// </summary>
        public const int MaximumNumberOfCurves = 8;

        public curve[] m_curves;

        /// <summary>
        /// Every slot is created up front with red as the colour and no function, so GetColor and
        /// SetColor work on any index below 8 even before curves are registered.
        /// </summary>
        public CurveData()
        {
            m_curves = new curve[MaximumNumberOfCurves];

            for (int index = 0; index < MaximumNumberOfCurves; ++index)
            {
                m_curves[index] = new curve();
                m_curves[index].color = Color.Red;
                m_curves[index].data = null;
            }
            this.NumberOfChannels = 0;
        }

        /// <summary>
        /// Fills the first numberOfCurves slots from three parallel arrays. If numberOfCurves is
        /// larger than 8 or than any of the arrays, the indexing throws, and slots filled before
        /// that point keep their new values. Slots past numberOfCurves keep their earlier contents.
        /// </summary>
        public void RegisterCurves(DortaTo.MathFunction[] curves, VerticalAxis[] axis, Color[] color, uint numberOfCurves)
        {
            for (uint index1 = 0; index1 < numberOfCurves; ++index1)
            {
                m_curves[(int)index1].color = color[(int)index1];
                m_curves[(int)index1].data = curves[(int)index1];
                m_curves[(int)index1].axis = axis[(int)index1];
            }
            this.NumberOfChannels = numberOfCurves;
        }

        /// <summary>
        /// Only the count is reset. The curve slots keep their functions and colours until they are
        /// registered again.
        /// </summary>
        public override void Clear()
        {
            this.NumberOfChannels = 0;
        }

        /// <summary>
        /// Indexes the table directly, so a channel beyond NumberOfChannels but below 8 still
        /// returns that slot's colour.
        /// </summary>
        public override Color GetColor(UInt32 channel)
        {
            return m_curves[channel].color;
        }

        public override void SetColor(UInt32 channel, Color c)
        {
            m_curves[channel].color = c;
        }

        /// <summary>
        /// One entry in the curve table: the function that gets drawn, the colour it is drawn in
        /// and the vertical axis it is plotted against.
        /// </summary>
        public class curve
        {
            public VerticalAxis axis;
            public DortaTo.MathFunction data = null;
            public Color color;
        }
    }
}
