using System;
using System.Collections.Generic;
using Thorlabs.ManagedDevice.Connect;

namespace Thorlabs.ManagedDevice.SerialPortDriver.Connect
{
    /// <summary>
    ///  Interface class to add API to Device Manager
    /// </summary>
    public interface IConfigSerialPortDriver : IDeviceConnectionConfig
    {
        SupportedMode Mode { get; }
        /// <summary>
        /// A key pairing a string with a flag.
        /// </summary>
        KeyValuePair<string, bool> InstanceId { get; }
    }

    public interface IDmSerialPort : IConnectDevices, IDisposable
    {
        SupportedMode Mode { get; set; }

        IConfigSerialPortDriver GetSerialPortConfig(string deviceId);

        /// <summary>
        /// Retrieve registered serial port driver in Device Manager
        /// </summary>
        /// <param name="deviceId">Device Id</param>
        /// <returns>serial port driver or null</returns>
        ISerialPortDriver GetSerialPortDriverById(string deviceId);
    }

    public enum SupportedMode
    {
        /// <summary>
        /// Default has no line terminator or identification command in the factory, and a real
        /// driver for it cannot be created.
        /// </summary>
        Default = 0,
        Raman = 3,
        Jeti = 4,
        Shutter = 5,
    };

}
