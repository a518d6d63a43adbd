/*
 * Wraps every spectrum device that the device manager lists into a combo box item and picks a
 * starting selection. It takes the manager's active device when that device is among the items,
 * otherwise the first listed device. With no devices listed, SelectedDevice stays null.
 */
using System;
using System.Collections.Generic;
using RalleLin;
using FTSUserInterface.Dialogs;

namespace FTSUserInterface.Controllers.Helpers
{
    internal sealed class DeviceSelector
    {
        public DeviceSelector(IDeviceManager deviceManager)
        {
            if (null == deviceManager)
            {
                throw new ArgumentNullException("deviceManager", "The device manager must not be null.");
            }

            _availableDevices = new List<ComboBoxSpectrumDeviceItem>();

            foreach (ISpectrumDevice device in deviceManager.ListAll<ISpectrumDevice>())
            {
                _availableDevices.Add(new ComboBoxSpectrumDeviceItem(device));
            }

            ISpectrumDevice activeDevice = deviceManager.GetActive<ISpectrumDevice>();

            // Calls Equals on the active device; a null active device counts as not in the list.
            if (true == ExistsInList(activeDevice))
            {
                SelectedDevice = activeDevice;
            }
            else
            {
                SelectFirstDeviceInList();
            }
        }

        public IEnumerable<ComboBoxSpectrumDeviceItem> AvailableDevices { get { return _availableDevices; } }

        /// <summary>
        /// True only for two or more devices, so a single device gives false.
        /// </summary>
        public bool MultipleDevicesExist 
        { 
            get
            {
                return _availableDevices.Count > 1;
            }
        }

        /// <summary>
        /// The setter does not check the value against AvailableDevices.
        /// </summary>
        public ISpectrumDevice SelectedDevice { get; set; }

        /// <summary>
        /// Asks the device to compare itself with each item's SelectedValue in list order, and
        /// stops at the first match.
        /// </summary>
        private bool ExistsInList(ISpectrumDevice needle)
        {
            foreach (var haystack in _availableDevices)
            {
                if ((null != needle) && needle.Equals(haystack.SelectedValue))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty list leaves SelectedDevice unchanged.
        /// </summary>
        private void SelectFirstDeviceInList()
        {
            if ((null != _availableDevices) && _availableDevices.Count > 0)
            {
                SelectedDevice = _availableDevices[0].SelectedValue;
            }
        }

        private List<ComboBoxSpectrumDeviceItem> _availableDevices;
    }
}
