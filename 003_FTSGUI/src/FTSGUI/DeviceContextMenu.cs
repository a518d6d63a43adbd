/*
 * Context menu for one device in a list: the caller assigns Device, and each time the menu opens,
 * OnMenuOpening enables or hides items depending on whether that device is an ISpectrumDevice that
 * accepts an external environment source. The environment submenu is rebuilt on every opening from
 * the sequence passed to the constructor. It gets one item per other environment measuring device,
 * and the current external source is checked. Clicks become events: SelectThisDevice and
 * ViewInfoOnDevice carry no data, while SelectedEnvironmentSource carries the device stored in the
 * clicked item's Tag. The menu changes no device itself; handlers of these events do.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using RalleLin;

namespace FTSGUI
{
    public class DeviceContextMenu : ContextMenuStrip
    {
        /// <summary>
        /// Count() and foreach run against this sequence on each opening, not against a copy taken
        /// here.
        /// </summary>
        private IEnumerable<IEnvironmentMeasuringDevice> environmentDevices;

        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ToolStripMenuItem viewInfoITem;
        private System.Windows.Forms.ToolStripMenuItem selectThisDeviceItem;
        private System.Windows.Forms.ToolStripMenuItem environmentSourceList;

        public DeviceContextMenu(IEnumerable<IEnvironmentMeasuringDevice> envDevices)
        {
            environmentDevices = envDevices;
            // Until the caller assigns Device, opening the menu disables both fixed items and
            // hides the environment submenu.
            Device = null;

            InitializeComponent();
        }

        public event EventHandler SelectThisDevice;
        public event EventHandler ViewInfoOnDevice;

        public event EventHandler<SelectedDeviceEventArgs> SelectedEnvironmentSource;

        public IDevice Device { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create the list of menu options
        /// </summary>
        private void InitializeComponent()
        {
            this.selectThisDeviceItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewInfoITem = new System.Windows.Forms.ToolStripMenuItem();
            this.environmentSourceList = new System.Windows.Forms.ToolStripMenuItem();
            this.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{
                this.selectThisDeviceItem,
                this.viewInfoITem,
                this.environmentSourceList});
            this.Name = "deviceListContextMenu";
            this.Size = new System.Drawing.Size(169, 48);
            this.Opening += new System.ComponentModel.CancelEventHandler(this.OnMenuOpening);

            this.selectThisDeviceItem.Name = "selectThisDeviceToolStripMenuItem";
            this.selectThisDeviceItem.Size = new System.Drawing.Size(168, 22);
            this.selectThisDeviceItem.Text = "Select This Device";
            this.selectThisDeviceItem.Click += new EventHandler(selectThisDevice_Click);

            this.viewInfoITem.Name = "viewInfoToolStripMenuItem";
            this.viewInfoITem.Size = new System.Drawing.Size(168, 22);
            this.viewInfoITem.Text = "View Info";
            this.viewInfoITem.Click += new EventHandler(viewInfo_Click);

            // 
            // environmentSourceList
            // 
            this.environmentSourceList.Name = "environmentSourceList";
            this.environmentSourceList.Size = new System.Drawing.Size(168, 22);
            this.environmentSourceList.Text = "Get Environment Data From";
        }


        /// <summary>
        /// The View Info On Device menu item was selected, evaluate the
        /// nearly identical event to the one for this action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void viewInfo_Click(object sender, EventArgs e)
        {
            ViewInfoOnDevice?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Evaluate the menu operation and determine what of the menu options to show.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            RalleLin.ISpectrumDevice spectrumDevice = Device as RalleLin.ISpectrumDevice;

            // Both items need a spectrum device; for a null Device or any other IDevice they stay
            // visible but greyed out.
            selectThisDeviceItem.Enabled = viewInfoITem.Enabled = (null != spectrumDevice);

            bool showEnvironmentItems = (null != spectrumDevice && spectrumDevice.AcceptsExternalEnvironmentMeasuringDevice);
            // Hidden when the device list is null or empty, even if the device accepts an external
            // source.
            environmentSourceList.Visible = showEnvironmentItems && ExistsEnvironmentMeasuringDevices();

            if (showEnvironmentItems)
            {
                ToolStripMenuItem[] items = BuildListOfEnvironmentMeasuringDevices();

                // Old items are cleared first so repeated openings don't pile up entries. For
                // example, a list holding only the opened device itself yields zero items, so the
                // submenu is hidden.
                environmentSourceList.DropDownItems.Clear();
                if (null != items && items.Length > 0)
                    environmentSourceList.DropDownItems.AddRange(items);
                else
                    environmentSourceList.Visible = false;
            }
        }

        /// <summary>
        /// The Select This Device menu item was selected, evaluate the
        /// nearly identical event to the one for this action.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectThisDevice_Click(object sender, EventArgs e)
        {
            SelectThisDevice?.Invoke(this, EventArgs.Empty);
        }

        private void OnEnvironmentSourceSelected(object sender, EventArgs e)
        {
            ToolStripMenuItem clickedItem = sender as ToolStripMenuItem;

            if (null != clickedItem)
            {
                // Tag holds the device stored by BuildListOfEnvironmentMeasuringDevices; an item
                // whose Tag is not an IDevice raises no event.
                IDevice device = clickedItem.Tag as IDevice;

                if (null == device)
                    return;
                else
                {
                    // Notify the environment source has changed
                    SelectedEnvironmentSource?.Invoke(this, new SelectedDeviceEventArgs(device));
                }
            }
        }

        #region Helpers

        private bool ExistsEnvironmentMeasuringDevices()
        {
            IEnumerable<IEnvironmentMeasuringDevice> environmentMeasuringDevices = environmentDevices;

            return (null != environmentMeasuringDevices && environmentMeasuringDevices.Count() > 0);
        }


        /// <summary>
        /// Build the list of available Environment Measuring Devices, excluding
        /// the device that is already the assigned External Environmental device.
        /// </summary>
        /// <returns>The list of available devices that can be selected</returns>
        private ToolStripMenuItem[] BuildListOfEnvironmentMeasuringDevices()
        {
            ToolStripMenuItem listItem;
            // This is only a capacity hint: the result can be one shorter because the opened
            // device is skipped.
            int count = (null != environmentDevices) ? environmentDevices.Count() : 0;
            ISpectrumDevice currentDevice = Device as ISpectrumDevice;

            // Returns an empty array rather than null, which OnMenuOpening treats as "hide the
            // submenu".
            if (null == currentDevice || null == environmentDevices)
                return new ToolStripMenuItem[0];

            List<ToolStripMenuItem> list = new List<ToolStripMenuItem>(count);

            foreach (IEnvironmentMeasuringDevice mdevice in environmentDevices)
            {
                IDevice device = mdevice as IDevice;

                // This is a reference comparison between interface values, so it skips only the
                // very object the menu was opened for.
                if (device == Device)
                    continue;       // Don't allow a device that is already an
                                    // Environmental Source as a possible
                                    // selection for that same source

                listItem = new ToolStripMenuItem();
                listItem.Text = device.ToString();
                listItem.Tag = device;
                // Checks the device currently assigned as this spectrum device's external source,
                // so the user sees which one is in use.
                listItem.Checked = (mdevice == currentDevice.ExternalEnvironmentSource);
                // Every item shares this one handler, which tells the items apart by their Tag.
                listItem.Click += new EventHandler(OnEnvironmentSourceSelected);
                list.Add(listItem);
            }

            return list.ToArray();
        }

        #endregion
    }
}
