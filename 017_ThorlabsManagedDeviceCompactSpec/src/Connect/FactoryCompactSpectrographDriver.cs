/*
 * Keeps one static, process-wide map from spectrograph id to driver, guarded by a single lock. The
 * connection manager registers a driver when an id appears, looks drivers up by id during its
 * ticks and unregisters them on detach or dispose. The config decides which driver is built: mock
 * first, then virtual, otherwise a board-backed driver for the Default mode.
 */
using Microsoft.Extensions.Logging;

using Thorlabs.ManagedDevice.JetiBoardDriver;
using Thorlabs.ManagedDevice.JetiBoardDriver.Connect;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Connect;

/// <summary>
/// discovering connected devices buffer management
/// </summary>
internal static class FactoryCompactSpectrographDriver
{
    private static readonly object s_lockCollection = new();

    private static readonly Dictionary<string, ICompactSpectrographDriver?> s_managedDevices = new();

    public static IReadOnlyCollection<string> KnownDevices => s_managedDevices.Keys;

    internal static bool RegisterCompactSpectrograph(ConfigCompactSpectrographDriver config, string resourceId,
        IDmJetiBoard source, ILogger? logger)
    {
        if (source == null || config == null)
            return false;

        var deviceId = config.DeviceId;
        var mode = config.Mode;
        var isVirtual = config.IsVirtual;
        var isMock = config.IsMock;

        lock (s_lockCollection)
        {
            // An id with a live driver is left alone and reports false. An id mapped to null is
            // filled in, and a new id is added. Construction runs inside the lock, so a
            // constructor that throws leaves the map unchanged.
            if (s_managedDevices.TryGetValue(deviceId, out var instance))
            {
                if (instance != null)
                    return false;

                instance = InstantiateDriver(mode, deviceId, resourceId, source, isVirtual, isMock, logger);
                s_managedDevices[deviceId] = instance;
            }
            else
            {
                instance = InstantiateDriver(mode, deviceId, resourceId, source, isVirtual, isMock, logger);
                s_managedDevices.Add(deviceId, instance);
            }
        }

        return true;
    }

    private static ICompactSpectrographDriver InstantiateDriver(
        SupportedMode mode,
        string deviceId, string? resourceId, IDmJetiBoard source,
        bool isVirtual, bool isMock, ILogger? logger)
    {
        if (isMock)
            return new CompactSpectrographDriverMock(deviceId);

        if (isVirtual)
            return new CctVirtual(logger, deviceId);

        IJetiBoardDriver? peerDrv = null;
        if (resourceId != null && !string.IsNullOrEmpty(resourceId))
            peerDrv = source.GetJetiBoardDriverById(resourceId);

        // A board-backed driver needs the board driver named by resourceId. An empty or unknown id
        // makes this throw, as does any mode other than Default.
        return mode switch
        {
            SupportedMode.Default => peerDrv != null
                ? new CctCore(logger, deviceId, peerDrv)
                : throw new TracedDeviceException(logger, deviceId, $"Cannot find resource Jeti Board for instantiation a Compact Spectrograph"),

            _ => throw new TracedDeviceException(logger, deviceId, $"Not supported operating mode")
        };
    }

    internal static void UnregisterDriver(string deviceId)
    {
        ICompactSpectrographDriver? removed = null;
        lock (s_lockCollection)
        {
            if (s_managedDevices.TryGetValue(deviceId, out removed))
            {
                s_managedDevices.Remove(deviceId);
            }
        }

        // Disposal runs after the lock is released so that a slow Dispose does not hold up other
        // lookups. Unknown ids do nothing.
        removed?.Dispose();
    }

    internal static ICompactSpectrographDriver? GetDeviceById(string deviceId)
    {
        ICompactSpectrographDriver? found = null;
        lock (s_lockCollection)
        {
            if (!s_managedDevices.TryGetValue(deviceId, out found))
            {
                found = null;
            }
        }

        return found;
    }
}
