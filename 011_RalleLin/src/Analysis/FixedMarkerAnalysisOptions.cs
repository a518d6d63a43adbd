/*
 * Options for the fixed-marker analysis, which can be built empty, from a controller or from a
 * parameter dictionary. They list only the DataView and Positions keys and report an excitation
 * wavelength of zero, whatever parameters they hold.
 */
using System.Collections.Generic;
using System.Data;


namespace RalleLin.Analysis
{
	internal sealed class FixedMarkerAnalysisOptions : AnalysisOptions 
	{
		public FixedMarkerAnalysisOptions()
		{ }

		public FixedMarkerAnalysisOptions(IAnalysisController controller)
			: base(controller)
		{ }

		public FixedMarkerAnalysisOptions(Dictionary<string, PhysicalValue> p)
			: base(p)
		{ }

		public override IAnalysisOptions Clone()
		{
			// The clone is built from this object's parameter dictionary through the dictionary
			// constructor.
			return new FixedMarkerAnalysisOptions(_parameters);
		}

		public override double ExcitationWavelength {
			get { return 0.0; }
		}



		public override HashSet<string> ListAllParameters()
		{
			return new HashSet<string>() { FTSAnalysisOptions.DataView, FTSAnalysisOptions.Positions };
		}
	}
}
