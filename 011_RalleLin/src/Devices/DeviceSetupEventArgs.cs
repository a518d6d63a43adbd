/*
 * Carries a device, the kind of setup event and a user message; the constructor sets all three,
 * and each stays writable afterwards.
 */
using System;

namespace RalleLin.Devices
{
    public class DeviceSetupEventArgs : EventArgs
    {
        public DeviceSetupEventArgs(IDevice device, DeviceSetupEventType type, string userMessage)
        {
            Device = device;
            Message = userMessage;
            SetupType = type;
        }

        public IDevice Device
        {
            get;
            set;
        }

        public DeviceSetupEventType SetupType
        {
            get;
            set;
        }
        public string  Message
        {
            get;
            set;
        }
    }
}
