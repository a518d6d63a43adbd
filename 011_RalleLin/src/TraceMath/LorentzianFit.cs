/*
 * Fits a Lorentzian over the region given at construction and outputs the fitted curve as a
 * function trace in the input data's units.
 */
using RalleLin.Data;
using RalleLin.MathFunctions;

namespace RalleLin.TraceMath
{
	public sealed class LorentzianFit : CurveFit
	{
		public LorentzianFit(XAxisRange range)
			: base(range)
		{ }

		public override string Name
		{
			get
			{
				return "LorentziaFit";
			}
		}

		protected override IModelFunction GetModelFunction()
		{
			return new ModelFunction_Lorentzian();
		}

		protected override void CopyResultToOutput(IModelFunction fittedFunction, Unit xAxisUnit, Unit yAxisUnit)
		{
			// Expects the fit result to be the Lorentzian model made by GetModelFunction; any
			// other type makes the as-cast null.
			TraceDataFunction output = new TraceDataFunction((fittedFunction as ModelFunction_Lorentzian).GenerateFunction());
			output.ReinterpretXAxisUnit(xAxisUnit);
			output.ReinterpretYAxisUnit(yAxisUnit);
			this.CopyDataToOutput(output);
		}
	}
}
