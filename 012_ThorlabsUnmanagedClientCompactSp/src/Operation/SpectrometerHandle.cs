using System;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Operation;

/// <summary>
/// Omit configured driver and capable to identify by handle
/// </summary>
internal class SpectrometerHandle : ISpectrometerHandle
{
    public int Handle { get; private set; }
    public string Id { get; private set; }
    public int SpectrumLength { get; private set; }

    public ICompactSpectrographDriver Device { get; private set; }

    /// <summary>
    /// Omit configured driver and capable to identify by handle
    /// </summary>
    /// <param name="id">Handle</param>
    /// <param name="device">Driver instance</param>
    public SpectrometerHandle(int id, ICompactSpectrographDriver device)
    {
        // The handle value comes from the caller, and RequestHandler supplies unique increasing
        // numbers.
        Handle = id;
        Device = device ?? throw new ArgumentNullException(nameof(device));
        // Id is capped at 255 characters.
        var devId = device.DeviceId ?? throw new ArgumentException($"DeviceId is null for handle: {id}");
        // Just in case for unmanaged tests
        Id = devId.Length > UnmanagedCallersService.IdMaxChars ? devId.Substring(0,UnmanagedCallersService.IdMaxChars) : devId;
        // A device without calibration cannot get a handle, so SpectrumLength is always set once
        // construction succeeds.
        var calibration = device.GetActiveDispersionAndAmplitudeCorrection();
        if (calibration == null)
            throw new ArgumentException("Cannot extract Device calibration: " + device.DeviceId);
        if (calibration.Wavelength == null)
            throw new ArgumentException("Device calibration does not contain spectrum dispersion information: " + device.DeviceId);
        SpectrumLength = calibration.Wavelength.Length;
    }
}
