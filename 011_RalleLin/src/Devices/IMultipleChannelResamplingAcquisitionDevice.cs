namespace RalleLin.Devices
{
    /// <summary>
    /// A multiple channel device that delivers its resampled raw data: raw interferograms, raw spectra and oscilloscope sampling.
    /// </summary>
    public interface IMultipleChannelResamplingAcquisitionDevice : IRawInterferogramAcquiringDevice
    {
    }
}
