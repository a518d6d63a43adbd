namespace RalleLin.Devices
{
    /// <summary>
    /// A device that acquires interferograms and calculates spectra from them.
    /// </summary>
    public interface IInterferogramAcquisitionDevice : ISpectrumAcquisitionDevice, IInterferogramAcquiringDevice
    {
    }
}
