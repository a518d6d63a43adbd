/*
 * Base for unary operators that act on a stretch of the x axis. The user's region is brought into
 * the trace's x unit, then into sample indices, and the region actually used is remembered for
 * descriptions. GetLimitsInUnitOfTrace may write back into Region itself, so a unitless region
 * takes on the trace's unit after the first calculation.
 */
namespace RalleLin.TraceMath
{
    using Formatting;
    using System;

    public abstract class UnaryOperatorOnXAxisRegion : UnaryOperator
    {
        protected UnaryOperatorOnXAxisRegion(XAxisRange range)
            : base()
        {
            Region = range;
            // Both start equal, so the description helpers work before any calculation has run.
            RegionUsedInLastCalculation = range;
        }        

        public XAxisRange Region { get; set; }

        protected XAxisRange RegionUsedInLastCalculation { get; set; }

        protected Unit DisplayedXAxisUnit { get; set; }

        protected override void CheckParameters()
        {
            base.CheckParameters();
            if (Region.IsEmpty)                
                throw new CalculationFailureException("Sorry, but an error has occurred, " + Name + " failed,  the operation region is empty.");
        }

        private static string RemoveMediaFromUnitString(string unitString)
        {
            // Strips the medium markers "(vac)" and "(air)" from formatted unit text.
            return unitString.Replace("(vac)", string.Empty).Replace("(air)", string.Empty);
        }

        protected string RegionAsParsableString()
        {
            const int ROW = 0;
            string[,] LimitsWithUnitInSeparateMatrix;

            // A unitless region has no unit column, so column 0 of rows 0 and 1 holds the low and
            // high numbers; otherwise column 1 of each row holds that limit's unit, giving "low
            // unit, high unit".
            if (Unit.IsNoUnit(RegionUsedInLastCalculation.Unit))
            {
                LimitsWithUnitInSeparateMatrix = NumberFormat.FormatValuesSeparateUnit(new double[] { RegionUsedInLastCalculation.Low, RegionUsedInLastCalculation.High }, RegionUsedInLastCalculation.Unit);
                return LimitsWithUnitInSeparateMatrix[ROW, 0] + ", " + RemoveMediaFromUnitString(LimitsWithUnitInSeparateMatrix[ROW + 1, 0]);
            }

            LimitsWithUnitInSeparateMatrix = NumberFormat.FormatValuesSeparateUnit(new double[] { RegionUsedInLastCalculation.Low, RegionUsedInLastCalculation.High }, RegionUsedInLastCalculation.Unit);
            return LimitsWithUnitInSeparateMatrix[ROW, 0] + " " + RemoveMediaFromUnitString(LimitsWithUnitInSeparateMatrix[ROW, 1]) + ", " + LimitsWithUnitInSeparateMatrix[ROW + 1, 0] + " " + RemoveMediaFromUnitString(LimitsWithUnitInSeparateMatrix[ROW + 1, 1]);
        }

        protected override void DoMathWithScalarInput()
        {
            // Should never be reached since check parameters fails
        }

        protected XAxisRange GetLimitsInUnitOfTrace(Unit spectrumXAxisUnit, double excitationWavelength)
        {
            // A region without a unit is adopted in the trace's unit and stored back into Region.
            // Centimetre limits paired with a spectrum x unit, or the reverse pairing, are
            // reinterpreted through the excitation wavelength before the final conversion.
            if (Unit.IsNoUnit(Region.Unit) || Region.Unit == null)
                Region = new XAxisRange(Region.Low, Region.High, spectrumXAxisUnit);

            if (UnitProperties.IsLegalSpectrumXaxisUnit(spectrumXAxisUnit) && Region.Unit == Unit.cm)
            {
                Region = UnitConversions.ReinterpretAsWavelength(Region, excitationWavelength);
            }
            else if (UnitProperties.IsLegalSpectrumXaxisUnit(Region.Unit) && spectrumXAxisUnit == Unit.cm)
            {
                Region = UnitConversions.ReinterpretAsLength(Region, excitationWavelength);
            }

            // Raman shift limits are relabelled with the trace's unit without numeric conversion,
            // and that relabelled region is stored back.
            if (Region.Unit == Unit.ramanShiftWavenumber)
            {
                Region = new XAxisRange(Region.Low, Region.High, spectrumXAxisUnit);
                return Region;
            }
            return spectrumXAxisUnit.ConvertValueTo(Region, excitationWavelength);
        }

        protected static XAxisRange GetLimitInIndexIntoTrace(SelteTia.SpectrumStruct spectrum, XAxisRange rangeInUnitsOfSpectrum)
        {
            // Only the high index is padded, by BOUND_ADD, and it is capped at the spectrum
            // length. With length 100, a high limit at index 40 gives 42, and one at index 99
            // gives min(101, 100) = 100.
            const int BOUND_ADD = 2;
            double low = spectrum.GetIndexAtX(rangeInUnitsOfSpectrum.Low);
            double high = Math.Min(BOUND_ADD + spectrum.GetIndexAtX(rangeInUnitsOfSpectrum.High), spectrum.Length);
            return new XAxisRange(low, high, Unit.noUnit);
        }
    }
}
