/*
 * Works out the horizontal and vertical extents a line plot shows and writes them into the range
 * tables of the shared PlotProperties object. In those tables the rows indexed by VerticalAxis
 * hold the vertical axes and row 2 holds the horizontal axis, with column 0 as the minimum and
 * column 1 as the maximum. Plot properties and array data must be set through the setters before
 * any extent call, while curve data may stay null. Vertical extents come from scanning displayed
 * arrays and curves for their minima and maxima, then adding margins and rounding to tidy grid
 * divisions through the PlotScaleCalculator. Full-range calls write fullPlotRange, and
 * current-range calls write zoomRange using per-channel index windows that CalculateXIndexRange
 * stores in indexZoomRange.
 */
namespace LinePlot
{
    using System;
    using System.Runtime.InteropServices;
    using DortaTo;

    internal class ExtentsCalculator: IExtentsCalculator
    {
        // private variables
        protected PlotProperties m_plotProperties;
        /// <summary>
        /// Source of the per-channel displayed arrays; NoArraysShown reads it without a null check,
        /// so it must be set before any extent call.
        /// </summary>
        private ArrayData m_arrayData;
        /// <summary>
        /// May stay null; each use either checks for null or sits behind NoCurvesShown.
        /// </summary>
        private CurveData m_curveData;
        /// <summary>
        /// Its virtual rounding methods decide where the vertical limits finally land.
        /// </summary>
        private PlotScaleCalculator m_plotScaler;

        #region Initialization
        public ExtentsCalculator()
        {
            this.m_plotProperties = null;
            this.m_arrayData = null;
            this.m_curveData = null;
            // A default scaler is created so SetPlotScaleCalculator is optional, while the other
            // references stay null until their setters run.
            this.m_plotScaler = new PlotScaleCalculator();
        }
        public virtual void SetPlotScaleCalculator(PlotScaleCalculator calculator)
        {
            this.m_plotScaler = calculator;
        }
        public virtual void SetPlotProperties(PlotProperties properties)
        {
            // Debug.Assert is active only in debug builds, so a release build stores a null
            // argument as given.
            System.Diagnostics.Debug.Assert(properties != null);
            this.m_plotProperties = properties;
        }
        public virtual void SetData(ArrayData data)
        {
            System.Diagnostics.Debug.Assert(data != null);
            this.m_arrayData = data;
        }
        public virtual void SetCurves(CurveData data)
        {
            System.Diagnostics.Debug.Assert(data != null);
            this.m_curveData = data;
        }
        #endregion

        #region Calculate Full Ranges
        private void GetFullVerticalExtent(VerticalAxis axis)
        {
            this.GetExtents_Height(axis, true);
        }

        /// <summary>
        /// Does nothing when neither arrays nor curves are shown, so both vertical rows of
        /// fullPlotRange keep their earlier values.
        /// </summary>
        public virtual void GetFullVerticalExtent()
        {
            if (!this.NoArraysShown() || !this.NoCurvesShown())
            {
                this.GetExtents_Height(VerticalAxis.Primary, true);
                this.GetExtents_Height(VerticalAxis.Secondary, true);
            }
        }

