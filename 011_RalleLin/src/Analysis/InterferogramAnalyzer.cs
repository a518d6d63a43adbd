using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SelteTia;

namespace RalleLin.Analysis
{
	/// <summary>
	/// Interferogram analysis is only based on visualized interferograms. I.e. no analyzer for raw interferogram analysis 
	/// (which has no real meaning). The fall-back settings for analysis are based on the option default intended for interferogram.<para/>
	/// This class overrules a few analysis functions, since the TraceAnalyzer's version do not include integer traces.
	/// Past experience has also show no support for the single spectroscopy traces, thus the override of a few more functions.
	/// </summary>
	internal abstract class InterferogramAnalyzer : TraceAnalyzer
	{
		protected InterferogramAnalyzer(IAnalysisInterface libInterface)
			: base(libInterface)
		{ }

		public override bool IsValidInput(IAnalysisInputDataSet data, IAnalysisOptions options)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data), "Null data passed to InterferogramAnalyzer.IsValidInput.");
			if (options == null)
				throw new ArgumentNullException(nameof(options), "Null options passed to InterferogramAnalyzer.IsValidInput.");

			string message = String.Empty;
			List<ISpectrum> spectrum = GetSpectrumToAnalyze(data, options);
			// GetSpectrumToAnalyze never returns null; with no non-empty traces it returns a
			// single null, which IsValidInputSpectrum rejects.
			if (spectrum == null)
				throw new ArgumentNullException("data", "Empty list of spectra returned from the data passed to InterferogramAnalyzer.IsValidInput.");
			// Only the first non-empty interferogram is checked.
			return IsValidInputSpectrum(spectrum[0], out message);
		}

		/// <summary>
		/// Stores the data set to analyze.
		/// </summary>
		/// <param name="data">The data set to analyze.</param>
		public override void SetInputData(IAnalysisInputDataSet data)
        {
            _inputData = data;
        }

		internal override AnalysisInputHelper CreateDataHelper()
		{
			// Raw interferograms need their own helper; without settings the plain interferogram
			// helper is used.
			if (_inputData != null && _inputData.settings != null && _inputData.settings.DisplayView == DisplayView.RawInterferogram)
				return new RawInterferogramTraceAnalysisHelper();
			return new InterferogramTraceAnalysisHelper();
		}

		protected override bool IsValidInputSpectrum(ISpectrum testedSpectrum, out string errorMessage)
		{
			if (testedSpectrum == null)
			{
				errorMessage = Error_Trace_is_null;
				return false;
			}
			if (testedSpectrum.Length <= 0)
			{
				errorMessage = Error_Trace_is_empty;
				return false;
			}
			if (testedSpectrum.Type != SpectrumType.Interferogram)
			{
				errorMessage = "Analyzed Trace is not an interferogram.";
				return false;
			}
			if (testedSpectrum.xValueFormat != ValueFormat.Array && testedSpectrum.xValueFormat != ValueFormat.MinMax)
			{
				errorMessage = Error_Trace_has_unknown_xAxisFormat;
				return false;
			}
			// Only Counts, NoUnit and Percent are accepted on the y axis, and only centimeters on
			// the x axis.
			if (!(testedSpectrum.yAxisUnit.Equals(new Counts())) && !(testedSpectrum.yAxisUnit.Equals(new NoUnit())) && !(testedSpectrum.yAxisUnit.Equals(new Percent())))
			{
				errorMessage = String.Format("interferogram data has invalid y-axis unit: {0:S}", testedSpectrum.yAxisUnit.ToString());
				return false;
			}
			if (!(testedSpectrum.xAxisUnit.Equals(new Centimeter())))
			{
				errorMessage = String.Format("interferogram data has invalid x-axis unit: {0:S}", testedSpectrum.xAxisUnit.ToString());
				return false;
			}
			errorMessage = String.Empty;
			return true;
		}

		protected List<ISpectrum> GetSpectrumToAnalyze(IAnalysisInputDataSet data, IAnalysisOptions options)
		{
			List<ISpectrum> spectrumToAnalyze = new List<ISpectrum>();

			for (uint i = 0; i < data.InterferogramTraces.Number; ++i)
			{
				ITraceData td = data.InterferogramTraces.GetTrace(i).data;

				if (!td.IsEmpty())
					spectrumToAnalyze.Add(td.GetSpectrum().Clone());
			}
			if (spectrumToAnalyze.Count == 0)
				spectrumToAnalyze.Add(null);

			return spectrumToAnalyze;
		}

		/// <summary>
		/// Forces the unit on the result to match the one displayed in FormMenuOptions.
		/// </summary>
		/// <param name="result">Analysis result to change unit of.</param>
		protected void SetUnitOfResultToDisplayedUnits(AnalysisResultBase result)
		{
			// Correct displayed units
			if (this._inputData.settings != null && this._inputData.settings.XAxisUnitIn(DisplayView.Spectrum) != null)
			{
				// Stays 0 when there is no active spectrum trace, which matters only for Raman
				// shift conversions.
				double wavelength = 0.0;
				if (_inputData.SpectrumTraces.ActiveTrace() != null)
				{
					ISpectrum spec = _inputData.SpectrumTraces.ActiveTrace().data.GetSpectrum();
					if (spec != null)
						wavelength = spec.ExcitationWavelengthRaman;
				}

				result.SetXAxisUnit(_inputData.settings.XAxisUnitIn(DisplayView.Spectrum), wavelength);
			}
		}
	}
}
