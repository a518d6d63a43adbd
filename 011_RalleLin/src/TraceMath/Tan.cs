/*
 * Applies the tangent to a scalar, a function trace or an array trace, and treats every result as
 * unitless.
 */
using DortaTo;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    using SelteTia;
    using System;

    /// <summary>
    /// Math Operator implementing the tangent function of the trace or a scalar.
    /// </summary>
    public sealed class Tan : UnaryOperator
    {
        #region Construction
        public Tan()
            : base()
        {
        }
        #endregion Construction

        #region Accessors
        public override string Name
        {
            get { return "Tan"; }
        }
        #endregion Accessors

        #region Methods

        /// <summary>
        /// The numeric value goes to Math.Tan as radians whatever its unit, and the result's unit
        /// becomes NoUnit.
        /// </summary>
        protected override void DoMathWithScalarInput()
        {
            PhysicalValue inputValue = (PhysicalValue)input.GetValue();

            double result = Math.Tan(inputValue.value);

            this.m_scalarResult = new PhysicalValue(result, new NoUnit());
        }

        /// <summary>
        /// Wraps the displayed function of the prepared output in a tangent expression, then
        /// reinterprets the Y axis as unitless; the values themselves are not converted.
        /// </summary>
        protected override void DoMathWithFunctionInput()
        {
            TraceDataFunction temp = PrepareOutputFunction();

            temp.SetFunction(new DortaTo.Tan(temp.GetDisplayedFunction()));
            temp.ReinterpretYAxisUnit(new NoUnit());
        }

        protected override void DoMathWithArrayInput()
        {
            SpectrumStruct outputSpec = GetOutputSpectrum();

            // The library computes the tangent on the output spectrum supplied by the base;
            // CheckResultForFailure raises any failed result.
            OperationResult result = MathLib.SpectrumUnaryMath(outputSpec, SpectrumMathOperator.SPECTRUM_TANGENS);

            CheckResultForFailure(result);
        }

        #endregion
    }
}
