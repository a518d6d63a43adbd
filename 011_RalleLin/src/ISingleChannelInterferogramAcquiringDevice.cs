namespace RalleLin
{
    public interface ISingleChannelInterferogramAcquiringDevice: IInterferogramAcquiringDevice, ISpectrumDevice, IDevice
    {
        // This property can be used to query the last acquired interferogram facilitating illumination monitoring
        ISpectrum LastInterferogram { get; }
    }
}
