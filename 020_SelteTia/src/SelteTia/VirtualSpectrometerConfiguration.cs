namespace SelteTia
{
    /// <summary>
    /// Source of a simulated spectrometer: peakNum lines, each with centre wavelength [nm], full
    /// width at half maximum [nm] and amplitude. The arrays hold capacity entries.
    /// </summary>
    public class VirtualSpectrometerConfiguration
    {
        public double[] centerWavelength_nm;

        public double[] fwhm_nm;

        public double[] peakAmplitude;

        public ushort peakNum;

        public VirtualSpectrometerConfiguration(int capacity)
        {
            centerWavelength_nm = new double[capacity];
            fwhm_nm = new double[capacity];
            peakAmplitude = new double[capacity];
        }
    }
}
