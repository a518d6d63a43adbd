/*
 * Base for operators that fit a model function to an array trace over a chosen x-axis region and
 * output the fitted function; subclasses supply the model and turn the fit result into output.
 */
using RalleLin.Data;
using RalleLin.MathFunctions;

namespace RalleLin.TraceMath
{
	public abstract class CurveFit : UnaryOperatorOnISpectrum, IFunctionOutputOperation
	{
		protected abstract IModelFunction GetModelFunction();
		protected abstract void CopyResultToOutput(IModelFunction fittedFunction, Unit xAxisUnit, Unit yAxisUnit);

		protected CurveFit(XAxisRange range)
		{
			this.Region = range;
		}

		public XAxisRange Region { get; set; }

		/// <summary>
		/// The fit yields a function, so the other output kinds listed here are reported false.
		/// </summary>
		public override bool IsFunction
		{
			get { return true; }
		}

		public override bool IsSpectrum
		{
			get { return false; }
		}

		public override bool IsInterferogram
		{
			get { return false; }
		}

		public override bool IsRawSpectrum
		{
			get { return false; }
		}

		public override bool IsRawInterferogram
		{
			get { return false; }
		}

		public override bool IsScalar
		{
			get { return false; }
		}

		protected override void DoMathWithArrayInput()
		{
			// A fresh FunctionFit and model are made on each calculation, so changes to Region or
			// to subclass settings take effect on the next run.
			FunctionFit functionFit = new FunctionFit(); 
			functionFit.SetModelFunction(this.GetModelFunction());
			SpectrumBase arrayInput = this.GetSpectrum(this.GetInputAsArray());
			FunctionFitResult fitResult = functionFit.DoFit(arrayInput, this.Region);
			// The input's units are passed on so the fitted function keeps the x and y units of
			// the data it was fitted to.
			this.CopyResultToOutput(fitResult.Result, arrayInput.xAxisUnit, arrayInput.yAxisUnit);
		}
	}
}
