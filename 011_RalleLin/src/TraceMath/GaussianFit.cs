/*
 * Fits a Gaussian over the region given at construction and outputs the fitted curve as a function
 * trace in the input data's units.
 */
using RalleLin.Data;
using RalleLin.MathFunctions;

namespace RalleLin.TraceMath
{
	public sealed class GaussianFit : CurveFit
	{
		public GaussianFit(XAxisRange range)
			: base(range)
		{ }

		public override string Name
		{
			get
			{
				return "GaussianFit";
			}
		}

		protected override IModelFunction GetModelFunction()
		{
			return new ModelFunction_Gaussian();
		}

		protected override void CopyResultToOutput(IModelFunction fittedFunction, Unit xAxisUnit, Unit yAxisUnit)
		{
			// Expects the fit result to be the Gaussian model made by GetModelFunction; any other
			// type makes the as-cast null.
			TraceDataFunction output = new TraceDataFunction((fittedFunction as ModelFunction_Gaussian).GenerateFunction());
			output.ReinterpretXAxisUnit(xAxisUnit);
			output.ReinterpretYAxisUnit(yAxisUnit);
			this.CopyDataToOutput(output);
		}
	}
}
