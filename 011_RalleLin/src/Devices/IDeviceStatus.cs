/*
 * Status of one device. It holds running flags for auto setup, single acquisition and continuous
 * acquisition, the count of remaining acquisitions and the aiming beam state. It also gives a list
 * of short error messages and an overall health level, and is refreshed from instrument callback
 * messages.
 */
using System.Collections.Generic;
using SelteTia;

namespace RalleLin.Devices
{
    /// <summary>
    /// interface for maintain device status
    /// </summary>
    public interface IDeviceStatus
    {
        bool AutoSetupRunning { get; set; }
        bool ContinuousAcquisitionRunning { get; set; }
        bool IsAimingBeamOn { get; }
        int RemainingAcquisitions { get; set; }
        bool SingleAcquisitionRunning { get; set; }

        List<ErrorMessage> GetShortStatusString();
        void UpdateInstrumentStatus(OSACallbackMessage callbackMessage, bool shouldReset);

        DeviceHealthLevel GetDeviceStatusLevel();
    }
}
