/*
 * Tracks USB changes: registers notifications for a window handle, handles window messages, and
 * exposes a processing-needed flag with a change event.
 */
namespace Thorlabs.ManagedDevice.Workflow
{
    using System;

    public interface ITrackUSBEvents
    {
        event EventHandler<bool> NeedProcessDevicesChanged;

        bool NeedProcessDevices { get; set; }

        IntPtr RegisterUsbDeviceNotification(nint windowHandle);

        bool ProcUSBevent(int msg, nint wParam);
    }
}
