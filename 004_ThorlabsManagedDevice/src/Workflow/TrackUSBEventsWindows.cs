using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Thorlabs.ManagedDevice.Workflow
{
    /// <summary>
    /// This implementation of the interface watches for the WM_DEVICECHANGE message on Windows.
    /// It is most responsive. The drawback is the Plugin needs to handle the event id.
    /// Every message will cause an update of the device list, however this is needed
    /// to find new found devices.
    /// </summary>
    public class TrackUSBEventsWindows : ITrackUSBEvents
    {
        #region Native Windows API interop
        // USB-related (WM_DEVICECHANGE) event IDs.
        public const int WM_DEVICECHANGE = 0x0219; // int = 537
        /// <summary>
        /// wParam values of WM_DEVICECHANGE for arrival and for completed removal; other sub-events
        /// are ignored.
        /// </summary>
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Represents the basic information about a device event (DEV_BROADCAST_DEVICEINTERFACE)
        /// </summary>
        private struct DevBroadcastDeviceinterface
        {
            internal int dbcc_size;
            internal int dbcc_devicetype;
            internal int dbcc_reserved;
            internal Guid dbcc_classguid;
            internal short dbcc_name;
        }

        /// <summary>
        /// The RegisterDeviceNotification function registers a device or type of device for which a window will receive notifications.
        /// </summary>
        /// <remarks>
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363431(v=vs.85).aspx
        /// </remarks>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        /// <summary>
        /// The UnregisterDeviceNotification function closes the specified device notification handle.
        /// </summary>
        /// <remarks>
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa363480(v=vs.85).aspx
        /// </remarks>
        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        // Class Guids
        static readonly Guid GUID_DEVINTERFACE_USB_DEVICE = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        // Flags
        const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;

        /// <summary>
        /// Static, so registrations are shared by all instances and keyed by window handle. It is
        /// not locked, so registering from several threads at once is not supported.
        /// </summary>
        private static readonly Dictionary<IntPtr, IntPtr> _notificationHandle = new Dictionary<IntPtr, IntPtr>();
        #endregion

        #region document
        /// <summary>
        /// As an implementation of the inteface, you should raise this event when
        /// NeedProcessDevices changes.
        /// </summary>
        public event System.EventHandler<bool> NeedProcessDevicesChanged;

        /// <summary>
        /// Raised on the thread pool, so subscribers must not assume the UI thread, and with a null
        /// sender.
        /// </summary>
        private void InvokeNeedProcessDevicesChanged(bool state)
        {
            Task.Run(() =>
            {
                NeedProcessDevicesChanged?.Invoke(null, state);
            });
        }

        private bool _needProcessDevices;
        private object _syncNeedProcessDevices = new object();

        /// <summary>
        /// Indicates that we need to refresh the device list. In most cases, this means
        /// a device has been attached or detached, so the most obvious reason to refresh is
        /// in the device changed event.
        ///
        /// However, the view may become invalid for other reasons, such as a firmware / driver
        /// upgrade. Therefore, it is also worthwhile to refresh the device list when
        /// the application gets reactivated, and on a regular basis, perhaps every 20 seconds
        /// in the UI thread.
        ///
        /// This method must be thread safe, if it binds to a device changed notification (most likely
        /// not the UI thread)
        /// </summary>
        public bool NeedProcessDevices
        {
            get 
            {
                lock (_syncNeedProcessDevices)
                {
                    return _needProcessDevices;
                }
            }
            // The event fires only on a real change, outside the lock so handlers cannot deadlock
            // on it. Setting true while already true raises nothing.
            set 
            {
                var changed = false;
                lock (_syncNeedProcessDevices)
                {
                    if (_needProcessDevices != value)
                    {
                        _needProcessDevices = value;
                        changed = true;
                    }
                }
                
                if (changed)
                {
                    this.InvokeNeedProcessDevicesChanged(value);
                }
            }
        }

        /// <summary>
        /// Registration of an USB device notification must be registered on the
        /// windows message loop, that is, it should be called with hWnd of the
        /// top window of the application
        /// </summary>
        /// <param name="windowHandle">The handle to receive notifications if an USB device is changed</param>
        /// <returns>The Handle to the new created notification</returns>
        public IntPtr RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            // A zero handle registers nothing and returns zero.
            if (windowHandle == IntPtr.Zero)
            {
                return IntPtr.Zero;
            }

            DevBroadcastDeviceinterface devBroadcastDeviceInterface = new DevBroadcastDeviceinterface()
            {
                dbcc_devicetype = DBT_DEVTYP_DEVICEINTERFACE,
                dbcc_reserved = 0,
                dbcc_classguid = GUID_DEVINTERFACE_USB_DEVICE,
                dbcc_name = 0
            };
            // The size must be filled in before the copy to unmanaged memory, since Windows reads
            // it to know the structure's layout.
            devBroadcastDeviceInterface.dbcc_size = Marshal.SizeOf(devBroadcastDeviceInterface);

            // The unmanaged buffer is never freed here, so each registration keeps its allocation.
            var devBroadcastDeviceInterfacePointer = Marshal.AllocHGlobal(devBroadcastDeviceInterface.dbcc_size);
            Marshal.StructureToPtr(devBroadcastDeviceInterface, devBroadcastDeviceInterfacePointer, true);

            var notificationHandle = RegisterDeviceNotification(windowHandle, devBroadcastDeviceInterfacePointer, DEVICE_NOTIFY_WINDOW_HANDLE);
            // Re-registering a window replaces the stored handle without unregistering the
            // previous notification.
            if (_notificationHandle.ContainsKey(windowHandle))
            {
                _notificationHandle[windowHandle] = notificationHandle;
            }
            else
            {
                _notificationHandle.Add(windowHandle, notificationHandle);
            }
            return notificationHandle;
        }

        /// <summary>
        /// Unregister the notification for the given window handle
        /// </summary>
        /// <param name="windowHandle">The handle of the window to unregister notification</param>
        /// <returns>True if unregistration was successful and the notification was closed, false otherwise (e.g. no notification was found)</returns>
        public bool UnregisterUsbDeviceNotification(IntPtr windowHandle)
        {
            // The entry is kept in the map after unregistering, so a second call unregisters the
            // same handle again and still returns true.
            if (_notificationHandle.TryGetValue(windowHandle, out IntPtr notificationHandle))
            {
                UnregisterDeviceNotification(notificationHandle);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The window needs to route the WM_DEVICECHANGE message to this method.
        /// </summary>
        /// <param name="msg">The msg id.</param>
        /// <param name="wParam">The wParam.</param>
        public bool ProcUSBevent(int msg, IntPtr wParam)
        {
            // Returns true for any WM_DEVICECHANGE so the window can treat it as handled, but only
            // arrival and completed removal mark the device list for refresh.
            if (msg == WM_DEVICECHANGE)
            {
                // The cast to int takes only the low 32 bits of wParam, which is where the DBT
                // event code is.
                int eventCode = (int)wParam;
                if (eventCode == DBT_DEVICEARRIVAL || eventCode == DBT_DEVICEREMOVECOMPLETE)
                {
                    this.NeedProcessDevices = true;
                }

                return true;
            }

            return false;
        }
        #endregion
    }
}
