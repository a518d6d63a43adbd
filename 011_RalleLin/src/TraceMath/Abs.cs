/*
 * Computes the absolute value of a trace operand and keeps its unit. It handles three input kinds:
 * a single physical value, a displayed function, or an array spectrum.
 */
using RalleLin.Data;
using System;
using DortaTo;

namespace RalleLin.TraceMath
{
    public sealed class Abs : UnaryOperator
    {
        public Abs()
            : base()
        {
        }

        public override string Name
        {
            get { return "Abs"; }
        }

        protected override void DoMathWithScalarInput()
        {
            PhysicalValue pv = (PhysicalValue)input.GetValue();
            // Only the magnitude changes. For example, -3.2 in some unit becomes 3.2 in the same
            // unit.
            m_scalarResult = new PhysicalValue(Math.Abs(pv.value), pv.unit);
        }

        protected override void DoMathWithFunctionInput()
        {
            TraceDataFunction outputFunctionData = PrepareOutputFunction();
            outputFunctionData.SetFunction(new DortaTo.Abs(outputFunctionData.GetDisplayedFunction()));
        }

        protected override void DoMathWithArrayInput()
        {
            var result = MathLib.SpectrumUnaryMath(GetOutputSpectrum(), SelteTia.SpectrumMathOperator.ABS);
            CheckResultForFailure(result);
        }
    }
}
