namespace SelteTia
{
    /// <summary>
    /// This has implicit values 0 to 8. AcquisitionStopped is the zero default, and inserting a
    /// member renumbers every later one.
    /// </summary>
    public enum AcquisitionUpdateFlag
    {
        AcquisitionStopped,
        Interferogram,
        Spectrum,
        Average,
        RawInterferogram,
        RawSpectrum,
        OscilloscopeSampling,
        AcquisitionRestarted,
        Ignore,
        /// <summary>
        /// Other names of the flags above, as callers use them. RetrievedStitchedSpectrum is not
        /// sent by this library.
        /// </summary>
        AcquiredInterferogram = Interferogram,
        AcquiredPowerSpectrum = Spectrum,
        AcquiredStitchedSpectrum = Spectrum,
        FLAG_SPECTRUM_UPDATED = Spectrum,
        FLAG_RAW_INTERFEROGRAM_UPDATED = RawInterferogram,
        FLAG_RAW_SPECTRUM_UPDATED = RawSpectrum,
        FLAG_OSCILLOSCOPE_SAMPLING_UPDATED = OscilloscopeSampling,
        UpdateNone = Ignore,
        RetrievedStitchedSpectrum = Ignore + 1,
    }
}
