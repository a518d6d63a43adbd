/*
 * Analysis mode for ORR analysis, registered only as an ISpectrumAnalysis. It gives a name, icon
 * and description, and creates a new controller, result or options object on each request.
 */
using System;
using System.Drawing;

namespace RalleLin.Analysis
{
	/// <summary>
	/// ORRAnalysis class performs ORR analysis of the current spectrum.
	/// </summary>
	public class ORRAnalysis : AnalysisModeBase, ISpectrumAnalysis
	{
		public ORRAnalysis()
		{ }

		public override string Name {
			get { return "ORR Analysis"; }
		}

		public override Image Icon {
			get { return Resources.ORR_24; }
		}

		public override String Description
		{
			get { return "Perform ORR analysis of the current spectrum."; }
		}

		public override IAnalysisController NewController()
		{
			// The controller receives this mode object.
			return new ORRAnalysisController(this);
		}

		public override IAnalysisResult NewResult()
		{
			return new ORRData();
		}

		public override IAnalysisOptions NewOptions()
		{
			return new ORRAnalysisOptions();
		}
	}
}
