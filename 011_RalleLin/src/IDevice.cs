/*
 * Declares the common device contract: three setup events for start, progress and completion,
 * identity and health queries, two reset calls and a logger hook.
 */
using System;
using System.Collections.Generic;
using RalleLin.Devices;

namespace RalleLin
{
    public interface IDevice
    {
        /// <summary>
        /// All three setup events carry DeviceSetupEventArgs, so one handler signature fits start,
        /// progress and done.
        /// </summary>
        event EventHandler<DeviceSetupEventArgs> OnSetupStart;
        event EventHandler<DeviceSetupEventArgs> OnSetupProgress;
        event EventHandler<DeviceSetupEventArgs> OnSetupDone;

        string GetDeviceModel();
        string GetSerial();
        DateTime GetCalibrationDate();
        Dictionary<string, string> GetDeviceInformation();
        DeviceHealthLevel GetInstrumentHealth();
        string GetFirmwareRevision();

        void ResetDevice();
        void ResetToDefaultSettings();

        void SetDeviceLogger(DeviceLog log);
    }
}
