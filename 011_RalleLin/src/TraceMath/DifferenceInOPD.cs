/*
 * Combines two array traces through the library's DifferenceInOPD routine, with an optional FFT
 * step chosen at construction. The second trace is cloned and converted into the first trace's x
 * and y units, the result is written into a new spectrum of the first trace's length, and that
 * spectrum is copied into the output; temporaries are disposed by using blocks.
 */
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class DifferenceInOPD : BinaryOperatorOnISpectrum
    {
        private bool calculateFFT;

        public DifferenceInOPD(bool calculateFFT)
        {
            this.calculateFFT = calculateFFT;
        }

        public override bool IsFunction
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "Difference In OPD"; }
        }

        public override string FullDescription()
        {
            return string.Format("DifferenceInOPD({0:S} and {1:S})",
                FirstTerm.FullDescription(), SecondTerm.FullDescription());
        }

        public override string CompactDescription()
        {
            return string.Format("{0:S}({1:S}, {2:S})",
                 this.Name, FirstTerm.CompactDescription(), SecondTerm.CompactDescription());
        }

        public override string ParsableString()
        {
            return string.Format("{0:S}({1:S}, {2:S})",
                this.Name, FirstTerm.ParsableString(), SecondTerm.ParsableString());
        }

        protected override void CheckParameters()
        {
            base.CheckParameters();
            if (this.OutputIsFirstTerm() || this.OutputIsSecondTerm())
            {
                throw new CalculationFailureException("Cannot calculate " + this.Name + " when the output is same trace as one of the inputs.");
            }
        }

        private static SpectrumBase GetSecondArgumentInSameUnitsAsFirst(ISpectrum firstArgument, TraceDataWithArray secondArgument)
        {
            SpectrumBase spectrum = secondArgument.GetSpectrum() as SpectrumBase;
            // The clone is made before the unit check, so the caller always gets its own copy and
            // disposing it never touches the second argument's spectrum.
            SpectrumBase spect2 = spectrum.Clone() as SpectrumBase;
            if (spectrum.xAxisUnit == firstArgument.xAxisUnit && spectrum.yAxisUnit == firstArgument.yAxisUnit)
                return spect2;
            // Both conversions run when either unit differs.
            spect2.ConvertTo(firstArgument.xAxisUnit);
            spect2.ConvertTo(firstArgument.yAxisUnit);
            return spect2;
        }

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            SpectrumBase ft1 = firstArgument.GetSpectrum() as SpectrumBase;
            using (SpectrumBase ft2 = DifferenceInOPD.GetSecondArgumentInSameUnitsAsFirst(ft1, secondArgument))
            {
                // Buffer for the result, sized like the first argument.
                using (SpectrumBase difftrace = new FTSpectrum(ft1.Length, false, false))
                {
                    OperationResult result = MathLib.DifferenceInOPD(difftrace.ViewData(), ft1.ViewData(), ft2.ViewData(), this.calculateFFT);
                    this.CheckResultForFailure(result);
                    // The result is wrapped in a temporary trace so CopyDataToOutput can take it
                    // like any other trace data.
                    using (TraceDataWithArray output = TraceDataWithArray.CreateWithCopyOfSpectrum(difftrace))
                    {
                        this.CopyDataToOutput(output);
                    }
                }
            }
        }
    }
}
