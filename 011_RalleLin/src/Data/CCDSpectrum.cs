using SelteTia;

namespace RalleLin.Data
{
    /// <summary>
    /// A spectrum of type "CCD array".
    /// </summary>
    public class CCDSpectrum : SpectrumBase, IGratingSpectrum
    {
        /// <summary>
        /// CCDSpectrum constructor, initial a spectrum defining by the spectrum array length, if phase is added or not, if x-axis exist or not.
        /// </summary>
        /// <param name="length">The length of the spectrum.</param>
        /// <param name="addX">Indicating whether the spectrum contains a x-axis or not.</param>
        /// <param name="addPhi">Indicating whether the spectrum contains a phase list or not.</param>
        public CCDSpectrum(uint length, bool addX, bool addPhi)
            : base(length, addX, addPhi)
        {
            // The instrument type is fixed to 2 for array spectra built from a length. The struct
            // constructor keeps whatever values it is given.
            spectralData.integrationTime_ms = 0;
            spectralData.triggerMode = 0;
            spectralData.instrumentType = 2;
        }

        /// <summary>
        /// Constructor of CCDSpectrum class that initializes instance with spectrum.
        /// </summary>
        /// <param name="newSpectrum">A spectrum containing all information.</param>
        public CCDSpectrum(SpectrumStruct newSpectrum)
            : base(newSpectrum) { }

        /// <summary>
        /// Check if the spectrums are consistent.
        /// </summary>
        /// <param name="other">Another spectrum to be compared.</param>
        /// <returns>true if the spectrums are consistent, otherwise false.</returns>
        public override bool Equals(ISpectrum other)
        {
            CCDSpectrum otherSpec = other as CCDSpectrum;
            if (otherSpec == null)
                return false;

            // The base comparison runs first; the integration time and trigger mode are only
            // compared when it passes.
            bool bAreEqualBase = base.Equals(otherSpec);

            if (!bAreEqualBase)
                return false;

            // The integration time is compared as an exact double, so values that differ only by
            // rounding count as different spectra.
            return IntegrationTimeInSeconds == otherSpec.IntegrationTimeInSeconds &&
                   (int)TriggerModeUsed == (int)otherSpec.TriggerModeUsed;
        }

        /// <summary>
        /// Make a copy of this spectrum.
        /// </summary>
        /// <returns>A copy of this spectrum</returns>
        public override ISpectrum Clone()
        {
            // Each array is allocated only if the source has it, so CopySpectrumTo has matching
            // targets to fill.
            var newSpectralData = new CCDSpectrum(spectralData.AllocatedSpectralArray,
                                                  spectralData.AllocatedXArray == 0 ? false : true,
                                                  spectralData.AllocatedPhaseArray == 0 ? false : true);
            this.CopySpectrumTo(newSpectralData);
            return newSpectralData;
        }

        /// <summary>
        /// Gets and sets integration time in second.
        /// </summary>
        public double IntegrationTimeInSeconds
        {
            get
            {
                // The value is stored in milliseconds. For example, 250 ms reads as 0.25 s.
                return spectralData.integrationTime_ms * 0.001;
            }
            set
            {
                spectralData.integrationTime_ms = 1000 * value;
            }
        }

        /// <summary>
        /// Gets and sets the <see cref="SingleDeviceMode"/> for the spectrum's trigger mode used.
        /// </summary>
        public SingleDeviceMode TriggerModeUsed
        {
            get
            {
                int val = spectralData.triggerMode;
                string name = GetTriggerModeName(val);
                // The mode is rebuilt from the stored integer on every read. Values other than 0
                // and 1 get the name "None" but keep their number.
                return new SingleDeviceMode(null, name, val);
            }
            set
            {
                // Only the numeric value is stored; the name is derived again on the next read.
                spectralData.triggerMode = value.value;
            }
        }

        /// <summary>
        /// Get the trigger mode name from the value used fot the trigger mode.
        /// </summary>
        /// <param name="triggerMode">The trigger mode value.</param>
        /// <returns>The name of trigger mode.</returns>
        private static string GetTriggerModeName(int triggerMode)
        {
            if (triggerMode == 0)
            {
                return "Software";
            }
            else if (1 == triggerMode)
            {
                return "Hardware";
            }
            else
            {
                return "None";
            }
        }
    }
}
