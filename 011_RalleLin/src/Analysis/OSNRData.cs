/*
 * Holds the result of an OSNR analysis: for each peak, its position, edges, width, peak power,
 * noise level and OSNR, plus two line endpoints per peak. A result is either created empty for an
 * x-axis unit or seeded from a PeakTrackData, whose centroid positions, edges and widths it
 * copies. Power, noise, OSNR and the line arrays are not filled here. Per-peak arrays hold Number
 * entries and the two line arrays twice that, indexed 2*i and 2*i+1. The same arrays feed the
 * exported table, the attribute accessors and the plot, where values kept in dBm are converted
 * into the analyzed trace's y unit.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Data;

using SelteTia;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin;

namespace RalleLin.Analysis
{
    [AnalysisOutputClass("OSNR Analysis")]
    public sealed class OSNRData : ExtremePointAnalysisResult, IDrawableAnalysisResult  { 
		/// <summary>
		/// One entry per peak, in the same x unit as the base edge arrays; SetXAxisUnit converts it
		/// along with the line endpoints.
		/// </summary>
		public double[] Position;		// first level peak position

        public double[] Noise_dBm;		// first level noise
        public double[] Power_dBm;		// first level peak value
        public double[] OSNR_dB;		// first level OSNR
        /// <summary>
        /// Two entries per peak, with the start x at 2*i and the end x at 2*i+1, so peak 3 uses
        /// slots 6 and 7.
        /// </summary>
        public double[] NA_Pos;			// New array for parallel line 
        /// <summary>
        /// Levels in dBm, paired by index with NA_Pos, so slot 2*i is the start level and 2*i+1 the
        /// end level.
        /// </summary>
        public double[] NA_Level;		// New array

        public double Br;		// RBW for OSNR Calculation

		// --- Constructors ---
		public OSNRData(Unit xAxisUnit) :  base(xAxisUnit, new PowerdBm()){
			Description = "OSNR_Analysis_Result";
			analyzedView = DisplayView.Spectrum;
			// No array is allocated yet at this point, so ResetData returns early; arrays only
			// come into being through AllocateSize.
			ResetData();
		}
		public OSNRData(PeakTrackData peaks) : base(peaks){
			Description = "OSNR_Analysis_Result";

			// Arrays are sized from the peak count before the loop writes into them; the noise,
			// power, OSNR and line arrays stay as AllocateArrays leaves them.
			AllocateArrays(peaks.Number);
			// The y unit is set to dBm whatever y unit the peak data carries.
			_yAxisUnit = new PowerdBm();
			_xAxisUnit = peaks.xAxisUnit;
			analyzedTrace = peaks.analyzedTrace;
			analyzedView = DisplayView.Spectrum;

			Number = peaks.Number;
			threshold = peaks.threshold;
			minPeakHeight_dB = peaks.minPeakHeight_dB;
			TimeStamp = peaks.TimeStamp;

			for (int i = 0;  i < Number;  i++) {
				Position[i] = peaks.centroidPosition[i];	
				LeftPt[i] = peaks.LeftPt[i];
				RightPt[i] = peaks.RightPt[i];
				Width[i] = peaks.Width[i];
			}
		}
		// copy constructor
		public OSNRData(OSNRData other) : base(other){
			// Allocation comes before Number and the copy loop so every array has room for
			// other.Number entries, and elements are then copied one by one into this object's
			// arrays.
			AllocateArrays(other.Number);
			Number = other.Number;
			// copy arrays
			for (int i = 0;  i < Number;  i++) {
				Position[i] = other.Position[i];
				
				LeftPt[i] = other.LeftPt[i];
				RightPt[i] = other.RightPt[i];
				Width[i] = other.Width[i];

                Noise_dBm[i] = other.Noise_dBm[i];
                Power_dBm[i] = other.Power_dBm[i];
                OSNR_dB[i] = other.OSNR_dB[i];

                // Both line slots of peak i are copied, so the line arrays are walked up to
                // 2*Number entries.
                NA_Level[2 * i] = other.NA_Level[2 * i];
                NA_Level[2 * i + 1] = other.NA_Level[2 * i + 1];

                NA_Pos[2 * i] = other.NA_Pos[2 * i];
                NA_Pos[2 * i + 1] = other.NA_Pos[2 * i + 1];
            }
		}
		/// <summary>
		/// Routing through AllocateArrays resizes the base arrays and this class's arrays together.
		/// </summary>
		public override void AllocateSize(int size) {
			AllocateArrays(size);
		}
		
		// --- Overrides ---
		public override void Clear () {
			ResetData();
		}
		public override IAnalysisResult Clone(){
			return new OSNRData(this);
		}
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            // A target unit that fails either check is ignored without notice, leaving positions
            // and the stored unit unchanged.
            if (!CanChangeToThisXAxisUnit(newUnit) || !UnitProperties.IsLegalSpectrumXaxisUnit(newUnit))
                return;

            // The old unit is captured before the base call, which may change the stored unit, so
            // each conversion reads from the unit the values are actually in.
            Unit oldUnit = _xAxisUnit.Copy();
            base.SetXAxisUnit(newUnit, excitationWavelength);
            for (int i = 0;  i < Number;  i++) {
                // Only peak positions and both line endpoints are converted in this loop; LeftPt,
                // RightPt and Width are not touched here.
                Position[i] = newUnit.ConvertValueTo(Position[i], oldUnit, excitationWavelength);
                NA_Pos[2 * i] = newUnit.ConvertValueTo(NA_Pos[2 * i], oldUnit, excitationWavelength);
                NA_Pos[2 * i + 1] = newUnit.ConvertValueTo(NA_Pos[2 * i + 1], oldUnit, excitationWavelength);
            }

            _xAxisUnit = newUnit;
        }
        public override void SetYAxisUnit(Unit newUnit) { } // Y-axis must be logarithmic and is forced to dBm
        /// <summary>
        /// Builds one row per peak with nine columns, and the trace index and time stamp repeat on
        /// every row; with Number 0 the table has its columns but no rows.
        /// </summary>
        public override DataTable GenerateTable()
        {
            DataTable result = new DataTable();
            result.Columns.Add("PeakHeight", typeof(PhysicalValue));
            result.Columns.Add("PeakPosition", typeof(PhysicalValue));
            result.Columns.Add("PeakNoise", typeof(PhysicalValue));
            result.Columns.Add("OSNR", typeof(PhysicalValue));
            result.Columns.Add("LeftPt", typeof(PhysicalValue));
            result.Columns.Add("RightPt", typeof(PhysicalValue));
            result.Columns.Add("PeakWidth", typeof(PhysicalValue));
            result.Columns.Add("IndexOfTraceAnalyzed", typeof(int));
            result.Columns.Add("TimeStamp", typeof(DateTime));
            var unitPower = new PowerdBm();
            var unitRatio = new dBUnit();

            for (int i = 0;  i < Number;  i++)
                result.Rows.Add(
                    new PhysicalValue(Power_dBm[i], unitPower),         // Peak height
                    new PhysicalValue(Position[i], xAxisUnit),
                    new PhysicalValue( Noise_dBm[i], yAxisUnit),             // Peak noise
                    new PhysicalValue(OSNR_dB[i], unitRatio),           // OSNR                   
                    new PhysicalValue(LeftPt[i], xAxisUnit),            // Left point
                    new PhysicalValue(RightPt[i], xAxisUnit),           // Right point
                    new PhysicalValue(Width[i], xAxisUnit),             // Peak width
                    analyzedTrace.index,
                    TimeStamp);                                         // Time the data was gathered
            return result;
        }
        public override string ToString()
        {
            return "OSNR Analysis";
        }

		// --- Plot things ---
		// graphics to visualize the peaks result
		protected override DrawableItem[] GetPoints () {
			// Creates four markers per peak in the order peak, noise, line start and line end, so
			// 3 peaks give 12 entries. The dBm values are converted from the log equivalent of the
			// trace's y unit into that unit so the markers sit on the plotted trace.
			DrawablePoint[] result = new DrawablePoint[4 * m_number];
			Unit tempYUnit = analyzedTrace.yAxisUnit;
			Unit logYUnit = UnitConversions.GetLogarithmicEquivalent(tempYUnit);
			int index = 0;
			
			for (int i = 0;  i < m_number;  i++) {
				DrawablePoint v = new DrawablePoint();
				v.X = Position[i];
                v.Y = tempYUnit.ConvertValueTo(Power_dBm[i], logYUnit, double.MaxValue);
				v.ForegroundColor = Color.Green;
				v.Axis = analyzedTrace.axis;

				result[index] = v;
				index++;


				DrawablePoint v1 = new DrawablePoint();
				v1.X = Position[i];
                v1.Y = tempYUnit.ConvertValueTo(Noise_dBm[i], logYUnit, double.MaxValue);
				v1.ForegroundColor = Color.Green;
				v1.Axis = analyzedTrace.axis;

				result[index] = v1;
				index++;

				DrawablePoint v2 = new DrawablePoint();
				v2.X = NA_Pos[2 * i];
                v2.Y = tempYUnit.ConvertValueTo(NA_Level[2 * i], logYUnit, double.MaxValue);
				v2.ForegroundColor = Color.Green;
				v2.Axis = analyzedTrace.axis;

				result[index] = v2;
				index++;

				DrawablePoint v3 = new DrawablePoint();
				v3.X = NA_Pos[2 * i + 1];
                v3.Y = tempYUnit.ConvertValueTo(NA_Level[2 * i + 1], logYUnit, double.MaxValue);
				v3.ForegroundColor = Color.Green;
				v3.Axis = analyzedTrace.axis;

				result[index] = v3;
				index++;
			}

			return result;
		}
		protected override DrawableItem[] GetLines () {
			// Peaks with a NaN or infinite position or edge are skipped. Each kept peak adds two
			// lines: the line between its two NA points and a vertical bar from the noise level up
			// to the peak power.
			LinkedList<DrawableLine> result = new LinkedList<DrawableLine>();

			Color notchedPeakColor = Color.DarkGray;

			Unit tempYUnit = analyzedTrace.yAxisUnit;
			Unit logYUnit = UnitConversions.GetLogarithmicEquivalent(tempYUnit);
			for (int i = 0;  i < m_number;  i++) {
				if (double.IsInfinity(Position[i]) || double.IsInfinity(LeftPt[i]) || double.IsInfinity(RightPt[i]) || double.IsNaN(Position[i]) || double.IsNaN(LeftPt[i]) || double.IsNaN(RightPt[i]))
					continue;

				DrawableLine newline = new DrawableLine();
				newline.StartX = NA_Pos[2 * i];
				newline.EndX = NA_Pos[2 * i + 1];
                newline.StartY = tempYUnit.ConvertValueTo(NA_Level[2 * i], logYUnit, analyzedTrace.excitationWavelength);
                newline.EndY = tempYUnit.ConvertValueTo(NA_Level[2 * i + 1], logYUnit, analyzedTrace.excitationWavelength);
				newline.ForegroundColor = notchedPeakColor;
				newline.Axis = analyzedTrace.axis;
				result.AddLast(newline);

                // plot OSNR
                double yNoise = tempYUnit.ConvertValueTo(Noise_dBm[i], logYUnit, analyzedTrace.excitationWavelength);
                // The vertical bar spans yNoise to yPow at the peak position, so its height marks
                // the gap between noise and peak in the trace's units.
                double yPow = tempYUnit.ConvertValueTo(Power_dBm[i], logYUnit, analyzedTrace.excitationWavelength);
                result.AddLast(DrawableAnalysisHelper.CreateVerticalLine(Position[i],
                    yNoise , yPow, analyzedTrace.axis, notchedPeakColor, null));
            }

			// The linked list is copied into an array to match the return type.
			DrawableLine[] linesArray = new DrawableLine[result.Count];
			result.CopyTo(linesArray, 0);

			return linesArray;
		}
		
		// --- Attributes ---
		[AnalysisResultArray("Peak Noise", Unit.unknownY)]
		public double PeakNoise (int index) {
			return Noise_dBm[index];
		}

		/// <summary>
		/// Each accessor reads slot index directly, so an index at or past the allocated size
		/// throws IndexOutOfRangeException.
		/// </summary>
		[AnalysisResultArray("Peak Height", Unit.dBm)]
		public double PeakHeight (int index) {
			return Power_dBm[index];
		}

        [AnalysisResultArray("OSNR", Unit.dB)]
        public double OSNR(int index)
        {
            return OSNR_dB[index];
        }

        [AnalysisResultArray("Peak Position", Unit.unknownX)]
		public double PeakPosition (int index) {
			return Position[index];
		}

		/// <summary>
		/// Reports Number as the count that goes with the indexed results above.
		/// </summary>
		[AnalysisResultArrayLength("Number of Peaks Found")]
		public int PeakNum {
			get {
				return Number;
			}
		}
		
		// --- Utility functions ---
		private void ResetData() {
			// A null Noise_dBm means no arrays exist yet, as after the unit-only constructor, and
			// then clearing is skipped, base.Clear included.
			if (Noise_dBm == null)
				return;

			ClearArray(Position);   
            ClearArray(Noise_dBm);
            ClearArray(Power_dBm);
            ClearArray(OSNR_dB);
            ClearArray(NA_Pos);
            ClearArray(NA_Level);

			base.Clear();
		}

		/// <summary>
		/// The base arrays are resized first, and the two line arrays get 2*size slots, so size 5
		/// gives 10.
		/// </summary>
		private void AllocateArrays(int size) {
			base.AllocateSize(size);

			Position = CreateNewArrayWithCopyOfOld(Position, size);

            Noise_dBm = CreateNewArrayWithCopyOfOld(Noise_dBm, size);
            Power_dBm = CreateNewArrayWithCopyOfOld(Power_dBm, size);
            OSNR_dB = CreateNewArrayWithCopyOfOld(OSNR_dB, size);
            NA_Pos = CreateNewArrayWithCopyOfOld(NA_Pos, 2 * size);
            NA_Level = CreateNewArrayWithCopyOfOld(NA_Level, 2 * size);
        }
        
    }
}
