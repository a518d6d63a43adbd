/*
 * Keeps one static registry of board drivers keyed by device id, shared by every caller in the
 * process and guarded by s_lockCollection. RegisterJetiBoard creates a driver only when the id is
 * absent or mapped to null, so an existing driver is never replaced. The two overloads differ only
 * in whether the port comes from a serial or an Ethernet manager. UnregisterDriver removes an id
 * and disposes its driver. GetDeviceById looks one up.
 */
using System.Collections.Generic;

using SerialPortDriverConnect = Thorlabs.ManagedDevice.SerialPortDriver.Connect;
using EthernetPortDriverConnect = Thorlabs.ManagedDevice.EthernetPortDriver.Connect;

using Microsoft.Extensions.Logging;

using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.JetiBoardDriver.Connect
{
    internal static class FactoryJetiBoardDriver
    {
        static readonly object s_lockCollection = new();
        /// <summary>
        /// Entries with a null value are treated as free slots by RegisterJetiBoard.
        /// </summary>
        static readonly Dictionary<string, IJetiBoardDriver> s_managedDevices = new();

        /// <summary>
        /// Register a managed resource (Jeti Board)
        /// </summary>
        /// <param name="config"></param>
        /// <param name="resourceId"></param>
        /// <param name="source"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        internal static bool RegisterJetiBoard(ConfigJetiBoardDriver config, string resourceId, SerialPortDriverConnect.IDmSerialPort source, ILogger logger)
        {
            // A null source or config gives false, and nothing is registered.
            if (source is null || config is null)
            {
                return false;
            }

            string deviceId = config.DeviceId;
            var mode = config.Mode;
            bool isVirtual = config.IsVirtual;
            bool isMock = config.IsMock;

            // The driver is built while the lock is held. A constructor or lookup that throws
            // leaves the registry unchanged and passes the exception to the caller.
            lock (s_lockCollection)
            {
                if (s_managedDevices.TryGetValue(deviceId, out var driver))
                {
                    if (driver is null)
                    {
                        driver = InstantiateDriver(mode, config, resourceId, source, isVirtual, isMock, logger);

                        s_managedDevices[deviceId] = driver;
                    }
                    else
                    {
                        // A non-null driver already held for this id blocks the registration, so
                        // the caller gets false until the id is unregistered.
                        return false;
                    }
                }
                else
                {
                    driver = InstantiateDriver(mode, config, resourceId, source, isVirtual, isMock, logger);

                    s_managedDevices.Add(deviceId, driver);
                }
            }
            return true;
        }

        /// <summary>
        /// Same rules as the serial overload, but the driver takes its port from the Ethernet
        /// manager.
        /// </summary>
        internal static bool RegisterJetiBoard(ConfigJetiBoardDriver config, string resourceId, EthernetPortDriverConnect.IDmEthernetPort source, ILogger logger)
        {
            if (source is null || config is null)
            {
                return false;
            }

            string deviceId = config.DeviceId;
            var mode = config.Mode;
            bool isVirtual = config.IsVirtual;
            bool isMock = config.IsMock;

            lock (s_lockCollection)
            {
                if (s_managedDevices.TryGetValue(deviceId, out var driver))
                {
                    if (driver is null)
                    {
                        driver = InstantiateDriver(mode, config, resourceId, source, isVirtual, isMock, logger);

                        s_managedDevices[deviceId] = driver;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    driver = InstantiateDriver(mode, config, resourceId, source, isVirtual, isMock, logger);

                    s_managedDevices.Add(deviceId, driver);
                }
            }
            return true;
        }

        /// <summary>
        /// Mock is checked before virtual, so a config flagged as both gets a mock driver. The
        /// serial port is looked up only for a non-empty resourceId. A real board whose port cannot
        /// be found, or whose mode is not Default, throws TracedDeviceException.
        /// </summary>
        static IJetiBoardDriver InstantiateDriver(SupportedMode mode, ConfigJetiBoardDriver config, string resourceId, SerialPortDriverConnect.IDmSerialPort source, bool isVirtual, bool isMock, ILogger logger)
        {
            string deviceId = config.DeviceId;

            SerialPortDriver.ISerialPortDriver? serialSource = null;

            if (!string.IsNullOrEmpty(resourceId))
            {
                serialSource = source.GetSerialPortDriverById(resourceId);
            }

            if (isMock)
            {
                return new JetiBoardDriverMock(deviceId);
            }
            if (isVirtual)
            {
                return new JetiBoardVirtual(logger, deviceId);
            }

            if (serialSource is null)
            {
                throw new TracedDeviceException(logger, deviceId, $"Cannot find resource Serial Port for instaniation a Jeti Board");
            }

            switch (mode)
            {
                case SupportedMode.Default:
                    return new JetiBoardTr(logger, deviceId, serialSource, config.FirmwareVersion);

                default:
                    throw new TracedDeviceException(logger, deviceId, $"Not supported operating mode");
            }
        }

        /// <summary>
        /// Ethernet counterpart; here mock and virtual return before any port lookup, and the same
        /// missing-port and mode rules apply.
        /// </summary>
        static IJetiBoardDriver InstantiateDriver(SupportedMode mode, ConfigJetiBoardDriver config, string resourceId, EthernetPortDriverConnect.IDmEthernetPort sourceEthernet, bool isVirtual, bool isMock, ILogger logger)
        {
            string deviceId = config.DeviceId;

            if (isMock)
            {
                return new JetiBoardDriverMock(deviceId);
            }
            if (isVirtual)
            {
                return new JetiBoardVirtual(logger, deviceId);
            }

            EthernetPortDriver.IEthernetPortDriver? ethernetSource = null;

            if (!string.IsNullOrEmpty(resourceId))
            {
                ethernetSource = sourceEthernet.GetEthernetPortDriverById(resourceId);
            }

            if (ethernetSource is null)
            {
                throw new TracedDeviceException(logger, deviceId, $"Cannot find resource Ethernet Port for instaniation a Jeti Board");
            }

            switch (mode)
            {
                case SupportedMode.Default:
                    return new JetiBoardTr(logger, deviceId, ethernetSource, config.FirmwareVersion);

                default:
                    throw new TracedDeviceException(logger, deviceId, $"Not supported operating mode");
            }
        }

        /// <summary>
        /// Removes the entry under the lock but disposes the driver after leaving it; an unknown id
        /// does nothing.
        /// </summary>
        internal static void UnregisterDriver(string deviceId)
        {
            IJetiBoardDriver? device = null;
            lock (s_lockCollection)
            {
                if (s_managedDevices.TryGetValue(deviceId, out device))
                {
                    s_managedDevices.Remove(deviceId);
                }
            }
            if (device is not null)
            {
                device.Dispose();
            }
        }

        /// <summary>
        /// Returns null for unknown ids instead of throwing, and returns a null entry's value as
        /// null too.
        /// </summary>
        internal static IJetiBoardDriver? GetDeviceById(string deviceId)
        {
            IJetiBoardDriver? driver = null;
            lock (s_lockCollection)
            {
                if (!s_managedDevices.TryGetValue(deviceId, out driver))
                {
                    driver = null;
                }
            }
            return driver;
        }
    }
}
