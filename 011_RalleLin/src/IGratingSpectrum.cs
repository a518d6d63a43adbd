/*
 * Adds grating acquisition metadata to a spectrum: integration time in seconds and the trigger
 * mode used.
 */
using RalleLin.Devices;

namespace RalleLin
{
    public interface IGratingSpectrum: ISpectrum, IDataWithUnitInfo
    {
        double IntegrationTimeInSeconds { get; set; }
        SingleDeviceMode TriggerModeUsed { get; set; }
    }
}
