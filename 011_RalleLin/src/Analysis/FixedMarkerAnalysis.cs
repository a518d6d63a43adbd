using System;
using System.Drawing;

using RalleLin.Data;

namespace RalleLin.Analysis
{
	/// <summary>
	/// This analyzer uses the sensible default for options (i.e. ignoring the options completely) and analyzes spectra, interferograms, or raw interferograms.
	/// </summary>
	public class FixedMarkerAnalysis : AnalysisModeBase, ISpectrumAnalysis, IInterferogramAnalysis, IRawInterferogramAnalysis, IRawSpectrumAnalysis, IOscilloscopeSamplingAnalysis
	{
		/// <summary>
		/// Upper limit for the number of fixed markers.
		/// </summary>
		public readonly static int MAX_MARKER_NUM = 2048;


		public FixedMarkerAnalysis()
		{ }

		public override string Name {
			get { return "Fixed Marker Analysis"; }
		}

		public override Image Icon {
			get { return Resources.AddOneFixedMarker_24; }
		}

		public override String Description {
			get { return "Follows the intensity of a trace at a specified number of x-axis locations."; }
		}

		public override IAnalysisController NewController()
		{
			return new FixedMarkerAnalysisController(this);
		}

		/// <summary>
		/// The controller, result and options types here must match, since the analyzer casts the
		/// options to FixedMarkerAnalysisOptions.
		/// </summary>
		public override IAnalysisResult NewResult()
		{
			return new FixedMarkerData();
		}

		public override IAnalysisOptions NewOptions()
		{
			return new FixedMarkerAnalysisOptions();
		}
	}
}
