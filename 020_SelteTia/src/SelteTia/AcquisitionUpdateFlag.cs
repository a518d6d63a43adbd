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
    }
}
