/*
 * Takes the square root of a trace as a scalar, a function or an array. The scalar branch uses
 * Math.Sqrt, which gives NaN for a negative value, and the function branch wraps the displayed
 * function in a DortaTo.Sqrt node. Both of these branches set the unit to NoUnit. Arrays go
 * through MathLib with the Root operator.
 */
using System;

using SelteTia;

using DortaTo;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class SquareRoot : UnaryOperator
    {
        public SquareRoot()
            : base()
        {
        }

        public override string Name { get { return "Sqrt"; } }

        public override string FullDescription()
        {
            // Invariant culture keeps the text the same in every locale: the phrase "the square
            // root of" followed by the input's full description.
            return  String.Format(System.Globalization.CultureInfo.InvariantCulture, "the square root of {0:S}", this.input.FullDescription());
        }

        protected override void DoMathWithScalarInput()
        {
            PhysicalValue argumentValue = (PhysicalValue)this.input.GetValue();
            this.m_scalarResult = new PhysicalValue(Math.Sqrt(argumentValue.value), new NoUnit());
        }

        protected override void DoMathWithFunctionInput()
        {
            TraceDataFunction output = this.PrepareOutputFunction();
            output.SetFunction(new DortaTo.Sqrt(output.GetDisplayedFunction()));
            output.ReinterpretYAxisUnit(new NoUnit());
        }

        protected override void DoMathWithArrayInput()
        {
            SpectrumStruct output = this.GetOutputSpectrum();
            OperationResult result = MathLib.SpectrumUnaryMath(output, SpectrumMathOperator.Root);
            CheckResultForFailure(result);
        }

    }
}
