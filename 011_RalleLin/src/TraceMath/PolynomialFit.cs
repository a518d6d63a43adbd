/*
 * Fits a polynomial of settable order over the region given at construction and outputs it as a
 * function trace in the input data's units.
 */
using RalleLin.Data;
using RalleLin.MathFunctions;

namespace RalleLin.TraceMath
{
	public sealed class PolynomialFit : CurveFit
	{
		public PolynomialFit(XAxisRange range, uint orderOfPolynomial)
			: base(range)
		{
			this.PolynomialOrder = orderOfPolynomial;
		}

		public uint PolynomialOrder { get; set; }
		
		public override string Name 
		{ 
			get 
			{
				return "PolynomialFit";
			} 
		}

		protected override IModelFunction GetModelFunction()
		{
			// Read on each fit, so changing PolynomialOrder affects the next calculation; the
			// value is cast to int for the model.
			return new ModelFunction_Polynomial((int)this.PolynomialOrder);
		}

		protected override void CopyResultToOutput(IModelFunction fittedFunction, Unit xAxisUnit, Unit yAxisUnit)
		{
			TraceDataFunction output = new TraceDataFunction((fittedFunction as ModelFunction_Polynomial).GenerateFunction());
			output.ReinterpretXAxisUnit(xAxisUnit);
			output.ReinterpretYAxisUnit(yAxisUnit);
			this.CopyDataToOutput(output);
		}
	}
}
