using Thorlabs.ManagedDevice.Connect;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Connect;

/// <summary>
/// mode of the CCT operation
/// </summary>
public enum SupportedMode
{
    Default
}

/// <summary>
/// provides discovery of CCT devices - USB interface is connected to a Jeti board
/// </summary>
public interface IDmCompactSpectrograph : IConnectDevices, IDisposable
{
    ICompactSpectrographConnectionConfig? GetCompactSpectrographConfigById(string deviceId);

    ICompactSpectrographDriver? GetCompactSpectrographDriverById(string deviceId);
}
