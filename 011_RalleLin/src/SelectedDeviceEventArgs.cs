using System;

namespace RalleLin
{
    /// <summary>
    /// Class to provide tab changed information by the TabControl
    /// </summary>
    public class SelectedDeviceEventArgs : EventArgs
    {
        public SelectedDeviceEventArgs(IDevice device)
        {
            // The device may be null; no check is made.
            SelectedDevice = device;
        }
        public IDevice SelectedDevice { get; set; }
    }
}