        public virtual void GetFullHorizontalExtent()
        {
            uint ch;

            if (this.NoArraysShown() && this.NoCurvesShown())
            {
                // With nothing to show, the horizontal row falls back to the default limits.
                this.m_plotProperties.fullPlotRange[2, 0] = PlotProperties.DEFAULT_X_MIN;
                this.m_plotProperties.fullPlotRange[2, 1] = PlotProperties.DEFAULT_X_MAX;
            }
            else
            {
                // The row is seeded from one data set first so that the Min/Max loops below widen
                // from real data rather than from the previous full range.
                if (this.NoCurvesShown())
                {
                    this.m_plotProperties.fullPlotRange[2, 0] = this.m_arrayData.DisplayedData[0].m_xAxisData.GetMinValue();
                    this.m_plotProperties.fullPlotRange[2, 1] = this.m_arrayData.DisplayedData[0].m_xAxisData.GetMaxValue();
                }
                else
                {
                    this.m_plotProperties.fullPlotRange[2, 0] = this.m_curveData.m_curves[0].data.xMin;
                    this.m_plotProperties.fullPlotRange[2, 1] = this.m_curveData.m_curves[0].data.xMax;
                }

                // Widens the row to cover every curve; curve 0 is visited again, which leaves the
                // seed unchanged.
                for (ch = 0; this.m_curveData != null && ch < this.m_curveData.NumberOfChannels; ch++)
                {
                    double curveLeft = this.m_curveData.m_curves[ch].data.xMin;
                    double curveRight = this.m_curveData.m_curves[ch].data.xMax;
                    this.m_plotProperties.fullPlotRange[2, 0] = Math.Min(this.m_plotProperties.fullPlotRange[2, 0], curveLeft);
                    this.m_plotProperties.fullPlotRange[2, 1] = Math.Max(this.m_plotProperties.fullPlotRange[2, 1], curveRight);
                }

                // NoArraysShown is re-evaluated on each pass, and null channel slots are skipped.
                for (ch = 0; !this.NoArraysShown() && ch < this.m_arrayData.NumberOfChannels; ch++)
                {
                    if (this.m_arrayData.DisplayedData[ch] == null)
                        continue;
                    double dataMin = this.m_arrayData.DisplayedData[ch].m_xAxisData.GetMinValue();
                    double data_max = this.m_arrayData.DisplayedData[ch].m_xAxisData.GetMaxValue();
                    this.m_plotProperties.fullPlotRange[2, 0] = Math.Min(this.m_plotProperties.fullPlotRange[2, 0], dataMin);
                    this.m_plotProperties.fullPlotRange[2, 1] = Math.Max(this.m_plotProperties.fullPlotRange[2, 1], data_max);
                }
            }
        }
        #endregion

        #region Calculate Current Ranges
        /// <summary>
        /// Works on zoomRange and reads the per-channel indexZoomRange windows that
        /// CalculateXIndexRange fills.
        /// </summary>
        public virtual void GetCurrentVerticalExtent(VerticalAxis axis)
        {
            this.GetExtents_Height(axis, false);
        }
        public virtual void CalculateXIndexRange(DataSet xAxisData, uint channel, [In, MarshalAs(UnmanagedType.U1)] bool checkXaxisMinAndMaxValue)
        {
            uint maxidx;
            uint idxXmax;
            uint idxXmin;

            if (checkXaxisMinAndMaxValue)
            {
                // A data set lying wholly outside the zoomed x window gets an empty 0..0 window;
                // touching the window only at an edge also counts as outside, because the tests
                // use >= and <=.
                if (xAxisData.GetMinValue() >= this.m_plotProperties.zoomRange[2, 1] ||
                    xAxisData.GetMaxValue() <= this.m_plotProperties.zoomRange[2, 0])
                {
                    this.m_plotProperties.indexZoomRange[(int)channel, 0] = 0;
                    this.m_plotProperties.indexZoomRange[(int)channel, 1] = 0;
                    return;
                }
            }

            idxXmin = (uint)xAxisData.TryGetIndexAtValue(this.m_plotProperties.zoomRange[2, 0]);
            this.m_plotProperties.indexZoomRange[(int)channel, 0] = idxXmin;
            // The upper index is one past the sample found at the zoom maximum, capped at the last
            // index: a found index of 40 gives 41, while 99 in a 100-point set gives 100, which is
            // capped to 99.
            idxXmax = (uint)xAxisData.TryGetIndexAtValue(this.m_plotProperties.zoomRange[2, 1])+1;
            maxidx = xAxisData.Length()-1;
            this.m_plotProperties.indexZoomRange[(int)channel, 1] = Math.Min(maxidx, idxXmax);
        }
        #endregion

        private bool NoArraysShown()
        {
            // Only slot 0 is tested, so arrays count as hidden when the first slot is empty, even
            // if later slots hold data.
            return (this.m_arrayData.NumberOfChannels <= 0 || this.m_arrayData.DisplayedData == null || this.m_arrayData.DisplayedData[0] == null);
        }
        private bool NoCurvesShown()
        {
            return (this.m_curveData == null || this.m_curveData.NumberOfChannels == 0);
        }

