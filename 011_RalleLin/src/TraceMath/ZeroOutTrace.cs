/*
 * Sets the samples of an array trace to zero within a region of the x axis. The region is
 * converted to the trace's x unit and then to padded sample indices clamped to the last element.
 * The region used is recorded in the input's x unit for descriptions, and the math library zeroes
 * that stretch of the output, a fresh copy of the input.
 */
namespace RalleLin.TraceMath
{
    using System;
    using SelteTia;

    public sealed class ZeroOutTrace : UnaryOperatorOnXAxisRegion
    {
        public ZeroOutTrace(XAxisRange range) : base(range) { }

        public override string Name
        {
            get { return "Zero Out Trace"; }
        }

        public override bool IsFunction
        {
            get
            {
                return false;
            }
        }

        public override bool IsScalar
        {
            get
            {
                return false;
            }
        }

        protected override void CheckParameters()
        {
            base.CheckParameters();
            if (input.IsFunction)
                throw new CalculationFailureException("Cannot zero out a function Trace.");
            if(input.IsScalar)
                throw new CalculationFailureException("Cannot zero out a scalar value.");		
		}

        protected override void DoMathWithArrayInput()
        {
            SpectrumStruct spectrum = GetOutputSpectrum();
            // Called before excitationWavelength_nm is read for the unit conversion below.
            spectrum.TransferSetting_RamanExcitation();
            XAxisRange realRegion = GetLimitsInUnitOfTrace((Unit)spectrum.XAxisUnit, spectrum.excitationWavelength_nm);
            XAxisRange indexRange = GetLimitInIndexIntoTrace(spectrum, realRegion);
            Unit xAxisUnit = input.GetData().GetXAxisUnit();
            RegionUsedInLastCalculation = xAxisUnit.ConvertValueTo(realRegion, input.GetData().ExcitationWavelengthRaman);

            // Both indices are capped at the last element: with length 100 and a padded high index
            // of 100, highIndex becomes 99.
            uint lowIndex = (uint) Math.Min(indexRange.Low, spectrum.Length - 1);
            uint highIndex = (uint) Math.Min(indexRange.High, spectrum.Length - 1);
            
            if (highIndex >= spectrum.Length || lowIndex >= spectrum.Length)
                throw new CalculationFailureException("Zero out failed, one of the indices is out of bounds.");

            if (MathLib.ZeroOutSpectrum(spectrum, lowIndex, highIndex).Failure)
                throw new CalculationFailureException("Failed to zero out a portion of the given trace.");
        }
    }
}
