/*
 * Finds peaks in a spectrum through the library interface's PeakTrack call and turns them into a
 * PeakTrackData result that can convert its units, build a table and draw its own markers.
 * SetInputData stores the data set that Run later reads. Run picks the trace, derives a spectrum
 * to analyze, checks it and passes it to DoAnalysis, which turns the option range into sample
 * indices, gathers threshold, minimum strength and peak count, calls PeakTrack and copies the
 * peaks out. Run then converts the result into the trace's axis units and attaches options,
 * analyzer and trace. PeakTrackData keeps one parallel array per quantity, valid for indices below
 * Number.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.Contracts;

using RalleLin.Data;

namespace RalleLin.Analysis
{
	class PeakTrackAnalyzer : TraceAnalyzerWithThreshold
	{
        /// <summary>
        /// Assigned only through AutoSetup; InitializeAnalysisRange dereferences it, so AutoSetup
        /// must be set before that call.
        /// </summary>
        private IAutomaticTraceAnalysisSetup _autoSetup;
		public PeakTrackAnalyzer(SelteTia.IAnalysisInterface libInterface)
			: base(libInterface)
		{
		}
		
		/// <summary>
		/// Null arguments and options of the wrong type throw instead of returning false; false
		/// comes only from IsValidInputSpectrum, and its error message is discarded here.
		/// </summary>
		public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
		{
            if (data == null)
            {
                throw new ArgumentNullException("data", "Null data passed to PeakTrackAnalyzer.IsValidInput.");
            }
            if (options == null)
            {
                throw new ArgumentNullException("options", "Null options passed to PeakTrackAnalyzer.IsValidInput.");
            }
			if (!(options is PeakTrackAnalysisOptions))
			{
                throw new ArgumentException("Illegal argument passed to PeakTrackAnalyzer.IsValidInput");
			}

			string error = String.Empty;
			ITraceData trace = InputData.GetTraceToAnalyze(data, options);
			return IsValidInputSpectrum(GetSpectrumToAnalyze(trace), out error);
		}
        public IAutomaticTraceAnalysisSetup AutoSetup { set { _autoSetup = value; } }
        /// <summary>
        /// Run and CreateDataHelper both read the stored data set, so this must be called before
        /// either of them.
        /// </summary>
        public override void SetInputData(IAnalysisInputDataSet data)
        {
            _inputData = data;
        }

        /// <summary>
        /// Hands the setup object the trace chosen by the options, the options and the displayed
        /// range, all before its Run, which gets the caller's updateAnalysis flag unchanged.
        /// </summary>
        public override void InitializeAnalysisRange(IAnalysisInputDataSet inputData, IAnalysisOptions options, DisplayRange? displayedRange, bool updateAnalysis)
        {
            ITraceData trace = InputData.GetTraceToAnalyze(inputData, options);
            _autoSetup.Options = options;
            _autoSetup.Data = trace;
            _autoSetup.DisplayedRange = displayedRange;

            _autoSetup.Run(updateAnalysis);
        }

		/// <summary>
		/// Options must be PeakTrackAnalysisOptions; the trace comes from the data set stored by
		/// SetInputData, not from a parameter.
		/// </summary>
		public override IAnalysisResult Run(IAnalysisOptions options)
		{
			PeakTrackAnalysisOptions pkOptions = options as PeakTrackAnalysisOptions;
			if (pkOptions == null)
			{
                throw new ArgumentException("Illegal argument passed to PeakTrackAnalyzer.Run");
			}

			ITraceData trace = InputData.GetTraceToAnalyze(_inputData, pkOptions);
			ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(trace);
			CheckInputData(spectrumToAnalyze);

            // If there is no spectrum, the excitation wavelength stays 0.0 for the x-unit
            // conversion below.
            double excitationWL = 0.0;
            if(spectrumToAnalyze != null)
            {
                excitationWL = spectrumToAnalyze.ExcitationWavelengthRaman;
            }

			// DoAnalysis labels the result with the analyzed spectrum's own units; the two unit
			// calls that follow convert the stored positions and levels into the trace's units, so
			// they must run after it.
			PeakTrackData pkData = DoAnalysis(spectrumToAnalyze, trace.GetYAxisUnit(), pkOptions);
			SetPropertiesOfAnalyzedTrace(pkData, _inputData, pkOptions);
			pkData.SetXAxisUnit(trace.GetXAxisUnit(), excitationWL);
			pkData.SetYAxisUnit(trace.GetYAxisUnit());
			pkData.Options = pkOptions;
			pkData.Analyzer = this;

            pkData.AnalyzedTraceData = TraceDataWithArray.CreateWithCopyOfSpectrum(trace.GetSpectrum());
			
			return pkData;
		}

        /// <summary>
        /// The helper follows the stored display view: RawSpectrum gets the raw-spectrum helper,
        /// while Spectrum, any other view, or no stored data get the spectrum helper.
        /// </summary>
        internal override AnalysisInputHelper CreateDataHelper()
        {
            if (_inputData != null)
            {
                if (_inputData.settings.DisplayView == DisplayView.Spectrum)
                {
                    return new SpectrumTraceAnalysisHelper();
                }
                else if (_inputData.settings.DisplayView == DisplayView.RawSpectrum)
                {
                    return new RawSpectrumTraceAnalysisHelper();
                }
            }
            return new SpectrumTraceAnalysisHelper();
        }

		/// <summary>
		/// Checks stop at the first failure: a null spectrum, a length of zero or less, then an x
		/// format that is neither Array nor MinMax; only a spectrum passing all three returns true
		/// with an empty message.
		/// </summary>
		protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
		{
			if (null == testedSpectrum)
			{
				errorMessage = Error_Trace_is_null;
				return false;
			}
			if (0 >= testedSpectrum.Length)
			{
				errorMessage = Error_Trace_is_empty;
				return false;
			}
			if (ValueFormat.Array != testedSpectrum.xValueFormat &&
                 ValueFormat.MinMax != testedSpectrum.xValueFormat)
			{
				errorMessage = Error_Trace_has_unknown_xAxisFormat;
				return false;
			}

			errorMessage = String.Empty;
			return true;
		}
		
		/// <summary>
		/// Analyzes a given trace directly, without the unit conversion, options and trace data
		/// that Run attaches; options must be PeakTrackAnalysisOptions or the cast throws.
		/// </summary>
		public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
		{
			ISpectrum spectrumToAnalyze = GetSpectrumToAnalyze(analyzedTrace);
			return DoAnalysis(spectrumToAnalyze, analyzedTrace.GetYAxisUnit(), (PeakTrackAnalysisOptions)options);
		}
		
		/// <summary>
		/// A trace that is not a TraceDataWithArray is used as a TraceDataFunction and sampled at
		/// LengthOfGeneratedSpectrum points, so the trace must be one of these two types. An array
		/// trace whose displayed y unit is normalized gets a clone converted to the displayed x
		/// unit and to the normalized form of its stored y unit, so the analysis sees the values as
		/// displayed. Any other array trace gets a plain clone in its stored units. Conversions act
		/// on the clone, not on the trace's spectrum.
		/// </summary>
		private ISpectrum GetSpectrumToAnalyze(ITraceData trace)
		{
            TraceDataWithArray drawableTrace = trace as TraceDataWithArray;
            if (drawableTrace == null)
            {
                return (trace as TraceDataFunction).GenerateSpectrum(LengthOfGeneratedSpectrum);
            }
            else if (drawableTrace.GetDisplayedSpectrum().yAxisUnit.IsNormalized())
            {
                ISpectrum cloneSpectrum = drawableTrace.GetSpectrum().Clone();
                drawableTrace.GetDisplayedSpectrum().xAxisUnit.ConvertSpectrumTo(cloneSpectrum);
                UnitConversions.GetNormalizedEquivalent(drawableTrace.GetSpectrum().yAxisUnit).ConvertSpectrumTo(cloneSpectrum);
                return cloneSpectrum;
            }
            else
            {
                return drawableTrace.GetSpectrum().Clone();
            }
		}
		
		/// <summary>
		/// Without a MinStrength parameter, 3.0 in dB is used; DoAnalysis passes on only the value
		/// and keeps it as minPeakHeight_dB.
		/// </summary>
		private static PhysicalValue GetMinStrength(IAnalysisOptions options)
		{
			PhysicalValue strength;
            if( !options.Parameters.TryGetValue(FTSAnalysisOptions.MinStrength, out strength) )
            {
                strength.value = 3.0;
                strength.unit = new dBUnit();
            }
            return strength;
        }
		
		#region Analysis Function
		private PeakTrackData DoAnalysis(ISpectrum spectrumToAnalyze, Unit displayedYAxisUnitOfSpectrum, PeakTrackAnalysisOptions options)
		{
            AnalysisRangeHelper analysisRangeHelper = new AnalysisRangeHelper();
            XAxisRange xAxisAnalysisRange = analysisRangeHelper.GetAnalysisRange(spectrumToAnalyze, options);
            // The option range in x values becomes a pair of sample indices, because PeakTrack
            // works on positions in the data array; this XAxisRange only carries that index pair.
            XAxisRange indexAnalysisRange = CalculateStartAndStopIndex(spectrumToAnalyze, xAxisAnalysisRange);

            int maxPeakNum = GetMaxPeakNum(options);
            double threshold = Threshold.GetValue(spectrumToAnalyze, displayedYAxisUnitOfSpectrum, options);
            PhysicalValue minPeakHeight = GetMinStrength(options);

            // Units are set before the peaks are copied in, so the copied values count as being in
            // the spectrum's units.
            PeakTrackData analysisResult = new PeakTrackData();
            analysisResult.SetYAxisUnit(spectrumToAnalyze.yAxisUnit);
            analysisResult.SetXAxisUnit(spectrumToAnalyze.xAxisUnit, spectrumToAnalyze.ExcitationWavelengthRaman);

            SpectrumBase analysisSpec = spectrumToAnalyze as SpectrumBase;
            // The spectrum must be a SpectrumBase so ViewData can supply the array; the index
            // bounds are cast to int, which drops any fraction, so 120.7 becomes 120.
            SelteTia.PeakTrackAnalysisResult nativeResult = _libInterface.PeakTrack(
                        analysisSpec.ViewData(),                          // spectrumArray
                        threshold,                                        // threshold
                        minPeakHeight.value,                              // minPeakHeight
                        (int)indexAnalysisRange.Low,                      // analysisStart
                        (int)indexAnalysisRange.High,                     // analysisEnd
                        maxPeakNum                                        // maxPeakNum
                    );

            CopyResult(analysisResult, nativeResult);

            // Kept on the result because GetLines and GetLevel2 use minPeakHeight_dB to place the
            // width line under each peak.
            analysisResult.threshold = threshold;
            analysisResult.minPeakHeight_dB = minPeakHeight.value;
            analysisResult.TimeStamp = spectrumToAnalyze.TimeStamp;
            analysisResult.xAxisRange = xAxisAnalysisRange;
			return analysisResult;
		}
		
		#endregion Analysis Function

		#region Helper
		
		/// <summary>
		/// Each x bound maps to the spectrum index at that x through GetIndexAtX; Low and High keep
		/// their roles, so the start index passed to PeakTrack comes from Low.
		/// </summary>
		private static XAxisRange CalculateStartAndStopIndex(ISpectrum spec, XAxisRange valueRange)
		{
            return new XAxisRange(spec.GetIndexAtX(valueRange.Low), spec.GetIndexAtX(valueRange.High), new Wavenumbers());
		}
        /// <summary>
        /// The requested count is clamped to 1..MaxAllowedNumber and then truncated: 0 gives 1, 7.9
        /// gives 7 when the limit is higher, anything above the limit gives the limit; with no
        /// parameter the limit itself is used.
        /// </summary>
        private static int GetMaxPeakNum(IAnalysisOptions options)
        {
            PhysicalValue maxPeakNum;
            if (options.Parameters.TryGetValue(FTSAnalysisOptions.MaxNumber, out maxPeakNum))
            {
                return (int)Math.Max(1.0, Math.Min(maxPeakNum.value, PeakTrackAnalysisOptions.MaxAllowedNumber));
            }
            else
            {
                return PeakTrackAnalysisOptions.MaxAllowedNumber;
            }
        }

		/// <summary>
		/// Number is set before AllocateSize so the arrays hold one slot per returned peak; the
		/// source data array must have at least Number entries.
		/// </summary>
		private static void CopyResult(PeakTrackData destination, SelteTia.PeakTrackAnalysisResult source)
		{
			destination.Number = source.Number;
			destination.Resolution = source.Resolution;
			destination.AllocateSize(source.Number);
			for (int i = 0; i < source.Number; ++i)
			{
				destination.centroidPosition[i] = source.data[i].centroidPosition;
				destination.peakPosition[i] = source.data[i].peakPosition;
				destination.centroidLevel[i] = source.data[i].centroidLevel;
				destination.peakLevel[i] = source.data[i].peakLevel;
				destination.baselineLevel[i] = source.data[i].baselineLevel;
				destination.Width[i] = source.data[i].Width;
				destination.LeftPt[i] = source.data[i].LeftPt;
				destination.RightPt[i] = source.data[i].RightPt;
				destination.FWHM[i] = source.data[i].FWHM;
				destination.LeftPt_3dB[i] = source.data[i].LeftPt_3dB;
				destination.RightPt_3dB[i] = source.data[i].RightPt_3dB;
				// Half widths run from the peak position, not the centroid, to each 3 dB point: a
				// peak at 1550.0 with points at 1549.8 and 1550.3 gives 0.2 on the left and 0.3 on
				// the right.
				destination.LeftHalfWidth[i] = destination.peakPosition[i] - destination.LeftPt_3dB[i];
				destination.RightHalfWidth[i] = destination.RightPt_3dB[i] - destination.peakPosition[i];
			}
		}
		#endregion Helper
	}

    /// <summary>
    /// Each array holds one entry per peak and all are sized together by AllocateSize, so index i
    /// describes the same peak in every array.
    /// </summary>
    [AnalysisOutputClass("Peak Track Analysis")]
    public class PeakTrackData : ExtremePointAnalysisResult
    {
        public double[] peakPosition;
        public double[] peakLevel;
        public double[] centroidPosition;
        public double[] centroidLevel;
        public double[] baselineLevel;


        public double[] LeftHalfWidth;
        public double[] RightHalfWidth;
        public double[] LeftPt_3dB;
        public double[] RightPt_3dB;

        public double[] FWHM;
        public PeakTrackData()
        {
            Description = "Peak_Track_Results";
            analyzedView = DisplayView.Spectrum;
        }

        /// <summary>
        /// All ten arrays become new copies not shared with other; only peakPosition is tested for
        /// null, on the rule that the arrays are allocated together.
        /// </summary>
        public PeakTrackData(PeakTrackData other) : base(other)
        {
            Description = other.Description;
            if (other.peakPosition != null)
            {
                peakPosition = new double[other.peakPosition.Length];
                centroidPosition = new double[other.centroidPosition.Length];
                centroidLevel = new double[other.centroidLevel.Length];
                peakLevel = new double[other.peakLevel.Length];
                baselineLevel = new double[other.baselineLevel.Length];
                
                FWHM = new double[other.FWHM.Length];
                LeftHalfWidth = new double[other.LeftHalfWidth.Length];
                RightHalfWidth = new double[other.RightHalfWidth.Length];
                LeftPt_3dB = new double[other.LeftPt_3dB.Length];
                RightPt_3dB = new double[other.RightPt_3dB.Length];

                Array.Copy(other.peakPosition, peakPosition, other.peakPosition.Length);
                Array.Copy(other.centroidPosition, centroidPosition, other.centroidPosition.Length);
                Array.Copy(other.centroidLevel, centroidLevel, other.centroidLevel.Length);
                Array.Copy(other.peakLevel, peakLevel, other.peakLevel.Length);
                Array.Copy(other.baselineLevel, baselineLevel, other.baselineLevel.Length);
                Array.Copy(other.FWHM, FWHM, other.FWHM.Length);
                Array.Copy(other.LeftHalfWidth, LeftHalfWidth, other.LeftHalfWidth.Length);
                Array.Copy(other.RightHalfWidth, RightHalfWidth, other.RightHalfWidth.Length);
                Array.Copy(other.LeftPt_3dB, LeftPt_3dB, other.LeftPt_3dB.Length);
                Array.Copy(other.RightPt_3dB, RightPt_3dB, other.RightPt_3dB.Length);
            }
            analyzedView = other.analyzedView;
        }
        public PeakTrackData(Unit xAxisUnit, Unit yAxisUnit)
            : base(xAxisUnit, yAxisUnit)
        {
            analyzedView = DisplayView.Spectrum;
        }
        /// <summary>
        /// Every array is replaced at the same new size through CreateNewArrayWithCopyOfOld, after
        /// the base sizes its own arrays, which keeps the arrays parallel.
        /// </summary>
        public override void AllocateSize(int size)
        {
            base.AllocateSize(size);
            peakPosition = CreateNewArrayWithCopyOfOld(peakPosition, size);
            centroidPosition = CreateNewArrayWithCopyOfOld(centroidPosition, size);
            centroidLevel = CreateNewArrayWithCopyOfOld(centroidLevel, size);
            peakLevel = CreateNewArrayWithCopyOfOld(peakLevel, size);
            baselineLevel = CreateNewArrayWithCopyOfOld(baselineLevel, size);
            FWHM = CreateNewArrayWithCopyOfOld(FWHM, size);
            LeftHalfWidth = CreateNewArrayWithCopyOfOld(LeftHalfWidth, size);
            RightHalfWidth = CreateNewArrayWithCopyOfOld(RightHalfWidth, size);
            LeftPt_3dB = CreateNewArrayWithCopyOfOld(LeftPt_3dB, size);
            RightPt_3dB = CreateNewArrayWithCopyOfOld(RightPt_3dB, size);
        }
        public override void Clear()
        {
            ClearArray(peakPosition);
            ClearArray(centroidPosition);
            ClearArray(centroidLevel);
            ClearArray(peakLevel);
            ClearArray(baselineLevel);
            ClearArray(FWHM);
            ClearArray(LeftHalfWidth);
            ClearArray(RightHalfWidth);
            ClearArray(LeftPt_3dB);
            ClearArray(RightPt_3dB);

            base.Clear();
            // After the base reset, the x range becomes an empty 0..0 range labelled Wavenumbers.
            xAxisRange = new XAxisRange(0.0, 0.0, new Wavenumbers());
        }
        public override IAnalysisResult Clone()
        {
            return new PeakTrackData(this);
        }

        #region Implement ITwoAxisAnalysisResult
        /// <summary>
        /// The old unit is copied before the base call changes it, since each value must be
        /// converted from it. A conversion may reverse the order of values, as from wavelength to
        /// wavenumbers: 3 dB points at 1000 nm and 1002 nm become about 10000 and 9980 per cm, so
        /// Min and Max restore left-right order and FWHM and both half widths are rebuilt from
        /// them. If CanChangeToThisXAxisUnit refuses the unit, nothing changes.
        /// </summary>
        public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
        {
            if (!CanChangeToThisXAxisUnit(newUnit)) { return; }

            Unit oldUnit = _xAxisUnit.Copy();
            base.SetXAxisUnit(newUnit, excitationWavelength);
            for (int i = 0; i < Number; ++i)
            {
                peakPosition[i] = newUnit.ConvertValueTo(peakPosition[i], oldUnit, excitationWavelength);
                centroidPosition[i] = newUnit.ConvertValueTo(centroidPosition[i], oldUnit, excitationWavelength);
                double tmp1 = newUnit.ConvertValueTo(LeftPt_3dB[i], oldUnit, excitationWavelength);
                double tmp2 = newUnit.ConvertValueTo(RightPt_3dB[i], oldUnit, excitationWavelength);
                LeftPt_3dB[i] = Math.Min(tmp1, tmp2);
                RightPt_3dB[i] = Math.Max(tmp1, tmp2);
                FWHM[i] = RightPt_3dB[i] - LeftPt_3dB[i];
                LeftHalfWidth[i] = peakPosition[i] - LeftPt_3dB[i];
                RightHalfWidth[i] = RightPt_3dB[i] - peakPosition[i];
            }
            _xAxisUnit = newUnit;
        }

        /// <summary>
        /// The old unit is read through yAxisUnit inside the loop, so _yAxisUnit may only be
        /// replaced after it; a null or equal unit leaves the levels alone. Only centroid, peak and
        /// baseline levels are converted here.
        /// </summary>
        public override void SetYAxisUnit(Unit newUnit)
        {
            if (null == newUnit) return;
            if (newUnit.Equals(_yAxisUnit)) return;
            double excitationWavelength = 0;

            for (int i = 0; i < Number; ++i)
            {
                centroidLevel[i] = newUnit.ConvertValueTo(centroidLevel[i], yAxisUnit, excitationWavelength);
                peakLevel[i] = newUnit.ConvertValueTo(peakLevel[i], yAxisUnit, excitationWavelength);

                // Baselines in a log unit, and positive baselines in a linear unit, convert
                // directly; otherwise the smallest positive double is converted so a log unit gets
                // a finite very low floor instead of the log of zero.
                if (baselineLevel[i] > 0 || !yAxisUnit.IsLinear())
                {
                    baselineLevel[i] = newUnit.ConvertValueTo(baselineLevel[i], yAxisUnit, excitationWavelength);
                }
                else
                {
                    baselineLevel[i] = newUnit.ConvertValueTo(double.Epsilon, yAxisUnit, excitationWavelength);
                }
            }

            _yAxisUnit = newUnit;
        }

        #endregion Implement ITwoAxisAnalysisResult

        /// <summary>
        /// One row per peak in 15 columns; positions and widths carry the x unit, levels the y
        /// unit, and every row repeats the analyzed trace index and the result time stamp. The
        /// Rows.Add argument order must match the column order.
        /// </summary>
        public override System.Data.DataTable GenerateTable()
        {
            System.Data.DataTable peakResultTable = new System.Data.DataTable();
            peakResultTable.Columns.Add("PeakPosition", typeof(PhysicalValue));
            peakResultTable.Columns.Add("PeakLevel", typeof(PhysicalValue));
            peakResultTable.Columns.Add("CentroidPosition", typeof(PhysicalValue));
            peakResultTable.Columns.Add("CentroidLevel", typeof(PhysicalValue));
            peakResultTable.Columns.Add("PeakWidth", typeof(PhysicalValue));
            peakResultTable.Columns.Add("FWHM", typeof(PhysicalValue));
            peakResultTable.Columns.Add("LeftHalfWidth", typeof(PhysicalValue));
            peakResultTable.Columns.Add("RightHalfWidth", typeof(PhysicalValue));
            peakResultTable.Columns.Add("LeftPt_3dB", typeof(PhysicalValue));
            peakResultTable.Columns.Add("RightPt_3dB", typeof(PhysicalValue));
            peakResultTable.Columns.Add("LeftPt", typeof(PhysicalValue));
            peakResultTable.Columns.Add("RightPt", typeof(PhysicalValue));
            peakResultTable.Columns.Add("BaselineLevel", typeof(PhysicalValue));
            peakResultTable.Columns.Add("IndexOfTraceAnalyzed", typeof(Int32));
            peakResultTable.Columns.Add("TimeStamp", typeof(DateTime));

            for (int i = 0; i < Number; ++i)
            {
                peakResultTable.Rows.Add(
                    new PhysicalValue(peakPosition[i], xAxisUnit),
                    new PhysicalValue(peakLevel[i], yAxisUnit),
                    new PhysicalValue(centroidPosition[i], xAxisUnit),
                    new PhysicalValue(centroidLevel[i], yAxisUnit),
                    new PhysicalValue(Width[i], xAxisUnit),
                    new PhysicalValue(FWHM[i], xAxisUnit),

                    new PhysicalValue(LeftHalfWidth[i], xAxisUnit),
                    new PhysicalValue(RightHalfWidth[i], xAxisUnit),
                    new PhysicalValue(LeftPt_3dB[i], xAxisUnit),
                    new PhysicalValue(RightPt_3dB[i], xAxisUnit),
                    new PhysicalValue(LeftPt[i], xAxisUnit),
                    new PhysicalValue(RightPt[i], xAxisUnit),
                    new PhysicalValue(baselineLevel[i], yAxisUnit),
                    analyzedTrace.index,
                    TimeStamp
                );
            }
            return peakResultTable;
        }

        public override string ToString()
        {
            return "Peak Track";
        }

        #region Graphical Output
        /// <summary>
        /// One red point per peak at its position and level, drawn on the analyzed trace's axis;
        /// m_number sets the count.
        /// </summary>
        protected override DrawableItem[] GetPoints()
        {
            DrawablePoint[] points = new DrawablePoint[m_number];
            for (int i = 0; i < m_number; i++)
            {
                DrawablePoint d = new DrawablePoint();
                d.X = peakPosition[i];
                d.Y = peakLevel[i];
                d.ForegroundColor = Color.Red;
                d.Axis = analyzedTrace.axis;
                points[i] = d;
            }

            return points;
        }

        /// <summary>
        /// For each peak a centroid line is drawn when the centroid position is finite, and a box
        /// of five lines when peak and edge positions are finite and the baseline is not NaN.
        /// </summary>
        protected override DrawableItem[] GetLines()
        {
            LinkedList<DrawableLine> lines = new LinkedList<DrawableLine>();

            Color FWHMColor = Color.DarkGray;
            Color centroidColor = Color.MediumSeaGreen;

            // Vertical lines start at yMin, and baselines below it are raised to it.
            double yMin = -990.0;

            PlotAxis prefferedAxis = analyzedTrace.axis;
            for (int index = 0; index < m_number; ++index)
            {
                // The level minPeakHeight_dB below the peak, measured above the baseline, as found
                // by GetLevel2.
                double levelAt3dB = GetLevel2(peakLevel[index], baselineLevel[index]);
                if (!double.IsInfinity(centroidPosition[index]) && !double.IsNaN(centroidPosition[index]))
                {
                    lines.AddLast(DrawableAnalysisHelper.CreateVerticalLine(centroidPosition[index], yMin, centroidLevel[index], prefferedAxis, centroidColor, "Centroid"));
                }
                if (!double.IsInfinity(peakPosition[index]) && !double.IsInfinity(LeftPt[index]) && !double.IsInfinity(RightPt[index])
                    && !double.IsNaN(peakPosition[index]) && !double.IsNaN(LeftPt[index]) && !double.IsNaN(RightPt[index]) && !double.IsNaN(baselineLevel[index]))
                {
                    // Edge lines reach up to the higher of that level and the peak level, so they
                    // meet both horizontal lines drawn between them.
                    lines.AddLast(DrawableAnalysisHelper.CreateVerticalLine(LeftPt[index], Math.Max(baselineLevel[index], yMin), Math.Max(levelAt3dB, peakLevel[index]), prefferedAxis, FWHMColor, null));
                    lines.AddLast(DrawableAnalysisHelper.CreateVerticalLine(RightPt[index], Math.Max(baselineLevel[index], yMin), Math.Max(levelAt3dB, peakLevel[index]), prefferedAxis, FWHMColor, null));
                    lines.AddLast(DrawableAnalysisHelper.CreateHorizontalLine(LeftPt[index], RightPt[index], levelAt3dB, prefferedAxis, FWHMColor, minPeakHeight_dB.ToString() + "dB"));
                    lines.AddLast(DrawableAnalysisHelper.CreateHorizontalLine(LeftPt[index], RightPt[index], peakLevel[index], prefferedAxis, FWHMColor, null));
                    lines.AddLast(DrawableAnalysisHelper.CreateHorizontalLine(LeftPt[index], RightPt[index], baselineLevel[index], prefferedAxis, FWHMColor, "Baseline"));
                }
            }

            DrawableLine[] drawableLines = new DrawableLine[lines.Count];
            lines.CopyTo(drawableLines, 0);
            return drawableLines;
        }

        #endregion Graphical Output

        #region Table functions
        /// <summary>
        /// The second attribute argument picks the unit category; positions and widths use unknownX,
        /// levels use unknownY.
        /// </summary>
        [AnalysisResultArray("Peak Position", Unit.unknownX)]
        public double PeakPosition(int index)
        {
            return peakPosition[index];
        }

        [AnalysisResultArray("Peak Level", Unit.unknownY)]
        public double PeakLevel(int index)
        {
            return peakLevel[index];
        }

        [AnalysisResultArray("Center of Mass Position (Centroid)", Unit.unknownX)]
        public double CentroidPosition(int index)
        {
            return centroidPosition[index];
        }

        [AnalysisResultArray("Level at Center of Mass", Unit.unknownY)]
        public double CentroidLevel(int index)
        {
            return centroidLevel[index];
        }

        [AnalysisResultArray("Baseline Level", Unit.unknownY)]
        public double BaselineLevel(int index)
        {
            return baselineLevel[index];
        }

        [AnalysisResultArray("Peak Width", Unit.unknownX)]
        public double PeakWidth(int index)
        {
            return Width[index];
        }

        [AnalysisResultArray("Peak FWHM", Unit.unknownX)]
        public double PeakFWHM(int index)
        {
            return FWHM[index];
        }

        /// <summary>
        /// Reports Number, the count of valid entries in each array above.
        /// </summary>
        [AnalysisResultArrayLength("Number of Peaks Found")]
        public int PeakNum
        {
            get { return Number; }
        }
        #endregion Table funtions

        #region Graphical Output Helper
        /// <summary>
        /// Peak and baseline are converted to a linear unit, milliwatts for power units and NoUnit
        /// otherwise, so their gap can be divided by the dB ratio before the level is converted
        /// back. With a y unit in mW, a peak of 2.0, a baseline of 0.5 and 3 dB: 1.5 / 10^0.3 ≈
        /// 0.752, plus 0.5 gives about 1.252 mW.
        /// </summary>
        private double GetLevel2(double powerValue, double baselineLevel)
        {
            Unit firstLevelAlteredAxisUnit;
            if (yAxisUnit is PowerUnit)
            {
                firstLevelAlteredAxisUnit = new MilliWatt();
            }
            else
            {
                firstLevelAlteredAxisUnit = new NoUnit();
            }

            double excitationWavelength = 0;

            powerValue = firstLevelAlteredAxisUnit.ConvertValueTo(powerValue, yAxisUnit, excitationWavelength);
            baselineLevel = firstLevelAlteredAxisUnit.ConvertValueTo(baselineLevel, yAxisUnit, excitationWavelength);
            double rtn = (powerValue - baselineLevel) / Math.Pow(10.0, minPeakHeight_dB * 0.1) + baselineLevel;

            return yAxisUnit.ConvertValueTo(rtn, firstLevelAlteredAxisUnit, excitationWavelength);
        }
        #endregion Graphical Output Helper
    }
}
