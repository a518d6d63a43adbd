using System.Windows.Forms;
using RalleLin;
using RalleLin.LongTermTracking;
using RalleLin.Analysis;

namespace FTSGUIController.LongTermTracking

{
    /// <summary>
    /// Tree-node tag for one device's status parameters; Source is used for panel titles and for
    /// monitor setup.
    /// </summary>
    internal class LongTermSetup_DeviceStatus : LongTermSetupItem
    {

        public IDevice device;

        public DeviceStatusMonitor parameterMonitor;

        public string Source;

        /// <summary>
        /// Item for the status of one device; all parameters the monitor can track are offered.
        /// </summary>
        public LongTermSetup_DeviceStatus(IDevice statusDevice, DeviceStatusMonitor monitor)
        {
            device = statusDevice;
            parameterMonitor = monitor;
            parameters = monitor.GetPossibleParameterList();
        }

        override public string SerializedName
        {
            get
            {
                // The device serial keeps this key distinct per device in the saved experiment
                // setup.
                return "DeviceStatus_" + device.GetSerial();
            }
        }

    }

}
