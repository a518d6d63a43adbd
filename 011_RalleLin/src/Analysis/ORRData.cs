/*
 * Holds the outcome of one ORR analysis: ORR levels in dB, the search distances and start
 * distance, and plot lines and points for the graph. GenerateTable and the ORR/PeakNum accessors
 * expose Levels as table rows and as an indexed array. Get<T> turns Plotlines and Plotpoints into
 * drawable items. Drawing uses the x unit and excitation wavelength stored by SetXAxisUnit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace RalleLin.Analysis
{
    [AnalysisOutputClass("ORR Analysis")]
    public class ORRData : AnalysisDataOfSingleTrace, IDrawableAnalysisResult, ISpectrumAnalysis
    {
        public double StartDistance;
        public List<double> Distances = new List<double>();
        public List<double> Levels = new List<double>();
        public List<ORRLine> Plotlines = new List<ORRLine>();
        public List<ORRPoint> Plotpoints = new List<ORRPoint>();

        public ORRData()
        {
            Description = "ORR_Results";
            ResetData();
        }
        /// <summary>
        /// Each list is copied into a new one. ORRLine and ORRPoint are structs, so the copy shares
        /// no list or element with other.
        /// </summary>
        public ORRData(ORRData other) : base(other)
        {
            Levels = new List<double>(other.Levels);
            Plotlines = new List<ORRLine>(other.Plotlines);
            Plotpoints = new List<ORRPoint>(other.Plotpoints);
            Distances = new List<double>(other.Distances);
            StartDistance = other.StartDistance;

        }

        public struct ORRLine
        {
            public double Start { get; set; }
            public double Stop { get; set; }
            public double Intensity { get; set; }
        }

        public struct ORRPoint
        {
            public double x { get; set; }
            public double y { get; set; }
        }

        public override void Clear()
        {
            ResetData();
        }
        public override IAnalysisResult Clone()
        {
            return new ORRData(this);
        }

        public override void SetYAxisUnit(Unit newUnit)
        {
            _yAxisUnit = newUnit.Copy();
        }
        /// <summary>
        /// If the unit already equals the current one, nothing changes, including the excitation
        /// wavelength. Otherwise the wavelength goes to the analyzed trace and the given unit
        /// instance is kept.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            if (xAxisUnit.Equals(newUnit))
                return;
            analyzedTrace.excitationWavelength = excitationWavelength;
            _xAxisUnit = newUnit;
        }

        /// <summary>
        /// Produces one row per Levels entry, each in dB with the same trace index and time stamp.
        /// Empty Levels give the three columns and no rows.
        /// </summary>
        public override DataTable GenerateTable()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ORR", typeof(PhysicalValue));
            table.Columns.Add("Trace", typeof(object));
            table.Columns.Add("TimeStamp", typeof(object));
            dBUnit unit = new dBUnit();
            for (int i = 0; i < Levels.Count; i++)
            {
                // Each row passes the ORR value, the trace index and the time stamp.
                table.Rows.Add(new PhysicalValue(Levels[i], unit), analyzedTrace.index, TimeStamp);
            }
            return table;
        }

        #region public functions to handle components of the class between managed and unmanaged compomnents
        /// <summary>
        /// The list indexer throws ArgumentOutOfRangeException for an index outside 0 to PeakNum-1.
        /// </summary>
        [AnalysisResultArray("ORR", Unit.dB)]
        public double ORR(int index)
        {
            return Levels[index];
        }
        [AnalysisResultArrayLength("Number of ORR values")]
        public int PeakNum { get { return Levels.Count; } }
        #endregion member functions

        /// <summary>
        /// Empties Levels, which GenerateTable, ORR and PeakNum read.
        /// </summary>
        private void ResetData()
        {
            Levels.Clear();
        }

        /// <summary>
        /// Converts each point's x between nmVac and the result's x unit using the analyzed trace's
        /// excitation wavelength, and its y between the y unit and its linear equivalent.
        /// </summary>
        protected DrawableItem[] GetPoints()
        {
            var unit = _yAxisUnit;
            var linear = UnitConversions.GetLinearEquivalent(unit);
            List<DrawablePoint> foundPeaks = new List<DrawablePoint>();
            foreach (var plotpoint in Plotpoints)
            {
                double x = _xAxisUnit.ConvertValueTo(plotpoint.x, Unit.nmVac, analyzedTrace.excitationWavelength);
                double y = unit.ConvertValueTo(plotpoint.y, linear);
                DrawablePoint newPoint = new DrawablePoint();
                newPoint.X = x;
                newPoint.Y = y;
                newPoint.ForegroundColor = Color.Black;
                newPoint.Axis = analyzedTrace.axis;
                foundPeaks.Add(newPoint);
            }
            return foundPeaks.ToArray();
        }

        protected DrawableItem[] GetLines()
        {
            List<DrawableLine> lines = new List<DrawableLine>();
            Color color = System.Drawing.Color.Black;
            PlotAxis axis = analyzedTrace.axis;

            var unit = _yAxisUnit;
            var linear = UnitConversions.GetLinearEquivalent(unit);

            foreach (var plotline in Plotlines)
            {
                double xStart = _xAxisUnit.ConvertValueTo(plotline.Start, Unit.nmVac, analyzedTrace.excitationWavelength);
                double xStopp = _xAxisUnit.ConvertValueTo(plotline.Stop, Unit.nmVac, analyzedTrace.excitationWavelength);
                double y = unit.ConvertValueTo(plotline.Intensity, linear);
                // Conversion to an x unit that runs opposite to wavelength can reverse start and
                // stop; swapping keeps xStart not above xStopp.
                if (xStart > xStopp)
                {
                    double xTempl = xStart;
                    xStart = xStopp; xStopp = xTempl;
                }
                lines.Add(DrawableAnalysisHelper.CreateHorizontalLine(xStart, xStopp, y, axis, color, y.ToString()));
            }
            return lines.ToArray(); 
        }

        /// <summary>
        /// GetPoints and GetLines build DrawablePoint[] and DrawableLine[] arrays, so the as cast
        /// to T[] succeeds through array covariance. Any other T gets an empty array.
        /// </summary>
        public T[] Get<T>() where T : DrawableItem
        {
            if (typeof(T) == typeof(DrawablePoint))
                return GetPoints() as T[];
            else if (typeof(T) == typeof(DrawableLine))
                return GetLines() as T[];
            else
                return new T[0];
        }

        public virtual bool IsValidInDisplayView(DisplayView view)
        {
            return DisplayView.Spectrum == view;
        }
    }
}
