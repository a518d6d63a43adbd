using System.Collections.Generic;
using RalleLin;
using SelteTia;

namespace FTSGUIController
{
    /// <summary>
    /// What the status bar shows about the active instrument.
    /// </summary>
    internal interface IStatusBarDataSource
    {
        /// <summary>
        /// Progress of the running acquisition, negative when unknown.
        /// </summary>
        double AcquisitionProgress { get; }

        bool ActiveDeviceIsGainSwitchableDevice();

        AutomaticGainStatus CurrentGainStatus { get; }

        List<ErrorMessage> CurrentInstrumentStatus { get; }

        DeviceHealthLevel CurrentDeviceHealthLevel { get; }
    }
}
