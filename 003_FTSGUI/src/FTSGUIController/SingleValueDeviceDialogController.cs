using System;
using System.Windows.Forms;

using RalleLin;
using RalleLin.Devices;
using FTSUserInterface;
using FTSGUI;

namespace FTSGUIController
{
    /// <summary>
    /// Controller for SingleValueDeviceDialog.
    /// </summary>
    class SingleValueDeviceDialogController
    {
        /// <summary>
        /// Every acquisition call first casts this to ISingleValueAcquisitionDevice; a device that
        /// does not implement it is shown only, and start, stop and running checks do nothing or
        /// report false.
        /// </summary>
        ISingleValueDevice m_device;
        /// <summary>
        /// Null whenever no dialog is open; Show() and IsShowing() rely on this, and
        /// OnDialogClosing resets it.
        /// </summary>
        SingleValueDeviceDialog m_dialog;
        /// <summary>
        /// Construct controller for the given device.
        /// </summary>
        public SingleValueDeviceDialogController(ISingleValueDevice device)
        {
            m_device = device;
            m_dialog = null;
        }
        /// <summary>
        /// Start acquisition and display through the given display panel.
        /// </summary>
        /// <param name="panel">Display panel.</param>
        public void RegisterDisplayPanel(Panel panel)
        {
            // The panel is handed to the device before the reading handler is attached, so a
            // reading raised right after subscription already has a panel to draw into.
            m_device.SetPanel(panel);
            ISingleValueAcquisitionDevice acqDevice
                = m_device as ISingleValueAcquisitionDevice;
            if (null != acqDevice)
            {
                // Subscribed once per load; OnDialogClosing removes it again, since a delegate
                // left attached keeps this controller reachable from the device.
                acqDevice.OnRetrievedValue
                    += new EventHandler<SingleValueDeviceReadingEventArgs>(UpdatedValue);
            }
        }
        /// <summary>
        /// Retrieve window caption.
        /// </summary>
        /// <returns>Window caption.</returns>
        public string GetWindowCaption()
        {
            return StandardFormat.DeviceName(m_device);
        }
        /// <summary>
        /// Return the serial number of the device.
        /// </summary>
        /// <returns>Serial number of the device.</returns>
        public string DeviceSerial()
        {
            return m_device.GetSerial();
        }
        /// <summary>
        /// Check if a dialog has opened.
        /// </summary>
        /// <returns>True if opened otherwise false.</returns>
        public bool IsShowing()
        {
            return m_dialog != null;
        }
        /// <summary>
        /// Show dialog.
        /// </summary>
        public void Show()
        {
            // Calling Show() while a dialog is already open does nothing, so there is at most one
            // dialog per controller.
            if (m_dialog == null)
            {
                m_dialog = new SingleValueDeviceDialog();    
                // The close handler and controller are set before Show(), because the dialog's
                // Load handler calls back into the controller.
                m_dialog.CloseCallback
                    += new EventHandler(OnDialogClosing);
                m_dialog.SetController(this);
                m_dialog.Show();
            }
        }
        /// <summary>
        /// Make dialog focused.
        /// </summary>
        public void BringToFront()
        {
            // Read into a local so the null check and the call use the same reference even if
            // closing clears the field in between.
            SingleValueDeviceDialog dialog = m_dialog;
            if (dialog != null)
            {
                dialog.BringToFront();
            }
        }
        /// <summary>
        /// Check whether the device is running continuous acquisition.
        /// </summary>
        /// <returns>True if acquisition is running otherwise false.</returns>
        public bool IsRunning()
        {
            ISingleValueAcquisitionDevice acqDevice
                = m_device as ISingleValueAcquisitionDevice;
            // A device without continuous acquisition is reported as not running.
            if (null == acqDevice)
            {
                return false;
            }
            return acqDevice.IsRunningAcquisition();
        }
        /// <summary>
        /// Stop the continuous acquisition of the device.
        /// </summary>
        public void CancelAcquisition()
        {
            ISingleValueAcquisitionDevice acqDevice
                = m_device as ISingleValueAcquisitionDevice;
            if (null != acqDevice)
            {
                acqDevice.CancelAcquisition();
            }
        }
        /// <summary>
        /// Start the continuous acquisition of the device.
        /// </summary>
        public void StartAcquisition()
        {
            ISingleValueAcquisitionDevice acqDevice
                = m_device as ISingleValueAcquisitionDevice;
            if (null != acqDevice)
            {
                acqDevice.StartContinuousAcquisition();   
            }
        }
        private void OnDialogClosing(object sender, EventArgs e)
        {
            ISingleValueAcquisitionDevice acqDevice
                = m_device as ISingleValueAcquisitionDevice;
            if (null != acqDevice)
            {
                // Removal works with a new delegate instance because delegate equality compares
                // target and method.
                acqDevice.OnRetrievedValue
                    -= new EventHandler<SingleValueDeviceReadingEventArgs>(UpdatedValue);
            }
            // Clearing the field lets a later Show() build a fresh dialog.
            m_dialog = null;
        }
        private void UpdatedValue(object sender, SingleValueDeviceReadingEventArgs e)
        {
        }
    }
}
