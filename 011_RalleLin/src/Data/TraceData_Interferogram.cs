using System;
using SelteTia;

namespace RalleLin.Data
{
    /// <summary>
    /// This type represents an interferogram in the OSA software as a trace. The type has its name
    /// by the type of ITraceData stored inside. The interferogram is the end result of a Michelson 
    /// interferometer that's relative to the current position of the scanning mirror. It has been
    /// digitized and corrected for potential background offsets (removal of d.c. content). A fresh
    /// interferogram always starts at center burst, which is the position of interferometric maximum.
    /// </summary>
    public class TraceData_Interferogram : TraceDataWithArray
    {
        protected Unit displayedYAxisUnit;

        private void Initialize(uint length, bool addX)
        {
            SetupSpectrum(length, addX);

            SetXAxisUnit(new Centimeter());
            SetYAxisUnit(new Counts());

            // The displayed unit is kept apart from the stored unit, because percent is shown only
            // through the scale factor and offset while the data stay in counts.
            displayedYAxisUnit = new Counts();
            
        }

        public TraceData_Interferogram()
        {
            Initialize(TraceDataWithArray.DefaultSpectrumLength, false);
        }

        public TraceData_Interferogram(uint length, bool addX)
        {
            Initialize(length, addX);
        }

        /// <summary>
        /// The constructor that takes no arguments runs Initialize, but this copy constructor does
        /// not; it copies the displayed unit reference and the base copies the spectrum.
        /// </summary>
        public TraceData_Interferogram(TraceData_Interferogram other)
            : base(other)
        {
            displayedYAxisUnit = other.displayedYAxisUnit;
        }

        public override string TypeDescription
        {
            get { return "Interferogram"; }
        }

        public override SpectrumType GetSpectrumType()
        {
            return SpectrumType.Interferogram;
        }

        public override bool IsInterferogram()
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
            // Centimeter is the only X unit accepted, and it needs no change to the data.
            if (newUnit.Equals(new Centimeter()))
            {
                return; // The unit of an interferogram can only be centimeters.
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
                // Going back to counts resets the scaling to identity, so GetValueAtIndex returns
                // the raw values.
                ScaleFactor = 1;
                Offset = 0;
                return;
            }

            Percent percentUnit = new Percent();
            if (newUnit.Equals(percentUnit))
            {
                displayedYAxisUnit = percentUnit;

                uint adcBits = GetADCBitNum();
                // An ADC bit count of 0 falls back to a value set by the instrument series. For
                // any other series adcBits stays 0, and then 2^0 = 1.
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
                    // In the non-envelope case, OSA_203 subtracts no offset and OSA_201 subtracts
                    // the stored interferogram offset. Any other series keeps the previous Offset.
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
