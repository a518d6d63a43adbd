/*
 * Joins two array spectra into one output spectrum. DoMath converts a clone of the second spectrum
 * to the first's x and y units and allocates an output of the first's instrument type, sized for
 * both spectra's points. MathLib.StitchSpectra merges them with the chosen overlap handling, and
 * the result is copied into the operation's output. The reported x range is the union of both
 * terms' ranges. CheckParameters refuses an output that is also one of the inputs.
 */
using System;

using SelteTia;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class Stitch : BinaryOperatorOnISpectrum
    {
        public Stitch() 
            : base()
        { 
        }

        public override bool IsFunction { get { return false; } }

        public override XAxisRange XRange
        {
            get
            {
                // Excitation comes from the second term when it has data, otherwise from the
                // first, and otherwise stays 0.0. In this getter it is used only to combine ranges
                // given in different units.
                double excitation = 0.0;
                if (this.FirstTerm.GetData() != null)
                {
                    excitation = this.FirstTerm.GetData().ExcitationWavelengthRaman;
                }
                if (this.SecondTerm.GetData() != null)
                {
                    excitation = this.SecondTerm.GetData().ExcitationWavelengthRaman;
                }

                return this.FirstTerm.XRange.UnionWith(this.SecondTerm.XRange, excitation);
            }
        }

        public override string Name { get { return "Stitch"; } }

        public override string FullDescription()
        {
            // The full form joins the two descriptions with "and", while the compact and parsable
            // forms use a comma, as in Stitch(A, B).
            return String.Format("{0:S}({1:S} and {2:S})", Name, FirstTerm.FullDescription(), SecondTerm.FullDescription());
        }

        public override string CompactDescription()
        {
            return String.Format("{0:S}({1:S}, {2:S})", Name, FirstTerm.CompactDescription(), SecondTerm.CompactDescription()); 
        }

        public override string ParsableString()
        {
            return String.Format("{0:S}({1:S}, {2:S})", Name, FirstTerm.ParsableString(), SecondTerm.ParsableString());
        }

        public OverlappingRegionOption OverlapRegionOption { get; set; }

        /// <summary>
        /// The integer value of the chosen option is what reaches MathLib.StitchSpectra.
        /// </summary>
        public enum OverlappingRegionOption { KeepOriginals = 0, AverageValues = 1 };

        protected override void CheckParameters()
        {
            base.CheckParameters();

            if (this.OutputIsFirstTerm() || this.OutputIsSecondTerm())
            {
                throw new CalculationFailureException("Cannot calculate " + this.Name + " when the output is same trace as one of the inputs.");
            }
        }

        protected override void CheckXAxisRangesOfTerms()
        {
            //nop. Stitch Allows other units and overlap.
        }


        /// <summary>
        /// Both locals hold the second argument, despite their names: its spectrum and a clone of
        /// it. Only the clone is converted, and only when its x or y unit differs from the first
        /// argument's. When that happens, both units are converted. The caller receives the clone
        /// and disposes it.
        /// </summary>
        private static SpectrumBase GetSecondArgumentInSameUnitsAsFirst(ISpectrum firstArgument, TraceDataWithArray secondArgument)
        {
            SpectrumBase firstSpectrum = secondArgument.GetSpectrum() as SpectrumBase;
            SpectrumBase firstSpectrumInFirstSpectrumFormat = firstSpectrum.Clone() as SpectrumBase;

            if (firstSpectrum.xAxisUnit != firstArgument.xAxisUnit || firstSpectrum.yAxisUnit != firstArgument.yAxisUnit)
            {
                firstSpectrumInFirstSpectrumFormat.ConvertTo(firstArgument.xAxisUnit);
                firstSpectrumInFirstSpectrumFormat.ConvertTo(firstArgument.yAxisUnit);
            }
            return firstSpectrumInFirstSpectrumFormat;
        }

        private static SpectrumBase CreateOuputSpectrum(uint length, InstrumentType instrumentType)
        {
            // CCD and FT instruments get their own spectrum classes, and any other type gets a
            // plain SpectrumBase built with the same arguments.
            if (instrumentType == InstrumentType.CCD)
            {
                return new CCDSpectrum(length, true, false);
            }
            else if (instrumentType == InstrumentType.FT)
            {
                return new FTSpectrum(length, true, false);
            }

            return new SpectrumBase(length, true, false);
        }

        protected override void DoMath(TraceDataWithArray firstArgument, TraceDataWithArray secondArgument)
        {
            SpectrumBase firstSpectrum = firstArgument.GetSpectrum() as SpectrumBase;
            using (SpectrumBase secondSpectrum = GetSecondArgumentInSameUnitsAsFirst(firstSpectrum, secondArgument))
            {
                // The output is sized to the sum of both lengths, so 500 and 300 points give 800.
                using (SpectrumBase output = CreateOuputSpectrum(firstSpectrum.Length + secondSpectrum.Length, (InstrumentType)firstSpectrum.ViewData().instrumentType))
                {
                    OperationResult result = MathLib.StitchSpectra(output.ViewData(), firstSpectrum.ViewData(), secondSpectrum.ViewData(), (int)this.OverlapRegionOption);
                    CheckResultForFailure(result);

                    // The result is wrapped in a temporary array trace for CopyDataToOutput. That
                    // trace, the output spectrum and the converted clone are all disposed when
                    // their using blocks end.
                    using (TraceDataWithArray outputArray = TraceDataWithArray.CreateWithCopyOfSpectrum(output))
                    {
                        this.CopyDataToOutput(outputArray);
                    }
                }
            }
        }
    }
        
}
