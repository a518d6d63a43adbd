using Thorlabs.ManagedClient.CompactSpectrograph.Device;

namespace RalleLin.ServiceLocation
{
    /// <summary>
    /// Chart environment of the plug-in: the spectral range shown for a device that reports none
    /// of its own, the compact spectrometer's default range.
    /// </summary>
    internal sealed class ChartEnv
    {
        public static ChartEnv Default { get; } = new ChartEnv();

        public double SpectralRangeWavelengthStart => SpectrometerCore.DefaultSpectralRangeWavelengthStart;

        public double SpectralRangeWavelengthEnd => SpectrometerCore.DefaultSpectralRangeWavelengthEnd;
    }
}
