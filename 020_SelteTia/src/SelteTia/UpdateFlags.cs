namespace SelteTia
{
    /// <summary>
    /// Update flag of an acquisition callback as the library sends it: the AcquisitionUpdateFlag
    /// number of the data that was updated, or the severity of an error.
    /// </summary>
    public enum UpdateFlags
    {
        AcquisitionStopped = AcquisitionUpdateFlag.AcquisitionStopped,
        Interferogram = AcquisitionUpdateFlag.Interferogram,
        Spectrum = AcquisitionUpdateFlag.Spectrum,
        Average = AcquisitionUpdateFlag.Average,
        RawInterferogram = AcquisitionUpdateFlag.RawInterferogram,
        RawSpectrum = AcquisitionUpdateFlag.RawSpectrum,
        OscilloscopeSampling = AcquisitionUpdateFlag.OscilloscopeSampling,
        AcquisitionRestarted = AcquisitionUpdateFlag.AcquisitionRestarted,
        Ignore = AcquisitionUpdateFlag.Ignore,
    }
}
