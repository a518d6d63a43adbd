using System;
using System.Collections.Generic;
using System.Data;


namespace RalleLin.Analysis
{
	/// <summary>
	/// Class used to handle run-time parameters for the analysis.
	/// </summary>
	internal sealed class ORRAnalysisOptions : AnalysisOptions
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ORRAnalysisOptions()
		{
			// The same name is set in every constructor so that all ORR options are labelled
			// alike.
			_name = "ORRAnalysis";
		}

		/// <summary>
		/// Constructor based on a given controller.
		/// </summary>
		/// <param name="controller">Controller of the analysis.</param>
		public ORRAnalysisOptions(IAnalysisController controller)
			: base(controller)
		{
			_name = "ORRAnalysis";
		}

		public override double ExcitationWavelength {
			// No excitation wavelength is taken from ORR options; 0 is always returned.
			get { return 0.0; }
		}

		/// <summary>
		/// Constructor based on a given dictionary.
		/// </summary>
		/// <param name="parameters">Dictionary of all run-time parameters used in the analysis.</param>
		public ORRAnalysisOptions(Dictionary<String, PhysicalValue> parameters)
			: base(parameters)
		{
			_name = "ORRAnalysis";
		}

		public override IAnalysisOptions Clone()
		{
			// The clone is built from the same _parameters dictionary.
			return new ORRAnalysisOptions(_parameters);
		}

		public override HashSet<string> ListAllParameters()
		{
			// Only the data view is a parameter.
			return new HashSet<String>() { FTSAnalysisOptions.DataView };
		}
	}
}
