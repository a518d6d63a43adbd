/*
 * Keeps one serial port driver per device id in a static, lock-guarded dictionary so every caller
 * shares the same instance. RegisterSerialPortDriver builds a driver through InstantiateDriver,
 * which picks a mock or a mode-specific class and then calls SwitchOperationMode to give it the
 * line splitter and vendor-id command for that mode. GetDeviceById looks drivers up by id.
 * UnregisterDriver removes a driver from the dictionary and then disposes it.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.SerialPortDriver.Connect
{
    /// <summary>
    /// Serial port device driver factory
    /// </summary>
    // Dictionary of all registred Serial port devices
    internal static class FactorySerialPortDriver
    {
        /// <summary>
        /// Every read and write of s_managedDevices happens inside a lock on this object, so
        /// registration, lookup and removal can run from several threads.
        /// </summary>
        private static readonly object s_lockCollection = new Object();
        /// <summary>
        /// A key whose value is null counts as a free slot: registering that id again fills it
        /// instead of returning false.
        /// </summary>
        private static readonly Dictionary<string, ISerialPortDriver> s_managedDevices = new Dictionary<string, ISerialPortDriver>();

        /// <summary>
        /// These commands reach each driver only through SwitchOperationMode, one per SupportedMode
        /// case.
        /// </summary>
        public const string VendorIdCommandRaman = "*y0";
        public const string VendorIdCommandJeti = "*PARA:SERN?";
        public const string VendorIdCommandShutter = "i\r";

        /// <summary>
        /// Register Serial Port Driver
        /// The driver is registered only once using the instance Name
        /// </summary>
        /// <param name="deviceId">The instance Name of Serial port device configuration </param>
        /// <param name="config"></param>
        /// <param name="logger"></param>
        /// <returns>true if the driver is registered</returns>
        internal static bool RegisterSerialPortDriver(string deviceId, ConfigSerialPortDriver config, ILogger logger)
        {
            // A null config returns false before the dictionary is touched.
            if (config == null)
            {
                return false;
            }
            var mode = config.Mode;
            var isVirtual = config.IsVirtual;
            var isMock = config.IsMock;

            lock (s_lockCollection)
            {
                // The first registration wins: a later call with the same id and a live driver
                // returns false and keeps the existing driver. Because creation runs inside the
                // lock, an exception from InstantiateDriver leaves the dictionary unchanged.
                if (s_managedDevices.TryGetValue(deviceId, out var drv))
                {
                    if (drv == null)
                        s_managedDevices[deviceId] = InstantiateDriver(mode, deviceId, isVirtual, isMock, logger);
                    else
                        return (false); //Already registred
                }
                else
                {
                    s_managedDevices.Add(deviceId, InstantiateDriver(mode, deviceId, isVirtual, isMock, logger));
                }
            }
            // True covers both a new entry and the refill of a null slot.
            return true;
        }

        private static ISerialPortDriver InstantiateDriver(SupportedMode mode, string deviceId, bool isVirtual, bool isMock, ILogger logger)
        {
            // The virtual flag is checked before the mock flag, so a config that sets both still
            // throws.
            if (isVirtual)
            {
                throw new NotImplementedException("Virtualization of Serial Port Driver is not implemented");
            }
            ISerialPortDriver driver;
            // A mock is chosen regardless of mode, but SwitchOperationMode below still applies
            // that mode's settings to it.
            if (isMock)
            {
                driver = new SerialPortDriverMock(deviceId);
            }
            else
            { // Not Virtual or Mock for the moment
                switch (mode)
                {
                    case SupportedMode.Raman:
                        DevicesCommon devicesCommon = null;
                        // DevicesCommon is built only when the logger is a DeviceLogger; any other
                        // logger, or none, passes null to the driver.
                        if (logger != null)
                        {
                            DeviceLogger dl = logger as DeviceLogger;
                            if (dl != null)
                                devicesCommon = new DevicesCommon(dl.LoggerIntoFile);
                        }
                        driver = new SerialPortTr(devicesCommon, deviceId, logger);
                        break;
                    case SupportedMode.Jeti:
                        // Jeti gets the logger directly and no DevicesCommon.
                        driver = new SerialPortStream(logger, deviceId);
                        break;
                    case SupportedMode.Shutter:
                        DevicesCommon devicesCommon2 = null;
                        if (logger != null)
                        {
                            DeviceLogger dl = logger as DeviceLogger;
                            if (dl != null)
                                devicesCommon2 = new DevicesCommon(dl.LoggerIntoFile);
                        }
                        driver = new SerialPortQueue(devicesCommon2, deviceId, logger);
                        break;
                    default:
                        // Default and any unlisted value throw here, so a real driver never exists
                        // without a configured mode.
                        throw new TracedDeviceException(logger, deviceId, "Not supported operating mode");
                }
            }
            // Each new driver is configured before it is returned. For example, Jeti gets '\r' and
            // "*PARA:SERN?".
            SwitchOperationMode(driver, mode);
            return driver;
        }

        /// <summary>
        /// Unregister serial port driver
        /// </summary>
        internal static void UnregisterDriver(string deviceId)
        {
            ISerialPortDriver drv = null;
            lock (s_lockCollection)
            {// Try to remove the device
                if (s_managedDevices.TryGetValue(deviceId, out drv)) //Registered
                {
                    s_managedDevices.Remove(deviceId);
                }
            }
            // Dispose runs after the lock is released, so a slow close does not block other
            // lookups. An unknown id does nothing.
            if (drv != null)
                drv.Dispose();
        }

        internal static ISerialPortDriver GetDeviceById(string deviceId)
        {
            ISerialPortDriver drv = null;
            lock (s_lockCollection)
            {
                // An unknown id yields null rather than an exception.
                if (!s_managedDevices.TryGetValue(deviceId, out drv))
                    drv = null;
            }
            return drv;
        }

        internal static void SwitchOperationMode(ISerialPortDriver device, SupportedMode mode)
        {
            if (device == null)
                return;
            // Default matches no case, so a mock created with Default mode is left without a line
            // splitter or vendor command.
            switch (mode)
            {
                case SupportedMode.Raman:
                    device.SetOperationMode(mode, MessageReference.LineSplitterRaman, VendorIdCommandRaman);
                    break;
                case SupportedMode.Jeti:
                    device.SetOperationMode(mode, MessageReference.LineSplitterJeti, VendorIdCommandJeti);
                    break;
                case SupportedMode.Shutter:
                    // Shutter uses a literal '\n', the same character as LineSplitterRaman.
                    device.SetOperationMode(mode, '\n', VendorIdCommandShutter);
                    break;
            }
        }
    }
}
