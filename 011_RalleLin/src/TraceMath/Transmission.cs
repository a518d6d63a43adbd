/*
 * Computes transmission as a percentage, 100 times the first term divided by the second, for both
 * scalar and trace operands of a binary spectroscopy operator. Scalar operands give a
 * percent-valued scalar result. Trace operands are handed to the math library, which writes the
 * ratio into a buffer whose data then becomes the operator output; the library's result is checked
 * for failure afterwards.
 */
namespace RalleLin.TraceMath
{
    public sealed class Transmission : BinaryOperatorForSpectroscopy
    {
        public Transmission() : base() { }
        public override string Name
        {
            get { return "Transmission"; }
        }

        public override string FullDescription()
        {
            return string.Format("100 * ({0:S} / {1:S})", FirstTerm.FullDescription(),SecondTerm.FullDescription());
        }

        protected override void DoMath(PhysicalValue firstArgument, PhysicalValue secondArgument)
        {
            PhysicalValue whole = firstArgument;
            // The second value is converted into the first value's unit, using the active trace's
            // excitation wavelength, so the ratio compares like units; for example 50 over 200
            // gives 100 * 50 / 200 = 25 percent.
            PhysicalValue part = firstArgument.unit.ConvertValueTo(secondArgument, GetExcitationWavelengthFromActiveTrace());
            m_scalarResult = new PhysicalValue(100.0 * whole.value / part.value, Unit.percent);
        }

        protected override void DoMath(Data.TraceDataWithArray firstArgument, Data.TraceDataWithArray secondArgument)
        {
            SelteTia.OperationResult result;           
            if (OutputIsFirstTerm())
            {
                // When the output is the first term, the library writes into a temporary clone,
                // the clone is copied to the output, and the using block then disposes the clone.
                using (Data.TraceDataWithArray result2 = firstArgument.Clone() as Data.TraceDataWithArray)
                {
                    result = MathLib.CalculateTransmissionSampleAndBackground(GetRawSpectrum(firstArgument), GetRawSpectrum(secondArgument), GetRawSpectrum(result2));
                    CopyDataToOutput(result2);
                }
            }
            else if (OutputIsSecondTerm())
            {               
                using (Data.TraceDataWithArray result2 = secondArgument.Clone() as Data.TraceDataWithArray)
                {
                    result = MathLib.CalculateTransmissionSampleAndBackground(GetRawSpectrum(firstArgument), GetRawSpectrum(secondArgument), GetRawSpectrum(result2));
                    CopyDataToOutput(result2);
                }
            }
            else
            {
                // Otherwise the first term's data is copied into the output first, and the library
                // writes straight into the output's raw spectrum.
                Data.TraceDataWithArray resultH = CopyDataToOutput(firstArgument) as Data.TraceDataWithArray;
                result = MathLib.CalculateTransmissionSampleAndBackground(GetRawSpectrum(firstArgument), GetRawSpectrum(secondArgument), GetRawSpectrum(resultH));
            }

            CheckResultForFailure(result);
        }
    }
}
