using System;
using SelteTia;
using System.Diagnostics;

namespace RalleLin.Data
{
    /// <summary>
    /// This type represents oscilloscope sampled data in the OSA software as a trace. The type has its name
    /// by the type of ITraceData stored inside. The oscilloscope sampling is one type of raw data that can be
    /// obtained by the detector
    /// </summary>
    public class TraceData_OscilloscopeSampling : TraceDataWithArray
    {
        protected Unit displayedYAxisUnit;

        private void Initialize(uint length, bool addX)
        {
            SetupSpectrum(length, addX);

            SetXAxisUnit(new Second());
            // The Y data are stored in counts; percent is applied later through ScaleFactor and
            // Offset.
            SetYAxisUnit(new Counts());

            displayedYAxisUnit = new Counts();
            
        }

        public TraceData_OscilloscopeSampling()
        {
            Initialize(TraceDataWithArray.DefaultSpectrumLength, false);
        }

        public TraceData_OscilloscopeSampling(uint length, bool addX)
        {
            Initialize(length, addX);
        }

        public TraceData_OscilloscopeSampling(TraceData_OscilloscopeSampling other) : base(other)
        {
            displayedYAxisUnit = other.displayedYAxisUnit;
        }

        public override string TypeDescription
        {
            get { return "Osiclloscope Sampling"; }
        }

        public override SpectrumType GetSpectrumType()
        {
            return SpectrumType.OscilloscopeSampling;
        }

        public override bool IsOscilloscopeSampling()
        {
            return true;
        }

        public override Unit GetYAxisUnit()
        {
            return displayedYAxisUnit;
        }

        /// <summary>
        /// Note: This might be extended and integrated with the "ReinterpretXAxisUnit" function, since also this member&
        /// function does not need to compute the modified values for the data.
        /// </summary>
        /// <param name="newUnit"></param>
        public override void ConvertXAxisDataTo(Unit newUnit)
        {
            if (newUnit.Equals(new Second()))
            {
                return; // The unit of an oscilloscope sampling can only be seconds.
            }

            throw new ConversionException(newUnit, GetDisplayedSpectrum());
        }

        /// <summary>
        /// Note: This might be extended and integrated with the "ReinterpretYAxisUnit" function, since also this member&
        /// function does not need to compute the modified values for the data. Therefore one could "short circuit" the 
        /// function ConvertYAxisDataTo and make a wrapper in the iPackage for the function ReinterpretYAxisUnit and then
        /// implement both this overrides' function bodies directly (instead of using ReinterpretYAxisUnit as this 
        /// function is more efficient in runtime.
        /// </summary>
        /// <param name="newUnit"></param>
        public override void ConvertYAxisDataTo(Unit newUnit)
        {
            Counts countUnit = new Counts();

            if (newUnit.Equals(countUnit))
            {
                displayedYAxisUnit = countUnit;
                ScaleFactor = 1;
                Offset = 0;
                return;
            }

            Percent percentUnit = new Percent();
            if (newUnit.Equals(percentUnit))
            {
                displayedYAxisUnit = percentUnit;

                uint adcBits = GetADCBitNum();
                // Unlike the interferogram classes, this class does not depend on the series: a
                // bit count of 0 always becomes 16, and debug builds assert on it.
                if (adcBits == 0)
                {
                    Debug.Assert(false, "adcBits == 0 when Converting counts to percent for an OscilloscopeSample.");
                    adcBits = 16;
                }
                double apodizationPowerCompensation = GetApodizationPowerCompensation();
                if (Math.Abs(apodizationPowerCompensation) <= Single.Epsilon) // check for m = 0 => division by zero, e.g. no apodization
                {
                    apodizationPowerCompensation = 1;
                }

                double offset = GetInterferogramOffset();
                if (IsEnvelope())
                {
                    // Offset:  see http://zone.ni.com/reference/en-XX/help/370052N-01/lvanlsconcepts/spa_measuring_mag_phase_from_dft/
                    ScaleFactor = 200 / (apodizationPowerCompensation * Math.Pow(2, adcBits));
                    Offset = 0;
                }
                else
                {
                    // Example: with 16 bits, the scale is 200 / 65536. The non-envelope case
                    // always subtracts the interferogram offset, whatever the series.
                    ScaleFactor = 200 / (apodizationPowerCompensation * Math.Pow(2, adcBits));
                    Offset = offset;
                }

                return;
            }

            throw new ConversionException(newUnit, GetDisplayedSpectrum()); 
        }
    }
}
