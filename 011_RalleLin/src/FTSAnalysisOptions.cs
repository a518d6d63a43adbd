/*
 * Shared string keys for looking up run-time analysis parameters in option dictionaries. Each
 * key's text equals its field name, so options classes and analyzers use the same spelling.
 */
using System;
using System.Data;


namespace RalleLin
{
	namespace Analysis
	{
		public static class FTSAnalysisOptions
		{
			/* Tables of all parameters and their current value. */
			static public readonly String XMin = "XMin";
			static public readonly String XMax = "XMax";
			static public readonly String ExcitationWavelength = "ExcitationWavelength";

			static public readonly String YMin = "YMin";
			static public readonly String YMax = "YMax";

			static public readonly String TraceIndex = "TraceIndex";
			
			static public readonly String Threshold = "Threshold";
			static public readonly String MinStrength = "MinStrength";
			static public readonly String MaxNumber = "MaxNumber";
			/// <summary>
			/// FixedMarkerAnalyzer treats a rounded value of 1 under this key as the spectrum view
			/// and any other value as the interferogram view. If the key is missing, it uses the
			/// spectrum view.
			/// </summary>
			static public readonly String DataView = "DataView";

			static public readonly String Average = "Average";
			static public readonly String DecimalsDisplayed = "DecimalsDisplayed";

			/// <summary>
			/// The fixed-marker options list this key, together with DataView, as their only
			/// parameters.
			/// </summary>
			static public readonly String Positions = "Positions";
			static public readonly String DisplayAnalysisRegion = "DisplayAnalysisRegion";
			static public readonly String FillAnalysisRegion = "FillAnalysisRegion";

			static public readonly String DisplayPositionPoints = "DisplayPositionPoints";
			static public readonly String DisplayPositionLines = "DisplayPositionLines";
			static public readonly String DisplayedOptionsColor = "DisplayedOptionsColor";

			static public readonly String DisplayFunctionComponents = "DisplayFunctionComponents";
			static public readonly String DisplayedColor2 = "DisplayedColor2";
			static public readonly String DisplayedColor1 = "DisplayedColor1";
		}
	}
}
