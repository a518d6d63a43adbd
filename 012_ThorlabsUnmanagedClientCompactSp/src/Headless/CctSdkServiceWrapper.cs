using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Headless;

/// <summary>
/// This class provides instrument methods for unmanaged service
/// </summary>
public class CctSdkServiceWrapper
{
    private readonly StartupHelperCompactSpectrometer _startupHelperCct;
    private readonly ConcurrentDictionary<string, string> _discoveredDevices = new();
    private int _idLength;
    private readonly DeviceLogger _logger;
        
    /// <summary>
    /// Logger
    /// </summary>
    public ILogger Logger => _logger;
        
    /// <summary>
    /// Logger for further extension
    /// </summary>
    public Thorlabs.SharedUtils.TraceLog.ILogger LoggerIntoFile => _logger.LoggerIntoFile;

    /// <summary>
    /// Device startup helper
    /// </summary>
    public StartupHelperCompactSpectrometer StartupHelperCct => _startupHelperCct;

    /// <summary>
    /// A unmanaged wrapper for the driver instance
    /// </summary>
    public CctSdkServiceWrapper() : this(string.Empty, LogLevel.Trace)
    {
    }

    /// <summary>
    /// A unmanaged wrapper for the driver instance with settings
    /// </summary>
    public CctSdkServiceWrapper(string logSubfolder, LogLevel logLevel)
    {
        // An empty subfolder falls back to a fixed one, so logs always go under the temp path.
        logSubfolder = string.IsNullOrEmpty(logSubfolder) ? "HostedService" : logSubfolder;
        // A timestamp in the file name gives each wrapper instance its own log file.
        _logger = new DeviceLogger(Path.Combine(Path.GetTempPath(), "Thorlabs", "CCT_SDK", logSubfolder),
            $"{DateTime.Now:yyyyMMdd-HHmmss}", logLevel);

        _startupHelperCct = new StartupHelperCompactSpectrometer(_logger)
        {
            WithVirtual = false
        };
    }

    /// <summary>
    /// Begin device discovery
    /// </summary>
    /// <param name="lengthTruncate">Truncate device ID in API responses</param>
    /// <returns>Amount of discovered devices</returns>
    public int GetKnownDevicesAmount(int lengthTruncate)
    {
        try
        {
            // The caller's buffer size includes the terminator, so anything of 1 or less leaves no
            // room for characters.
            if (lengthTruncate <= 1) return 0;
            // The first truncation length is kept for the life of the instance; later values are
            // ignored so the keys stay consistent.
            if (_idLength == 0)
                _idLength = lengthTruncate - 1;
            // Task.Run avoids blocking on a captured synchronization context; Wait makes the call
            // synchronous for native callers.
            Task.Run(async () =>
            {
                var devIds = await _startupHelperCct.GetKnownDevicesAsync(CancellationToken.None);
                foreach (var devId in devIds)
                {
                    try
                    {
                        // only 'unique' indent
                        var id = devId.Length > _idLength ? devId.Substring(0, _idLength) : devId;
                            
                        // IDs that share the same truncated prefix collide; only the first one is
                        // kept.
                        _discoveredDevices.TryAdd(id, devId);
                    }
                    catch (Exception ex)
                    {
                        _logger?.LogError(ex, "Cannot process discovered device ID '" + devId + "'");
                    }
                }
            }).Wait();

            return _discoveredDevices.Count();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Cannot run device discovery");
            // Errors report zero devices rather than an error code.
            return 0;
        }
    }

    /// <summary>
    /// Enumerate device IDs
    /// </summary>
    /// <param name="buffer">Destination Ptr to the struct that having a buffer</param>
    /// <returns>
    /// 0 everything went ok
    /// 1 input ids list is empty
    /// 2 input ids at [i] is null
    /// 3 input ids max lengths exceeds buffer length
    /// 4 destination buffer element pointer is zero
    /// Any <see cref="Exception.HResult"/>
    /// </returns>
    public int GetKnownDevicesIds(MarshalStringsArrayStruct buffer)
    {
        // Keys are the truncated IDs, which are what native callers pass back in.
        return buffer.FromArray(_discoveredDevices.Keys.ToList(), _logger);
    }

    /// <summary>
    /// Return the amount of pixels or wavelength values
    /// </summary>
    /// <param name="deviceId">The ID against which we perform the request</param>
    /// <returns>The amount of pixels or wavelength values (buffer length to transfer)</returns>
    public int GetSpectrumLength(MarshalStringStruct deviceId)
    {
        // -1 means unknown ID, -2 means no calibration, -3 means no wavelength axis.
        if (!GetDeviceHandle(deviceId.GetString(), out var spectrometer) || spectrometer == null)
            return -1;

        var calibration = spectrometer.GetActiveDispersionAndAmplitudeCorrection();
        if (calibration == null)
        {
            _logger?.LogError("Cannot extract Device calibration: "+spectrometer.DeviceId);
            return -2;
        }

        if (calibration.Wavelength == null)
        {
            _logger?.LogError("Device calibration does not contain spectrum dispersion information: "+spectrometer.DeviceId);
            return -3;
        }

        return calibration.Wavelength.Length;
    }

    /// <summary>
    /// Instruct driver to allow virtual devices discovery
    /// </summary>
    public void EnableVirtualDevice()
    {
        _startupHelperCct.WithVirtual = true;
    }

    /// <summary>
    /// truncId must be the truncated key returned by GetKnownDevicesIds, not the full device ID.
    /// </summary>
    private bool GetDeviceHandle(string truncId, out ICompactSpectrographDriver? spectrometer)
    {
        spectrometer = null;
        string? devId;
        // check device existence from its 'truncId' ID
        if (!string.IsNullOrEmpty(truncId) && _discoveredDevices.TryGetValue(truncId, out devId) && !string.IsNullOrEmpty(devId))
        {
            spectrometer = _startupHelperCct.GetCompactSpectrographById(devId);
            // check device existence from its ID
            if (spectrometer == null)
            {
                _logger?.LogError("Cannot obtain Spectrometer reference: " + devId);
                return false;
            }
            return true;
        }
        _logger?.LogError("Spectrometer not found " + truncId);
        return false;
    }
}
