/*
 * Holds the valleys found by one valley-track run as parallel arrays, one slot per valley from 0
 * to Number − 1, next to the inherited Width, LeftPt and RightPt arrays. The analyzer fills it
 * through AllocateSize and direct writes, then switches its axis units, which converts the stored
 * positions and levels in place. The arrays feed three outputs: a DataTable with one row per
 * valley, drawable points and lines for the plot, and index-based accessor methods tagged with
 * result attributes. Clone goes through the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;

namespace RalleLin.Analysis
{
    [AnalysisOutputClass("Valley Track Analysis")]
    public class ValleyTrackData : ExtremePointAnalysisResult, IDrawableAnalysisResult
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public ValleyTrackData()
            : base()
        {
            Description = "ValleyTrackData_Track_Results";
            // New results are bound to the Spectrum view. The copy constructor carries over the
            // source's view instead.
            analyzedView = DisplayView.Spectrum;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">Object to be copied.</param>
        public ValleyTrackData(ValleyTrackData other)
            : base(other)
        {
            Description = other.Description;
            // The 14 arrays are copied only when the source has minimumLocation. Each copy gets
            // new arrays of its own, so changing values in one result leaves the other unchanged.
            if (other.minimumLocation != null)
            {
                minimumLocation = new double[other.minimumLocation.Length];
                centroidLocation = new double[other.centroidLocation.Length];
                centroidLevel = new double[other.centroidLevel.Length];
                minimumLevel = new double[other.minimumLevel.Length];
                baselineLevel = new double[other.baselineLevel.Length];
                leftBaselinePoint = new double[other.leftBaselinePoint.Length];
                rightBaselinePoint = new double[other.rightBaselinePoint.Length];
                leftBaselineLevel = new double[other.leftBaselineLevel.Length];
                rightBaselineLevel = new double[other.rightBaselineLevel.Length];
                depth = new double[other.depth.Length];
                depth_dB = new double[other.depth_dB.Length];
                halfWidth = new double[other.halfWidth.Length];
                LeftPt_3dB = new double[other.LeftPt_3dB.Length];
                RightPt_3dB = new double[other.RightPt_3dB.Length];
                Array.Copy(other.minimumLocation, minimumLocation, other.minimumLocation.Length);
                Array.Copy(other.centroidLocation, centroidLocation, other.centroidLocation.Length);
                Array.Copy(other.centroidLevel, centroidLevel, other.centroidLevel.Length);
                Array.Copy(other.minimumLevel, minimumLevel, other.minimumLevel.Length);
                Array.Copy(other.baselineLevel, baselineLevel, other.baselineLevel.Length);
                Array.Copy(other.leftBaselinePoint, leftBaselinePoint, other.leftBaselinePoint.Length);
                Array.Copy(other.rightBaselinePoint, rightBaselinePoint, other.rightBaselinePoint.Length);
                Array.Copy(other.leftBaselineLevel, leftBaselineLevel, other.leftBaselineLevel.Length);
                Array.Copy(other.rightBaselineLevel, rightBaselineLevel, other.rightBaselineLevel.Length);
                Array.Copy(other.depth, depth, other.depth.Length);
                Array.Copy(other.depth_dB, depth_dB, other.depth_dB.Length);
                Array.Copy(other.halfWidth, halfWidth, other.halfWidth.Length);
                Array.Copy(other.LeftPt_3dB, LeftPt_3dB, other.LeftPt_3dB.Length);
                Array.Copy(other.RightPt_3dB, RightPt_3dB, other.RightPt_3dB.Length);
            }
            analyzedView = other.analyzedView;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xAxisUnit">Unit of x axis</param>
        /// <param name="yAxisUnit">Unit of y axis</param>
        public ValleyTrackData(Unit xAxisUnit, Unit yAxisUnit)
            : base(xAxisUnit, yAxisUnit)
        {
            Description = "ValleyTrackData_Track_Results";
            analyzedView = DisplayView.Spectrum;
        }

        /// <summary>
        /// Resizes each of the 14 valley arrays after the base call, leaving Width, LeftPt and
        /// RightPt to the base. CopyResult calls this with the native count right after setting
        /// Number.
        /// </summary>
        public override void AllocateSize(int size)
        {
            base.AllocateSize(size);
            centroidLocation = CreateNewArrayWithCopyOfOld(centroidLocation, size);
            centroidLevel = CreateNewArrayWithCopyOfOld(centroidLevel, size);
            minimumLocation = CreateNewArrayWithCopyOfOld(minimumLocation, size);
            minimumLevel = CreateNewArrayWithCopyOfOld(minimumLevel, size);
            baselineLevel = CreateNewArrayWithCopyOfOld(baselineLevel, size);
            leftBaselinePoint = CreateNewArrayWithCopyOfOld(leftBaselinePoint, size);
            rightBaselinePoint = CreateNewArrayWithCopyOfOld(rightBaselinePoint, size);
            leftBaselineLevel = CreateNewArrayWithCopyOfOld(leftBaselineLevel, size);
            rightBaselineLevel = CreateNewArrayWithCopyOfOld(rightBaselineLevel, size);
            depth = CreateNewArrayWithCopyOfOld(depth, size);
            depth_dB = CreateNewArrayWithCopyOfOld(depth_dB, size);
            halfWidth = CreateNewArrayWithCopyOfOld(halfWidth, size);
            LeftPt_3dB = CreateNewArrayWithCopyOfOld(LeftPt_3dB, size);
            RightPt_3dB = CreateNewArrayWithCopyOfOld(RightPt_3dB, size);
        }

        /// <summary>
        /// Clears all 14 valley arrays first, then lets the base clear its own state.
        /// </summary>
        public override void Clear()
        {
            ClearArray(centroidLocation);
            ClearArray(centroidLevel);
            ClearArray(minimumLocation);
            ClearArray(minimumLevel);
            ClearArray(baselineLevel);
            ClearArray(leftBaselinePoint);
            ClearArray(rightBaselinePoint);
            ClearArray(leftBaselineLevel);
            ClearArray(rightBaselineLevel);
            ClearArray(depth);
            ClearArray(depth_dB);
            ClearArray(halfWidth);
            ClearArray(LeftPt_3dB);
            ClearArray(RightPt_3dB);
            base.Clear();
        }

        public override IAnalysisResult Clone()
        {
            return new ValleyTrackData(this);
        }

        /// <summary>
        /// Converts in place from the current x unit to newUnit. A unit that
        /// CanChangeToThisXAxisUnit rejects leaves everything unchanged.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            if (!this.CanChangeToThisXAxisUnit(newUnit))
            {
                return;
            }
            // The old unit is copied before base.SetXAxisUnit runs, because the per-valley
            // conversion needs it as the source unit.
            Unit oldUnit = _xAxisUnit.Copy();
            base.SetXAxisUnit(newUnit, excitationWavelength);
            // Only the first Number entries are converted.
            for (int i = 0; i < this.Number; ++i)
            {
                minimumLocation[i] = newUnit.ConvertValueTo(minimumLocation[i], oldUnit, analyzedTrace.excitationWavelength);
                centroidLocation[i] = newUnit.ConvertValueTo(centroidLocation[i], oldUnit, analyzedTrace.excitationWavelength);
                double newValue = newUnit.ConvertValueTo(LeftPt_3dB[i], oldUnit, analyzedTrace.excitationWavelength);
                double previousValue = newUnit.ConvertValueTo(RightPt_3dB[i], oldUnit, analyzedTrace.excitationWavelength);
                // A conversion can reverse the order of values: a reciprocal one turns 10 and 20
                // into 0.1 and 0.05. Min and Max put the smaller value on the left again, and
                // halfWidth is recomputed as their difference, 0.05 in that example.
                LeftPt_3dB[i] = Math.Min(newValue, previousValue);
                RightPt_3dB[i] = Math.Max(newValue, previousValue);
                halfWidth[i] = RightPt_3dB[i] - LeftPt_3dB[i];
                newValue = newUnit.ConvertValueTo(this.leftBaselinePoint[i], oldUnit, analyzedTrace.excitationWavelength);
                previousValue = newUnit.ConvertValueTo(this.rightBaselinePoint[i], oldUnit, analyzedTrace.excitationWavelength);
                // Baseline points are reordered the same way. When they swap, the left and right
                // levels swap too, so each level stays with its point.
                if (newValue < previousValue)
                {
                    this.leftBaselinePoint[i] = newValue;
                    this.rightBaselinePoint[i] = previousValue;
                }
                else
                {
                    this.leftBaselinePoint[i] = previousValue;
                    this.rightBaselinePoint[i] = newValue;
                    double temp = this.leftBaselineLevel[i];
                    this.leftBaselineLevel[i] = this.rightBaselineLevel[i];
                    this.rightBaselineLevel[i] = temp;
                }
            }
            // Assigned after the loop, so _xAxisUnit ends as newUnit whatever the base call
            // stored.
            _xAxisUnit = newUnit;
        }

        /// <summary>
        /// A null or unchanged unit does nothing. The loop reads yAxisUnit as the source unit, and
        /// _yAxisUnit is assigned only after it. Double.MaxValue is passed as the wavelength
        /// argument of each conversion.
        /// </summary>
        public override void SetYAxisUnit(Unit newUnit)
        {
            if (null == newUnit)
            {
                return;
            }
            if (newUnit.Equals(_yAxisUnit))
            {
                return;
            }
            for (int i = 0; i < Number; ++i)
            {
                centroidLevel[i] = newUnit.ConvertValueTo(centroidLevel[i], yAxisUnit, Double.MaxValue);
                minimumLevel[i] = newUnit.ConvertValueTo(minimumLevel[i], yAxisUnit, Double.MaxValue);
                baselineLevel[i] = newUnit.ConvertValueTo(baselineLevel[i], yAxisUnit, Double.MaxValue);
                leftBaselineLevel[i] = newUnit.ConvertValueTo(leftBaselineLevel[i], yAxisUnit, Double.MaxValue);
                rightBaselineLevel[i] = newUnit.ConvertValueTo(rightBaselineLevel[i], yAxisUnit, Double.MaxValue);
                // depth is rebuilt from the converted levels instead of being converted itself, so
                // baseline 5 and minimum 2 give 3. depth_dB is left unchanged.
                depth[i] = baselineLevel[i] - minimumLevel[i];
            }
            _yAxisUnit = newUnit;
        }

        /// <summary>
        /// Builds one row per valley, wrapping values as PhysicalValue in the result's current
        /// units: positions and widths in the x unit, levels and depth in the y unit. The analyzed
        /// trace index and TimeStamp repeat on every row. With Number 0 the table has only its
        /// columns.
        /// </summary>
        public override DataTable GenerateTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ValleyDepth", typeof(PhysicalValue));
            table.Columns.Add("CentroidLocation", typeof(PhysicalValue));
            table.Columns.Add("CentroidLevel", typeof(PhysicalValue));
            table.Columns.Add("MinimumLocation", typeof(PhysicalValue));
            table.Columns.Add("MinimumLevel", typeof(PhysicalValue));
            table.Columns.Add("BaselineLevel", typeof(PhysicalValue));
            table.Columns.Add("ValleyWidth", typeof(PhysicalValue));
            table.Columns.Add("HalfWidth", typeof(PhysicalValue));
            table.Columns.Add("LeftPt_3dB", typeof(PhysicalValue));
            table.Columns.Add("RightPt_3dB", typeof(PhysicalValue));
            table.Columns.Add("LeftPt", typeof(PhysicalValue));
            table.Columns.Add("RightPt", typeof(PhysicalValue));
            table.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            table.Columns.Add("TimeStamp", typeof(DateTime));
            for (int i = 0; i < Number; ++i)
            {
                table.Rows.Add(new PhysicalValue(depth[i], yAxisUnit),
                    new PhysicalValue(centroidLocation[i], xAxisUnit),
                    new PhysicalValue(centroidLevel[i], yAxisUnit),
                    new PhysicalValue(minimumLocation[i], xAxisUnit),
                    new PhysicalValue(minimumLevel[i], yAxisUnit),
                    new PhysicalValue(baselineLevel[i], yAxisUnit),
                    new PhysicalValue(Width[i], xAxisUnit),
                    new PhysicalValue(halfWidth[i], xAxisUnit),
                    new PhysicalValue(LeftPt_3dB[i], xAxisUnit),
                    new PhysicalValue(RightPt_3dB[i], xAxisUnit),
                    new PhysicalValue(LeftPt[i], xAxisUnit),
                    new PhysicalValue(RightPt[i], xAxisUnit),
                    analyzedTrace.index,
                    this.TimeStamp);
            }
            return table;
        }

        /// <summary>
        /// Returns the display name of this result.
        /// </summary>
        /// <returns>The display name.</returns>
        public override string ToString()
        {
            return "Valley Track";
        }

        /// <summary>
        /// Emits two markers per valley at the x position of the minimum, one at the minimum level
        /// and one at the baseline level. Valley i fills slots 2i and 2i + 1, so valley 1 uses
        /// slots 2 and 3.
        /// </summary>
        protected override DrawableItem[] GetPoints()
        {
            DrawablePoint[] point = new DrawablePoint[2 * m_number];
            for (int i = 0; i < m_number; ++i)
            {
                DrawablePoint p = new DrawablePoint();
                p.X = minimumLocation[i];
                p.Y = minimumLevel[i];
                p.ForegroundColor = Color.Red;
                p.Axis = analyzedTrace.axis;
                point[2 * i] = p;
                p = new DrawablePoint();
                p.X = minimumLocation[i];
                p.Y = baselineLevel[i];
                p.ForegroundColor = Color.Red;
                p.Axis = analyzedTrace.axis;
                point[2 * i + 1] = p;
            }
            return point;
        }

        /// <summary>
        /// Skips valleys whose minimum location, LeftPt or RightPt is infinite or NaN. Each
        /// remaining valley adds a vertical line at its minimum, from minimum level to baseline
        /// level, and the baseline segment between its two baseline points. The returned array
        /// therefore holds twice as many lines as there are drawable valleys.
        /// </summary>
        protected override DrawableItem[] GetLines()
        {
            LinkedList<DrawableLine> lineList = new LinkedList<DrawableLine>();
            Color color = Color.DarkGray;
            PlotAxis plotAxis = analyzedTrace.axis;
            for (int i = 0; i < m_number; ++i)
            {
                if (!double.IsInfinity(minimumLocation[i]) && !double.IsInfinity(LeftPt[i]) && !double.IsInfinity(RightPt[i])
                    && !double.IsNaN(minimumLocation[i]) && !double.IsNaN(LeftPt[i]) && !double.IsNaN(RightPt[i]))
                {
                    lineList.AddLast(DrawableAnalysisHelper.CreateVerticalLine(minimumLocation[i], minimumLevel[i], baselineLevel[i], plotAxis, color, null));
                    DrawableLine l = new DrawableLine();
                    l.StartX = leftBaselinePoint[i];
                    l.EndX = rightBaselinePoint[i];
                    l.StartY = leftBaselineLevel[i];
                    l.EndY = rightBaselineLevel[i];
                    l.Axis = plotAxis;
                    l.ForegroundColor = color;
                    lineList.AddLast(l);
                }
            }
            DrawableLine[] lines = new DrawableLine[lineList.Count];
            lineList.CopyTo(lines, 0);
            return lines;
        }

        /// <summary>
        /// These accessors expose the arrays by valley index through AnalysisResultArray
        /// attributes, and the index must be below ValleyNum. Positions and widths carry the
        /// unknownX tag and levels the unknownY tag, except the depth in dB.
        /// </summary>
        [AnalysisResultArray("Location of Lowest Point", Unit.unknownX)]
        public double MinimumPosition(int index)
        {
            return minimumLocation[index];
        }

        [AnalysisResultArray("Lowest Point in Valley", Unit.unknownY)]
        public double MinimumLevel(int index)
        {
            return minimumLevel[index];
        }

        [AnalysisResultArray("Location of Centroid", Unit.unknownX)]
        public double CentroidPosition(int index)
        {
            return centroidLocation[index];
        }

        [AnalysisResultArray("Value at Centroid Location", Unit.unknownY)]
        public double CentroidLevel(int index)
        {
            return centroidLevel[index];
        }

        [AnalysisResultArray("Baseline Level", Unit.unknownY)]
        public double BaselineLevel(int index)
        {
            return baselineLevel[index];
        }

        [AnalysisResultArray("Valley Depth", Unit.unknownY)]
        public double ValleyDepth(int index)
        {
            return depth[index];
        }

        [AnalysisResultArray("Valley Depth in dB", Unit.dB)]
        public double ValleyDepth_dB(int index)
        {
            return depth_dB[index];
        }

        [AnalysisResultArray("Valley Width", Unit.unknownX)]
        public double ValleyWidth(int index)
        {
            return Width[index];
        }

        [AnalysisResultArray("Width at Half Depth", Unit.unknownX)]
        public double HalfWidth(int index)
        {
            return halfWidth[index];
        }

        /// <summary>
        /// Serves as the array length for the accessors above.
        /// </summary>
        [AnalysisResultArrayLength("Number of Valleys Found")]
        public int ValleyNum
        {
            get
            {
                return this.Number;
            }
        }

        /// <summary>
        /// Raises a level by minPeakHeight_dB depending on the y unit, with the cases checked in
        /// order. For mW or mWNorm the dB value is added as it is. For other linear units the level
        /// is multiplied by 10^(0.1·dB), so 2 with 3 dB gives about 3.99. For any other unit 0.1·dB
        /// is added, giving 2.3.
        /// </summary>
        private double GetLevel2(double powerValue)
        {
            if (yAxisUnit == Unit.mW || yAxisUnit == Unit.mWNorm)
            {
                return powerValue + minPeakHeight_dB;
            }
            else if (yAxisUnit.IsLinear())
            {
                return powerValue * Math.Pow(10, 0.1 * minPeakHeight_dB);
            }
            else
            {
                return powerValue + 0.1 * minPeakHeight_dB;
            }
        }

        /// <summary>
        /// Parallel per-valley arrays sized by AllocateSize: index i in each array refers to the
        /// same valley.
        /// </summary>
        public double[] minimumLocation;
        public double[] minimumLevel;

        public double[] centroidLocation;
        public double[] centroidLevel;

        public double[] baselineLevel;
        public double[] depth;			// depth
        public double[] depth_dB;		// depth_dB

        public double[] leftBaselinePoint;
        public double[] leftBaselineLevel;

        public double[] rightBaselinePoint;
        public double[] rightBaselineLevel;

        public double[] halfWidth;

        /// <summary>
        /// After an x-unit change these hold the smaller and the larger half-depth position, and
        /// halfWidth equals their difference.
        /// </summary>
        public double[] LeftPt_3dB;		// leftHalfPoint
        public double[] RightPt_3dB;	// rightHalfPoint
    }
}
