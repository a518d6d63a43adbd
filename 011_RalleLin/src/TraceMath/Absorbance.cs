/*
 * Computes absorbance as minus the base-10 log of the ratio of two operands. It works either on
 * two physical values or on two array spectra, which are passed to a shared library routine.
 */
using System;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class Absorbance : BinaryOperatorForSpectroscopy
    {
        public Absorbance()
            : base()
        {
        }

        public override string Name
        {
            get { return "Absorbance"; }
        }

        public override string FullDescription()
        {
            return string.Format("-Log10({0:S} / {1:S})", FirstTerm.FullDescription(), SecondTerm.FullDescription());
        }

        protected override void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
        {
            PhysicalValue newFirstArg = firstArgument;
            // The second value is converted into the first value's unit, using the active trace's
            // excitation wavelength, so the ratio below compares like with like.
            PhysicalValue newSecondArg = firstArgument.unit.ConvertValueTo(secondArgument, GetExcitationWavelengthFromActiveTrace());
            // Example: 1 over 10 gives -log10(0.1) = 1. The ratio is unitless, hence noUnit.
            double result = -Math.Log10(newFirstArg.value / newSecondArg.value);
            m_scalarResult = new PhysicalValue(result, Unit.noUnit);
        }

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            SelteTia.OperationResult result;

            // When the output trace is one of the inputs, the routine writes into a clone of that
            // input, so both inputs are read unchanged. The clone is then copied to the output and
            // disposed.
            if (OutputIsFirstTerm())
            {
                using (TraceDataWithArray firstArgClone = firstArgument.Clone() as TraceDataWithArray)
                {
                    result = MathLib.CalculateAbsorbanceSampleAndBackground(GetRawSpectrum(firstArgument), GetRawSpectrum(secondArgument), GetRawSpectrum(firstArgClone));
                    CopyDataToOutput(firstArgClone);
                }
            }
            else if (OutputIsSecondTerm())
            {
                using (TraceDataWithArray secondArgClone = secondArgument.Clone() as TraceDataWithArray)
                {
                    result = MathLib.CalculateAbsorbanceSampleAndBackground(GetRawSpectrum(firstArgument), GetRawSpectrum(secondArgument), GetRawSpectrum(secondArgClone));
                    CopyDataToOutput(secondArgClone);
                }
            }
            else
            {
                // Otherwise the first argument is copied into the output, and the output's
                // spectrum then receives the result.
                TraceDataWithArray outputData = CopyDataToOutput(firstArgument) as TraceDataWithArray;
                result = MathLib.CalculateAbsorbanceSampleAndBackground(GetRawSpectrum(firstArgument), GetRawSpectrum(secondArgument), GetRawSpectrum(outputData));
            }

            CheckResultForFailure(result);
        }
    }
}
