/*
 * Takes the sine of a trace in three forms. A scalar uses Math.Sin on its value in radians, and a
 * function has its displayed function wrapped in a DortaTo.Sin node. An array goes through
 * MathLib's unary Sin. Scalar and function results replace the input unit with NoUnit, and array
 * failures are raised by CheckResultForFailure.
 */
using System;

using SelteTia;

using DortaTo;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class Sin : UnaryOperator
    {
        public Sin()
            : base()
        {
        }

        public override string Name { get { return "Sin"; } }

        protected override void DoMathWithScalarInput()
        {
            PhysicalValue argumentValue = (PhysicalValue)this.input.GetValue();
            this.m_scalarResult = new PhysicalValue(((Func<double, double>)Math.Sin)(argumentValue.value), new NoUnit());
        }

        protected override void DoMathWithFunctionInput()
        {
            TraceDataFunction output = this.PrepareOutputFunction();
            output.SetFunction(new DortaTo.Sin(output.GetDisplayedFunction()));
            output.ReinterpretYAxisUnit(new NoUnit());
        }

        protected override void DoMathWithArrayInput()
        {
            SpectrumStruct output = this.GetOutputSpectrum();
            OperationResult result = MathLib.SpectrumUnaryMath(output, SpectrumMathOperator.Sin);
            CheckResultForFailure(result);
        }
    }    
}
