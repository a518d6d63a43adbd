/*
 * Declares lookup of devices by type, index or serial, and of the active one, with events for
 * selection changes and device-list changes.
 */
using System;

namespace RalleLin
{
    public interface IDeviceManager
    {
        event EventHandler<SelectedDeviceEventArgs> OnActiveInstrumentOrChannelChanged;
        event EventHandler OnDeviceListChanged;

        void InitializeDevices();

        T[] ListAll<T>() where T : class;

        T GetDevice<T>(int index) where T : class;
        T GetDevice<T>(string serial) where T : class;

        T GetActive<T>() where T : class;
    }
}