        // private routines
        private void GetExtents_Height(VerticalAxis axis, bool fullRange)
        {
            // get the range to modify and keep a copy of the original
            double[,] modRange = this.GetViewRange(fullRange);
            // modRange is the live PlotProperties array, so this clone keeps the range as it stood
            // before the call for the comparison further down.
            double[,] srcRange = (double[,])modRange.Clone();

            // get the extents of the data
            if (this.m_plotProperties.BooleanDivisionY)
            {
                // Boolean traces span 0 to 1, so the row is fixed with 0.05 of padding on each
                // side and the data is not scanned.
                modRange[(int)axis, 0] = -0.05;
                modRange[(int)axis, 1] = 1.05;
            }
            else
            {
                // Writes the raw data minimum and maximum directly into modRange, because
                // GetPlotRange returns the same array as GetViewRange.
                this.GetVerticalExtentsOfDataSet(axis, fullRange);

                // skip change if it won't fix the range
                double oldMin = modRange[(int)axis, 0];
                // oldMin and oldMax keep the raw data extents for the containment test, because
                // margins and rounding change modRange.
                double oldMax = modRange[(int)axis, 1];
                // A true result means no data was found and defaults were written, so margins and
                // rounding are skipped; a zero span is widened first and still returns false.
                if (!AssertRangeIsAcceptable(modRange, axis))
                {
                    this.AddVerticalMarginSpace(modRange, axis);
                    this.SetReasonableDivisionSpacing(modRange, axis);

                    // if fullrange, and new range contains all data and zoom range covers at least half of that, just use the data range
                    if (fullRange)
                    {
                        double srcSpan = srcRange[(int)axis, 1] - srcRange[(int)axis, 0];
                        double modSpan = modRange[(int)axis, 1] - modRange[(int)axis, 0];
                        // Keeps the pre-call full range when it already contains the data and the
                        // rounded span is more than half of it: for an old range of 0..100, data
                        // of 10..60 and a rounded range of 0..70, 70 > 50, so 0..100 stays.
                        if (oldMin >= srcRange[(int)axis, 0] && oldMax <= srcRange[(int)axis, 1] && modSpan > srcSpan * 0.5)
                        {
                            modRange[(int)axis, 0] = srcRange[(int)axis, 0];
                            modRange[(int)axis, 1] = srcRange[(int)axis, 1];
                        }
                        else
                        {
                            // Re-checks the rounded range so that a zero span left by rounding is
                            // still widened; the return value is not needed here.
                            AssertRangeIsAcceptable(modRange, axis);
                        }
                    }
                    else
                        AssertRangeIsAcceptable(modRange, axis);
                }
            }
        }
        private double[,] GetViewRange(bool fullRange)
        {
            if (fullRange)
                return(this.m_plotProperties.fullPlotRange);
            else
                return(this.m_plotProperties.zoomRange);
        }
        private void GetVerticalExtentsOfDataSet(VerticalAxis axis, bool useFullRange)
        {
            double[,] ext = this.GetPlotRange(useFullRange);

            // Sentinels that any real value replaces; if no set contributes, min stays above max
            // and AssertRangeIsAcceptable substitutes the default limits.
            ext[(int)axis, 0] = 1e+09;
            ext[(int)axis, 1] = -1e+09;
            this.m_plotProperties.NumberOfArraysDisplayed = (int)this.m_arrayData.NumberOfChannels;
            uint ch = 0;

            // Scans a fixed 26 slots regardless of NumberOfChannels; slots that yield null, are
            // not displayed or belong to the other axis are skipped.
            for (; ch < 26u; ch++)
            {
                IDisplayData dataSet = this.m_arrayData.GetDisplayedData(ch);
                if (dataSet != null && this.m_arrayData.IsDisplayed(dataSet.Identifier) && dataSet.Axis == axis)
                {
                    uint st, en;
                    if (useFullRange)
                    {
                        st = 0;
                        en = dataSet.NumberOfPoints;
                    }
                    else
                    {
                        st = this.m_plotProperties.indexZoomRange[ch, 0];
                        en = this.m_plotProperties.indexZoomRange[ch, 1];
                    }

                    // Clamps both ends to 0..NumberOfPoints: a window of 90..120 on 100 points
                    // becomes 90..100, and an empty or inverted window contributes nothing.
                    int iSt = Math.Max(0, Math.Min((int)st, (int)dataSet.NumberOfPoints));
                    int iEn = Math.Max(0, Math.Min((int)en, (int)dataSet.NumberOfPoints));
                    if (iEn > iSt)
                    {
                        var r = m_arrayData.GetMinAndMax(ch, iSt, iEn);
                        // Narrowing to float means a finite double beyond float range also counts
                        // as invalid and is ignored.
                        if (this.IsValidValue((float)r.Low))
                        {
                            ext[(int)axis, 0] = Math.Min(ext[(int)axis, 0], r.Low);
                        }
                        if (this.IsValidValue((float)r.High))
                        {
                            ext[(int)axis, 1] = Math.Max(ext[(int)axis, 1], r.High);
                        }
                    }
                }
            }

            CurveData cData = this.m_curveData;
            if (cData != null)
            {
                for (ch = 0; ch < cData.NumberOfChannels; ch++)
                {
                    CurveData.curve crv = this.m_curveData.m_curves[ch];
                    if (crv.axis == axis)
                    {
                        // Each curve is clipped to the zoomed x window, even for full-range calls,
                        // so only that part of the curve contributes.
                        double left = Math.Max(this.m_plotProperties.zoomRange[2, 0], crv.data.xMin);
                        double right = Math.Min(this.m_plotProperties.zoomRange[2, 1], crv.data.xMax);

                        var MinAndMax = this.m_curveData.GetMinAndMax(ch, left, right);
                        // Both bounds must be finite and not NaN, or the curve contributes
                        // nothing.
                        if (!Double.IsInfinity(MinAndMax.Low) && !Double.IsInfinity(MinAndMax.High) && !Double.IsNaN(MinAndMax.Low) && !Double.IsNaN(MinAndMax.High))
                        {
                            ext[(int)axis, 0] = Math.Min(ext[(int)axis, 0], MinAndMax.Low);
                            ext[(int)axis, 1] = Math.Max(ext[(int)axis, 1], MinAndMax.High);
                        }
                    }
                }
            }
        }
        private double[,] GetPlotRange(bool useFullRange)
        {
            if (useFullRange)
                return(this.m_plotProperties.fullPlotRange);
            else
                return(this.m_plotProperties.zoomRange);
        }

