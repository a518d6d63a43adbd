using System;
using System.Data;

using RalleLin.Data;


namespace RalleLin.Analysis
{
	/// <summary>
	/// FixedMarkerAnalyzer class takes a spectrum/interferogram/trace and updates the level of every fixed marker
	/// at the marker's x-axis position.<para/>
	/// This class is highly inefficient, as it creates all FixedMarkers from scratch when AnalyzeTrace is called 
	/// and calls UpdateMarker for all markers instead of just a single marker.
	/// </summary>
	internal class FixedMarkerAnalyzer : TraceAnalyzerForAllModes
	{
		private FixedMarkerData _markerData;

		public FixedMarkerAnalyzer(SelteTia.IAnalysisInterface libInterface)
			: base(libInterface)
		{
			// Data must be set before Run; otherwise Run throws InvalidOperationException.
			_markerData = null;
		}


		public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data), "Null data passed to FixedMarkerAnalyzer.IsValidInput.");
			if (options == null)
				throw new ArgumentNullException(nameof(options), "Null options passed to FixedMarkerAnalyzer.IsValidInput.");

			// Apart from the null checks, any input is accepted; a trace that cannot be used shows
			// up later in Run.
			return true;
		}

		public override void SetInputData(IAnalysisInputDataSet data)
		{
			_inputData = data;
		}

		public override IAnalysisResult Run(IAnalysisOptions options)
		{
			FixedMarkerAnalysisOptions men = options as FixedMarkerAnalysisOptions;
			if (men == null)
				throw new ArgumentException("Illegal argument passed to FixedMarkerAnalyzer.Run");
			if (_markerData == null)
				throw new System.InvalidOperationException("Oops, the fixed marker data was not set before trying to analyze the fixed markers. Cannot continue. ");
			// No markers means there is nothing to update, and the live object is returned, not a
			// clone.
			if (_markerData.Number == 0)		// maybe it is ok, that no markers are defined ... how to see?
				return _markerData;				// in any case - there is nothing to analyze.

			DisplayView view = IsAnalyzingSpectrumView(men) ? DisplayView.Spectrum : DisplayView.Interferogram;
			ITrace trace = GetTraceToAnalyze(this._inputData, options);

			// The units are aligned before the loop, so UpdateMarker usually finds matching units
			// and skips converting each marker.
			_markerData.SetXAxisUnit(trace.data.GetXAxisUnit(), trace.data.ExcitationWavelengthRaman);
			_markerData.SetYAxisUnit(trace.data.GetYAxisUnit());

			for (int i = 0; i < _markerData.Number; ++i)
			{
				UpdateMarker(trace.data, view, _markerData[i]);
				_markerData[i].Axis = trace.Axis;
				_markerData[i].View = view;
			}

			_markerData.TimeStamp = DateTime.Now;
			// Return clone, and set the Analyzer, AnalyzedTraceData and Options to the local values of those variables to standardize all analyzers that return fixed markers.
			FixedMarkerData result = _markerData.Clone() as FixedMarkerData;
			result.Analyzer = this;
			result.AnalyzedTraceData = trace.data.Clone();
			result.Options = options;
			return result;
		}

		public FixedMarkerData Data
		{
			get { return this._markerData; }
			set { this._markerData = value; }
		}

		/// <summary>
		/// Method to return a boolean, whether analysis should be performed for spectrum.
		/// </summary>
		/// <param name="options">IAnalysisOptions to analysis controller</param>
		/// <returns>Returns true if spectrum data should be analyzed and returns false if interferogram data should be analyzed.</returns>
		public virtual bool IsAnalyzingSpectrumView(IAnalysisOptions options)
		{
			if (options.Parameters.TryGetValue(FTSAnalysisOptions.DataView, out PhysicalValue val))
			{
				// Example: a DataView of 0.6 rounds to 1 and selects the spectrum; a value that
				// rounds to 0 or 2 selects the interferogram. Without the parameter, the spectrum
				// is the default.
				if (1 == Math.Round(val.value))
					return true;
				return false;
			}
			return true;
		}

		public virtual bool IsWatchingTrace(UInt16 traceIndex)
		{
			// Throws NullReferenceException when Data has not been set.
			foreach (FixedMarker marker in _markerData)
			{
				if (marker.TraceIndex == traceIndex)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the trace ot analyze from the input data set using the options provided.
		/// </summary>
		/// <param name="data">Input data set.</param>
		/// <param name="analysisOptions">The parameters governing the analysis provided by the user.</param>
		/// <returns>The trace included in the dataset that should be analyzed.</returns>
		private ITrace GetTraceToAnalyze(IAnalysisInputDataSet data, IAnalysisOptions analysisOptions)
		{
			uint index = InputData.GetIndexOfTraceToAnalyze(data, analysisOptions);
			return InputData.GetTraceCollection(data, analysisOptions).GetTrace((int)index);
		}

		/// <summary>
		/// This will update the values inside the FixedMarker struct. This must be done each time the data view changes (e.g. spectrum and display, or different axis units).
		/// The level value of the marker is set according to the marker's unit (if specified), and otherwise according to the trace's unit.
		/// </summary>
		/// <param name="trace">Trace that defines the level and value of the marker.</param>
		/// <param name="view">Whether the trace is a spectrum/display trace or an interferogram/raw-interferogram</param>
		/// <param name="marker">The marker to update.</param>
		private static void UpdateMarker(ITraceData trace, DisplayView view, FixedMarker marker)
		{
			// A position without a unit is taken to be in the trace's unit, and its value is kept
			// as it is.
			if (marker.Position.unit == null)
				marker.Position = new PhysicalValue(marker.Position.value, trace.GetXAxisUnit());
			else if (!marker.Position.unit.Equals(trace.GetXAxisUnit()))
			{
				try
				{
					marker.Position = trace.GetXAxisUnit().ConvertValueTo(marker.Position, trace.ExcitationWavelengthRaman);
				}
				catch (ConversionException)
				{
					// A position that cannot be converted gives a zero level and keeps its old
					// unit, so the next run tries converting again.
					marker.Level = new PhysicalValue(0.0, trace.GetYAxisUnit());
					return;
				}
			}

			// The level is read in the trace's own y unit, then rescaled for interferograms below.
			marker.Level = new PhysicalValue(trace.GetValueAtX(marker.Position.value), trace.GetYAxisUnit());

			if (trace.IsInterferogram())
			{
				TraceData_Interferogram interferogram = trace as TraceData_Interferogram;
				if (interferogram != null)
					marker.Level = new PhysicalValue(interferogram.ScaleFactor * (marker.Level.value - interferogram.Offset), trace.GetYAxisUnit());
			}
			if (trace.IsRawInterferogram())
			{
				TraceData_RawInterferogram rawInterferogram = trace as TraceData_RawInterferogram;
				if (rawInterferogram != null)
					marker.Level = new PhysicalValue(rawInterferogram.ScaleFactor * (marker.Level.value - rawInterferogram.Offset), trace.GetYAxisUnit());
			}
		}

		/// <summary>
		/// Analyzes a given trace without using internal properties that are given outside the function.
		/// </summary>
		/// <param name="analyzedTrace">Input Spectrum. </param>
		/// <param name="options">Options parameters</param>
		/// <returns>The list of fixed markers, with the corresponding levels for the current analyzedTrace.</returns>
		public override IAnalysisResult AnalyzeTrace(ITraceData analyzedTrace, IAnalysisOptions options)
		{
			DisplayView view = IsAnalyzingSpectrumView(options) ? DisplayView.Spectrum : DisplayView.Interferogram;
			// This works on a clone, so the stored markers keep their position units and levels.
			FixedMarkerData result = _markerData.Clone() as FixedMarkerData;
			for (int i = 0; i < result.Number; ++i)
			{
				UpdateMarker(analyzedTrace, view, result[i]);
			}

			return result;
		}

		protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
		{
			if (testedSpectrum == null)
			{
				errorMessage = Error_Trace_is_null;
				return false;
			}
			// Zero or negative lengths count as empty.
			if (testedSpectrum.Length <= 0)
			{
				errorMessage = Error_Trace_is_empty;
				return false;
			}
			if (testedSpectrum.xValueFormat != ValueFormat.Array && testedSpectrum.xValueFormat != ValueFormat.MinMax)
			{
				errorMessage = Error_Trace_has_unknown_xAxisFormat;
				return false;
			}
			errorMessage = String.Empty;
			return true;
		}
	}
}
