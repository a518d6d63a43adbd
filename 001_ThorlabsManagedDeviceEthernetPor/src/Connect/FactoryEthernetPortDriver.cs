/*
 * Keeps a process-wide registry of Ethernet port drivers keyed by device id, guarded by one lock
 * object. RegisterEthernetPortDriver builds a driver from the configuration's mode and mock flag
 * through InstantiateDriver. InstantiateDriver passes each new driver to SwitchOperationMode,
 * which sets the Jeti line splitter and vendor id command before the driver is stored.
 * GetDeviceById and UnregisterDriver use the same lock, and unregistering removes the entry before
 * the driver is disposed.
 */
using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;

using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Connect;

internal static class FactoryEthernetPortDriver {
    private static readonly
        Object
        s_lockCollection = new();
    private static readonly
        Dictionary<string, IEthernetPortDriver?>
        s_managedDevices = [];

    public const string VendorIdCommandRaman = "*y0";  // Diagnostic Raman Response
    public const string VendorIdCommandJeti  = "*PARA:SERN?"; // Jeti - Berrytess Spectrometer
    public const string VendorIdCommandShutter = "i\r"; // Shutter tool x333

    internal
        static
        bool
        RegisterEthernetPortDriver(string deviceId,
                                   ConfigEthernetPortDriver? config,
                                   ILogger? logger) {
        // A null configuration is reported as a failed registration rather than an exception.
        if (config is null) {
            return false;
        }
        SupportedMode mode = config.Mode;
        bool isVirtual = config.IsVirtual;
        bool isMocking = config.IsMock;

        lock (s_lockCollection) {
            if (s_managedDevices.TryGetValue(deviceId, out IEthernetPortDriver? driver)) {
                // An id that already holds a driver is rejected; an entry stored as null is filled
                // with a new driver.
                if (driver is not null) {
                    return false;
                }

                // Construction runs inside the lock; if it throws, the dictionary is unchanged and
                // the exception reaches the caller.
                driver = InstantiateDriver(mode, deviceId, isVirtual, isMocking, logger);
                s_managedDevices[deviceId] = driver;
            } else {
                driver = InstantiateDriver(mode, deviceId, isVirtual, isMocking, logger);
                s_managedDevices.Add(deviceId, driver);
            }
        }
        return true;
    } // RegisterEthernetPortDriver

    private static IEthernetPortDriver InstantiateDriver(SupportedMode    mode,
                                                        string           deviceId,
                                                        bool             isVirtual,
                                                        bool             isMock,
                                                        ILogger? logger) {
        // Virtual configurations throw whatever the mode or mock flag.
        if (isVirtual) {
            throw new NotImplementedException("Virtualization of Ethernet Port Driver is not implemented");
        } 

        IEthernetPortDriver driver;
        // A mock is built for any mode, yet SwitchOperationMode below still throws for every mode
        // but Jeti.
        if (isMock) {
            driver = new EthernetPortDriverMock(deviceId);
        } else {
            switch (mode) {
                case SupportedMode.Jeti: {
                    driver = new EthernetPortStream(logger, deviceId);
                    break;
                }
                case SupportedMode.Shutter:
                // Shutter falls into the unsupported branch with Default, so only Jeti yields a
                // stream driver.
                default: {
                    throw new TracedDeviceException(logger, deviceId, "Not supported operating mode");
                }
            }
        }
        SwitchOperationMode(driver, mode);
        return driver;
    } // InstantiateDriver

    internal static void UnregisterDriver(string deviceId) {
        IEthernetPortDriver? driver = null;

        lock (s_lockCollection) {
            if (s_managedDevices.TryGetValue(deviceId, out driver)) {
                s_managedDevices.Remove(deviceId);
            }
        }

        // Disposal happens after the lock is released; an unknown id leaves driver null and
        // nothing is disposed.
        driver?.Dispose();
    } // UnregisterDriver

    /// <summary>
    /// Returns null both for an unknown id and for an id whose stored entry is null.
    /// </summary>
    internal
        static
        IEthernetPortDriver?
        GetDeviceById(string deviceId) {
        IEthernetPortDriver? driver = null;
        lock (s_lockCollection) {
            if (!s_managedDevices.TryGetValue(deviceId, out driver)) {
                driver = null;
            }
        }
        return driver;
    }

    internal static void SwitchOperationMode(IEthernetPortDriver?  device,
                                             SupportedMode mode) {

        // A null device is ignored rather than rejected.
        if (device is null)
            return;

        switch (mode) {
            case SupportedMode.Jeti: {
                device.SetOperationMode(mode, MessageReference.LineSplitterJeti, VendorIdCommandJeti);
                break;
            }
            default: {
                throw new InvalidOperationException($"Operatiuon mode {mode} not supported by {Config.Storage.ProductName.Reference}");
            }
        }
    } // SwitchOpertationMode


} // class FactoryEthernetPortDriver