        private void AddVerticalMarginSpace(double[,] plotRange, VerticalAxis axis)
        {
            double originalVerticalRange = (plotRange[(int)axis, 1] - plotRange[(int)axis, 0]);
            // Margins are fractions of the original span, the bottom one from marginSpaceY[0] and
            // the top one from [1]: 0..10 with 0.1 and 0.05 becomes -1..10.5.
            plotRange[(int)axis, 0] -= this.m_plotProperties.marginSpaceY[0] * originalVerticalRange;
            double marginSizeAtTop = this.m_plotProperties.marginSpaceY[1] * originalVerticalRange;
            plotRange[(int)axis, 1] += marginSizeAtTop;
        }
        private void SetReasonableDivisionSpacing(double[,] plotRange, VerticalAxis axis)
        {
            PlotProperties props = this.m_plotProperties;
            // Integer steps apply only to the two vertical axes; for these the scaler reads the Y
            // component of m_GridDensity.
            if (props.IntegerDivisionY && (axis == VerticalAxis.Primary || axis == VerticalAxis.Secondary))
            {
                m_plotScaler.MakeIntegerDivisionSpacing(plotRange, (int)axis, props.m_GridDensity);
            }
            else
            {
                m_plotScaler.MakeReasonableDivisionSpacing(plotRange, (int)axis, props.m_GridDensity);
            }
        }
        private static bool AssertRangeIsAcceptable(double[,] plotRange, VerticalAxis axis)
        {
            // check whether vertical range is zero and widen by .1 if it is, since there will be some visible data...
            double verticalRange = plotRange[(int)axis, 1] - plotRange[(int)axis, 0];
            // A zero span gives the scaler no step size to work from, so it is widened by 0.1f on
            // each side, a float literal widened to double.
            if (Math.Abs(verticalRange) < Double.Epsilon)
            {
                plotRange[(int)axis, 0] -= .1f;
                plotRange[(int)axis, 1] += .1f;
            }
            else if (plotRange[(int)axis, 1] < plotRange[(int)axis, 0])
            {
                // Min above max is the state left when the scan found nothing; defaults replace
                // it, and true tells the caller to stop adjusting.
                plotRange[(int)axis, 1] = (double)PlotProperties.DEFAULT_Y_MAX;
                plotRange[(int)axis, 0] = (double)PlotProperties.DEFAULT_Y_MIN;
                return true;
            }

            return false;
        }
        private static bool IsWithinRange(double[,] plotRange, double Value)
        {
            // Tests only against the horizontal row, with both ends inclusive.
            if (Value >= plotRange[2, 0] && Value <= plotRange[2, 1])
                return true;

            return false;
        }
        private bool IsValidValue(float val)
        {
            if (float.IsInfinity(val) || float.IsNaN(val))
            {
                return false;
            }

            return true;
        }
    }
}
