/*
 * Analysis mode for free-space detector signals. It supplies a display name, icon and description,
 * and creates a detector-signal controller, result and options object when asked.
 */
using System;
using System.Drawing;

namespace RalleLin.Analysis
{
	/// <summary>
	/// Apart from its base class, it declares none of the analysis-kind interfaces, such as
	/// ISpectrumAnalysis, that other modes add.
	/// </summary>
	public class FreeSpaceDetectorSignalAnalysis: AnalysisModeBase
	{
		public FreeSpaceDetectorSignalAnalysis()
		{ }

		public override string Name
		{
			get { return "Free Space Signal Analysis"; }
		}

		public override Image Icon {
			get { return Resources.AlignmentFreeSpace; }
		}

		public override String Description
		{
			get { return "Analyzes the Amount of Incoming Light onto the Detectors"; }
		}

		/// <summary>
		/// The new controller receives this mode object.
		/// </summary>
		public override IAnalysisController NewController()
		{
			return new DetectorSignalAnalysisController(this);
		}

		public override IAnalysisResult NewResult()
		{
			return new DetectorSignalData();
		}

		public override IAnalysisOptions NewOptions()
		{
			return new DetectorSignalAnalysisOptions();
		}
	}
}
