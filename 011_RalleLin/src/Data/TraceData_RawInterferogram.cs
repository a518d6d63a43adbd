using System;
using SelteTia;

namespace RalleLin.Data
{
    /// <summary>
    /// This type represents a real time interferogram in the OSA software as a trace. The type has its 
    /// name by the type of ITraceData stored inside. The real time interferogram works much alike the 
    /// standard interferogram. The difference is that the actual position is simply the position in the 
    /// dataset (which by default is already mapped with a temporal distribution equal to the position in 
    /// the set). Furthermore it features a special property:  "Overscan", see ISpectrum.
    /// </summary>
    public class TraceData_RawInterferogram : TraceDataWithArray
    {
        protected Unit displayedYAxisUnit;

        private void Initialize(uint length, bool addX)
        {
            SetupSpectrum(length, addX);

            // The X axis is in seconds, because a raw interferogram's position is its sample
            // position in time.
            SetXAxisUnit(new Second());
            SetYAxisUnit(new Counts());

            displayedYAxisUnit = new Counts();
            
        }

        public TraceData_RawInterferogram()
        {
            Initialize(TraceDataWithArray.DefaultSpectrumLength, false);
        }

        public TraceData_RawInterferogram(uint length, bool addX)
        {
            Initialize(length, addX);
        }

        public TraceData_RawInterferogram(TraceData_RawInterferogram other) : base(other)
        {
            displayedYAxisUnit = other.displayedYAxisUnit;
        }

        public override string TypeDescription
        {
            get { return "Raw Interferogram"; }
        }

        public override SpectrumType GetSpectrumType()
        {
            return SpectrumType.RawInterferogram;
        }

        public override bool IsRawInterferogram()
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
            // Second is the only X unit accepted; any other unit throws ConversionException.
            if (newUnit.Equals(new Second()))
            {
                return;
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
                // An ADC bit count of 0 falls back to 16 for OSA_201 and 18 for OSA_203. For other
                // series it stays 0, which makes the divisor 2^0 = 1.
                if (adcBits == 0)
                {
                    if (Series == InstrumentSeries.OSA_201)
                    {
                        adcBits = 16;
                    }
                    else if (Series == InstrumentSeries.OSA_203)
                    {
                        adcBits = 18;
                    }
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
                    ScaleFactor = 200 / (apodizationPowerCompensation * Math.Pow(2, adcBits));
                    // Outside the envelope case, the offset is applied only for OSA_201; for
                    // series other than OSA_201 and OSA_203 the old Offset is kept.
                    if (Series == InstrumentSeries.OSA_203)
                    {
                        Offset = 0;
                    }
                    else if (Series == InstrumentSeries.OSA_201)
                    {
                        Offset = offset;
                    }
                }

                return;
            }

            throw new ConversionException(newUnit, GetDisplayedSpectrum());
        }
    }
}
