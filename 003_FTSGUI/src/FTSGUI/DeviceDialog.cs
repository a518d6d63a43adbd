/*
 * Shows the attached devices in a tree, with a settings panel for the chosen spectrometer beside
 * it and a toolbar to rescan, select the active device, view device info or add a virtual
 * instrument. Device work is handed to a logic object from the controller factory, and the dialog
 * passes its TreeView to it. Scans run on a BackgroundWorker that Load creates. Its DoWork step
 * may initialize devices off the UI thread, and its completion step rebuilds the tree, marks the
 * active device and updates the buttons. Closed unhooks the handlers and disposes the worker and
 * the setup panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using FTSGUIController;
using FTSUserInterface;
using FTSUserInterface.Controls;
using FTSUserInterface.Dialogs;
using FTSUserInterface.Dialogs.Devices;
using RalleLin;
using RalleLin.Plugins;
using RalleLin.Threading;

namespace FTSGUI
{
    public class DeviceDialog : FTSGUIDialog
    {
        private GroupBox  groupBox_DeviceTree;
        private TreeView  deviceList;
        private DeviceContextMenu  deviceListContextMenu;
        private ImageList  deviceListImages;
        private ToolStripContainer  toolStripContainer;
        private ToolStrip  toolStrip;
        private TouchScreenMenuButton  tsbScanUSB;
        private TouchScreenMenuButton  tsbViewInfo;
        private TouchScreenMenuButton  tsbSelectActive;
        private TouchScreenMenuButton  tsbAddVirtual;
        private System.ComponentModel.IContainer  components;
        /// <summary>
        /// Optional overlay from the overloaded constructor. It is null when the parameterless
        /// constructor is used, so every use here is null-conditional. It is also passed on to the
        /// device information view model.
        /// </summary>
        private PleaseWaitOverlay  m_waitOverlay;
        private SplitContainer  splitContainer_DialogLayout;
        private DeviceSettingsPanel  panel_DeviceSettings;
        /// <summary>
        /// The spectrometer whose setup panel is currently shown. Selecting the same device again
        /// skips rebuilding its panel.
        /// </summary>
        private SpectrumDevice  m_previouslySelectedSpectrumDevice;
        /// <summary>
        /// Created in Load, and disposed and set to null in Closed. ScanUSB needs it to be
        /// non-null: if it is null, RunWorkerAsync throws, and ScanUSB's catch shows the error in a
        /// message box.
        /// </summary>
        private BackgroundWorker  m_initializeDevicesBackgroundWorker;
        /// <summary>
        /// Cast from the factory result, so any other type throws InvalidCastException, and the
        /// constructor's finally block then disposes the form.
        /// </summary>
        private DeviceDialog_Logic  m_logic;

        /// <summary>
        /// Chains to the parameterless constructor first, so the logic and all controls exist
        /// before the overlay is stored.
        /// </summary>
        public DeviceDialog(PleaseWaitOverlay overlay)
          : this()
        {
            bool constructed = false;
            try {
                this.m_waitOverlay = overlay;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    this.Dispose();
            }
        }

        /// <summary>
        /// The logic must be fetched before InitializeComponent, because that method calls
        /// m_logic.ListAll to build the context menu. The button sizes set afterwards override the
        /// designer sizes: Connect and Info get the wide size and the other two the default size,
        /// both scaled by the stored screen DPI.
        /// </summary>
        public DeviceDialog()
        {
            bool constructed = false;
            try {
                this.m_logic = (DeviceDialog_Logic) ControllerFactory.Instance().GetDeviceDialogLogic();
                this.InitializeComponent();
                this.tsbScanUSB.Size = TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
                this.tsbViewInfo.Size = TouchScreenMenuButton.WideSize(GlobalData.UserSettings().ScreenDPI);
                this.tsbAddVirtual.Size = TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
                this.tsbSelectActive.Size = TouchScreenMenuButton.DefaultSize(GlobalData.UserSettings().ScreenDPI);
                GC.KeepAlive(this);
                constructed = true;
            }
            finally
            {
                // If construction fails, base.Dispose is called directly, which skips this class's
                // override and its container cleanup.
                if (!constructed)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// When disposing, the component container is released first. The finally block ensures
        /// base.Dispose(true) still runs if that throws, and the return keeps control from also
        /// reaching base.Dispose(false).
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }

        /// <summary>
        /// The container holds the image list, which was created with it in InitializeComponent.
        /// </summary>
        private void DisposeComponents()
        {
            IContainer components = this.components;
            if (components != null)
                components.Dispose();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs on the worker thread. The argument is the doInitialize flag from ScanUSB: only true
        /// triggers a full device initialization. Echoing the flag as the result tells the
        /// completion handler whether an initialization was requested.
        /// </summary>
        private void initializeDevices_DoWork(object sender, DoWorkEventArgs e)
        {
            if (ThreadUtils.IsUiThread)
                GC.KeepAlive(this);
            else {
                Thread.CurrentThread.Name = "initializeDevices_DoWork";
                if ((bool) e.Argument)
                    this.m_logic.InitializeDevices();
                e.Result = e.Argument;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Runs when the worker finishes. The tree is repopulated before the active device is
        /// marked and selected, since both act on its nodes. With zero spectrometers, Info and
        /// Select are disabled with a reason text.
        /// </summary>
        private void initializeDevices_Done(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!ThreadUtils.IsUiThread)
                GC.KeepAlive(this);
            else {
                this.m_logic.PopulateDeviceList(this.deviceList);
                this.m_logic.MarkActiveDeviceInTree(this.deviceList);
                this.m_logic.SelectActiveDeviceInTree(this.deviceList);
                this.tsbViewInfo.Enable(0 < this.m_logic.GetSpectrumDeviceNum(), "no Device Detected");
                this.tsbSelectActive.Enable(0 < this.m_logic.GetSpectrumDeviceNum(), "no Device Detected");
                // Hidden unconditionally, although ScanUSB only shows the overlay for a full
                // initialization.
                this.m_waitOverlay?.HideOverlay();
                // Re-enabled here to pair with the disable in ScanUSB, so a second RunWorkerAsync
                // is not started while the worker is busy.
                this.tsbScanUSB.Enabled = true;
                if (null != e.Error)
                {
                    MessageBox.Show(e.Error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else if ((bool) e.Result && 0 == this.m_logic.GetSpectrumDeviceNum())
                {
                    // Reached only when there was no error, an initialization was requested and no
                    // spectrometer was found. For example, Load's ScanUSB(false) with no devices
                    // shows no box, but the Connect button does. The setup panel is dropped so it
                    // shows no stale device.
                    MessageBox.Show("No Spectrometer Found. Please Check the USB Connection and Try Again", "No Spectrometer", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    (this.panel_DeviceSettings.DeviceSetupPanel as IDisposable)?.Dispose();
                    this.panel_DeviceSettings.DeviceSetupPanel = null;
                }
                GC.KeepAlive(this);
            }
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (DeviceDialog));
            this.groupBox_DeviceTree = new System.Windows.Forms.GroupBox();
            this.deviceList = new System.Windows.Forms.TreeView();
            this.deviceListContextMenu = new FTSGUI.DeviceContextMenu(this.m_logic.ListAll<IEnvironmentMeasuringDevice>());
            this.deviceListImages = new System.Windows.Forms.ImageList(this.components);
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.splitContainer_DialogLayout = new System.Windows.Forms.SplitContainer();
            this.panel_DeviceSettings = new FTSGUI.DeviceSettingsPanel();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbScanUSB = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbSelectActive = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbViewInfo = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.tsbAddVirtual = new FTSUserInterface.Controls.TouchScreenMenuButton();
            this.groupBox_DeviceTree.SuspendLayout();
            this.deviceListContextMenu.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) this.splitContainer_DialogLayout).BeginInit();
            this.splitContainer_DialogLayout.Panel1.SuspendLayout();
            this.splitContainer_DialogLayout.Panel2.SuspendLayout();
            this.splitContainer_DialogLayout.SuspendLayout();
            this.panel_DeviceSettings.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            this.groupBox_DeviceTree.Controls.Add(this.deviceList);
            this.groupBox_DeviceTree.Dock = DockStyle.Fill;
            this.groupBox_DeviceTree.Location = new System.Drawing.Point(0, 0);
            this.groupBox_DeviceTree.Name = "groupBox_DeviceTree";
            this.groupBox_DeviceTree.Padding = new Padding(7);
            this.groupBox_DeviceTree.Size = new Size(306, 464);
            this.groupBox_DeviceTree.TabIndex = 0;
            this.groupBox_DeviceTree.TabStop = false;
            this.groupBox_DeviceTree.Text = "Attached Devices";
            this.deviceList.ContextMenuStrip = this.deviceListContextMenu;
            this.deviceList.Dock = DockStyle.Fill;
            this.deviceList.ImageIndex = 0;
            this.deviceList.ImageList = this.deviceListImages;
            this.deviceList.Location = new System.Drawing.Point(7, 20);
            this.deviceList.Name = "deviceList";
            this.deviceList.SelectedImageIndex = 0;
            this.deviceList.Size = new Size(292, 437);
            this.deviceList.TabIndex = 0;
            this.deviceList.AfterSelect += new TreeViewEventHandler(this.deviceList_AfterSelect);
            this.deviceList.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.deviceList_DoubleClick);
            this.deviceListContextMenu.SelectThisDevice += new EventHandler(this.OnSelectDevice);
            this.deviceListContextMenu.ViewInfoOnDevice += new EventHandler(this.OnViewInfoOnDevice);
            this.deviceListContextMenu.SelectedEnvironmentSource += new System.EventHandler<RalleLin.SelectedDeviceEventArgs>(this.OnEnvironmentSourceSelected);
            this.deviceListImages.ImageStream = (ImageListStreamer) componentResourceManager.GetObject("deviceListImages.ImageStream");
            this.deviceListImages.TransparentColor = Color.Silver;
            this.deviceListImages.Images.SetKeyName(0, "DefaultIcon");
            this.deviceListImages.Images.SetKeyName(1, "CheckMark");
            this.toolStripContainer.BottomToolStripPanelVisible = false;
            this.toolStripContainer.ContentPanel.AutoScroll = true;
            this.toolStripContainer.ContentPanel.Controls.Add(this.splitContainer_DialogLayout);
            this.toolStripContainer.ContentPanel.Controls.Add(this.toolStrip);
            this.toolStripContainer.ContentPanel.Size = new Size(977, 534);
            this.toolStripContainer.Dock = DockStyle.Fill;
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Margin = new Padding(0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            this.toolStripContainer.Size = new Size(977, 559);
            this.toolStripContainer.TabIndex = 2;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // splitContainer_DialogLayout
            // 
            this.splitContainer_DialogLayout.Dock = DockStyle.Fill;
            this.splitContainer_DialogLayout.Location = new System.Drawing.Point(0, 70);
            this.splitContainer_DialogLayout.Name = "splitContainer_DialogLayout";
            // 
            // splitContainer_DialogLayout.Panel1
            // 
            this.splitContainer_DialogLayout.Panel1.Controls.Add(this.groupBox_DeviceTree);
            // 
            // splitContainer_DialogLayout.Panel2
            // 
            this.splitContainer_DialogLayout.Panel2.Controls.Add(this.panel_DeviceSettings);
            this.splitContainer_DialogLayout.Size = new Size(977, 464);
            this.splitContainer_DialogLayout.SplitterDistance = 306;
            this.splitContainer_DialogLayout.TabIndex = 3;
            // 
            // panel_DeviceSettings
            // 
            this.panel_DeviceSettings.Dock = DockStyle.Fill;
            this.panel_DeviceSettings.Location = new System.Drawing.Point(0, 0);
            this.panel_DeviceSettings.Name = "panel_DeviceSettings";
            this.panel_DeviceSettings.Size = new Size(667, 464);
            this.panel_DeviceSettings.TabIndex = 0;
            // 
            // toolStrip
            // 
            this.toolStrip.AutoSize = false;
            this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.toolStrip.Items.AddRange(new ToolStripItem[4]
            {
                this.tsbScanUSB,
                this.tsbSelectActive,
                this.tsbViewInfo,
                this.tsbAddVirtual
            });
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = ToolStripRenderMode.System;
            this.toolStrip.Size = new Size(977, 70);
            this.toolStrip.TabIndex = 2;
            this.toolStrip.Text = ".";
            // 
            // tsbScanUSB
            // 
            this.tsbScanUSB.Image = (Image) componentResourceManager.GetObject("tsbScanUSB.Image");
            this.tsbScanUSB.ImageTransparentColor = Color.Silver;
            this.tsbScanUSB.Name = "tsbScanUSB";
            this.tsbScanUSB.Text = "&Connect\r\nDevices";
            this.tsbScanUSB.ToolTipText = "Initialize All USB-Connected Devices (Removes Virtual OSAs)";
            this.tsbScanUSB.Click += new EventHandler(this.btn_ScanUSB_Click);
            // 
            // tsbSelectActive
            // 
            this.tsbSelectActive.Image = (Image) componentResourceManager.GetObject("tsbSelectActive.Image");
            this.tsbSelectActive.ImageTransparentColor = Color.Silver;
            this.tsbSelectActive.Name = "tsbSelectActive";
            this.tsbSelectActive.Text = "&Select ";
            this.tsbSelectActive.ToolTipText = "Select the Marked Instrument as Active";
            this.tsbSelectActive.Click += new EventHandler(this.btn_Select_Click);
            // 
            // tsbViewInfo
            // 
            this.tsbViewInfo.Image = (Image) componentResourceManager.GetObject("tsbViewInfo.Image");
            this.tsbViewInfo.ImageTransparentColor = Color.Silver;
            this.tsbViewInfo.Name = "tsbViewInfo";
            this.tsbViewInfo.Text = "View &Info";
            this.tsbViewInfo.ToolTipText = "View Info on the Currently Selected Instrument";
            this.tsbViewInfo.Click += new EventHandler(this.btn_ViewInfo_Click);
            // 
            // tsbAddVirtual
            // 
            this.tsbAddVirtual.Image = (Image) componentResourceManager.GetObject("tsbAddVirtual.Image");
            this.tsbAddVirtual.ImageTransparentColor = Color.Silver;
            this.tsbAddVirtual.Name = "tsbAddVirtual";
            this.tsbAddVirtual.Text = "&Virtual";
            this.tsbAddVirtual.ToolTipText = "Add a Virtual Instrument";
            this.tsbAddVirtual.Click += new EventHandler(this.tsbAddVirtual_Click);
            // 
            // DeviceDialog
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(977, 600);
            this.Controls.Add(this.toolStripContainer);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon) componentResourceManager.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceDialog";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "Devices";
            this.Load += new EventHandler(this.DeviceDialog_Load);
            this.Closed += new EventHandler(this.DeviceDialog_Closed);
            this.groupBox_DeviceTree.ResumeLayout(false);
            this.deviceListContextMenu.ResumeLayout(false);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.splitContainer_DialogLayout.Panel1.ResumeLayout(false);
            this.splitContainer_DialogLayout.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) this.splitContainer_DialogLayout).EndInit();
            this.splitContainer_DialogLayout.ResumeLayout(false);
            this.panel_DeviceSettings.ResumeLayout(false);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The default icon is given to the logic before any population. The first ScanUSB(false)
        /// lists the devices already known without initializing them or showing the overlay.
        /// </summary>
        private void DeviceDialog_Load(object sender, EventArgs e)
        {
            this.m_logic.SetDefaultIcon(this.deviceListImages.Images["DefaultIcon"]);
            this.m_initializeDevicesBackgroundWorker = new BackgroundWorker();
            this.m_initializeDevicesBackgroundWorker.WorkerReportsProgress = false;
            this.m_initializeDevicesBackgroundWorker.WorkerSupportsCancellation = false;
            this.m_initializeDevicesBackgroundWorker.DoWork += new DoWorkEventHandler(this.initializeDevices_DoWork);
            this.m_initializeDevicesBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.initializeDevices_Done);
            this.ScanUSB(false);
        }

        /// <summary>
        /// The setup panel is disposed here because it comes from the device, not from this form's
        /// container. The worker part is skipped if Load never ran.
        /// </summary>
        private void DeviceDialog_Closed(object sender, EventArgs e)
        {
            this.deviceList.AfterSelect -= new TreeViewEventHandler(this.deviceList_AfterSelect);
            this.deviceList.NodeMouseDoubleClick -= new TreeNodeMouseClickEventHandler(this.deviceList_DoubleClick);
            this.deviceListContextMenu.SelectThisDevice -= new EventHandler(this.OnSelectDevice);
            this.deviceListContextMenu.ViewInfoOnDevice -= new EventHandler(this.OnViewInfoOnDevice);
            this.deviceListContextMenu.SelectedEnvironmentSource -= new EventHandler<SelectedDeviceEventArgs>(this.OnEnvironmentSourceSelected);
             this.tsbScanUSB.Click -= new EventHandler(this.btn_ScanUSB_Click);
             this.tsbSelectActive.Click -= new EventHandler(this.btn_Select_Click);
             this.tsbViewInfo.Click -= new EventHandler(this.btn_ViewInfo_Click);
             this.tsbAddVirtual.Click -= new EventHandler(this.tsbAddVirtual_Click);
            if (null != this.panel_DeviceSettings.DeviceSetupPanel)
            {
                (this.panel_DeviceSettings.DeviceSetupPanel as IDisposable)?.Dispose();
                this.panel_DeviceSettings.DeviceSetupPanel = null;
            }
            if (null == this.m_initializeDevicesBackgroundWorker)
                return;
            this.m_initializeDevicesBackgroundWorker.DoWork -= new DoWorkEventHandler(this.initializeDevices_DoWork);
            this.m_initializeDevicesBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.initializeDevices_Done);
            this.m_initializeDevicesBackgroundWorker.Dispose();
            this.m_initializeDevicesBackgroundWorker = null;
        }

        /// <summary>
        /// A rescan is refused while any device is acquiring. Otherwise a full initialization
        /// starts with the wait overlay.
        /// </summary>
        private void btn_ScanUSB_Click(object sender, EventArgs e)
        {
            if (GlobalData.DeviceManager().AnyExistingDeviceIsRunningAcquisition())
            {
                MessageBox.Show("Cannot Initialize the Device List while an Acquisition is Running. Please Stop the Acquisition and Try Again.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                GC.KeepAlive(this);
            }
            else
                this.ScanUSB(true);
        }

        /// <summary>
        /// A spectrometer takes precedence and opens the info window. Failing that, a single-value
        /// device is shown by the logic. With neither selected, nothing happens.
        /// </summary>
        private void btn_ViewInfo_Click(object sender, EventArgs e)
        {
            SpectrumDevice spectrumDevice = this.m_logic.GetSelectedSpectrumDevice(this.deviceList);
            if (null != spectrumDevice)
            {
                GC.KeepAlive(this);
                this.ViewInfoOnSpectrometer(spectrumDevice);
            }
            else
            {
                SingleValueDevice valueDevice = this.m_logic.GetSelectedSingleValueDevice(this.deviceList);
                if (null == valueDevice)
                    return;
                this.m_logic.ShowSingleValueDevice(valueDevice.device);
            }
        }

        private void btn_Select_Click(object sender, EventArgs e)
        {
            this.SelectCurrentSpectrumDevice();
        }

        /// <summary>
        /// Select is enabled only for nodes the logic accepts, and the Info label shortens to
        /// "View" otherwise. The setup panel is rebuilt only when a different spectrometer is
        /// selected, so other nodes keep the previous panel. A device that is neither single- nor
        /// multiple-channel throws.
        /// </summary>
        private void deviceList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            bool canSelect = this.m_logic.CanSelectDeviceSelectedInTree(this.deviceList);
            this.tsbSelectActive.Enable(canSelect, "Current Device is not a Spectrometer");
            string text = canSelect ? "View Info" : "View";
            if (!text.Equals(this.tsbViewInfo.Text))
                this.tsbViewInfo.Text = text;
            SpectrumDevice spectrumDevice = this.m_logic.GetSelectedSpectrumDevice(this.deviceList);
            if (null != spectrumDevice && this.m_previouslySelectedSpectrumDevice != spectrumDevice)
            {
                ISpectrumDevice device = spectrumDevice.device;
                IDeviceSetupPanel setupPanel;
                if (device is ISingleChannelSpectrumDevice singleChannelDevice)
                    setupPanel = singleChannelDevice.GetDeviceSetupPanel();
                else if (device is IMultipleChannelSpectrumDevice multipleChannelDevice)
                {
                    setupPanel = multipleChannelDevice.GetDeviceSetupPanel();
                }
                else
                {
                    throw new Exception("spectrumDevice in DeviceDialog is neither of type SingleChannel or MultipleChannel");
                }
                // User settings are registered before the panel is shown. It fills the settings
                // area only if it is a Control.
                setupPanel.RegisterUserSettings(GlobalData.UserSettings());
                if (setupPanel is Control control)
                    control.Dock = DockStyle.Fill;
                this.panel_DeviceSettings.DeviceSetupPanel = setupPanel;
                this.m_previouslySelectedSpectrumDevice = spectrumDevice;
            }
            this.SetContextMenuDevice();
        }

        /// <summary>
        /// Forwards to the View Info handler, which ignores its arguments.
        /// </summary>
        private void viewInfoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.btn_ViewInfo_Click(null, null);
        }

        /// <summary>
        /// A spectrometer takes precedence over a single-value device. If neither is selected, the
        /// menu keeps the device from the previous selection.
        /// </summary>
        private void SetContextMenuDevice()
        {
            SpectrumDevice spectrumDevice = this.m_logic.GetSelectedSpectrumDevice(this.deviceList);
            if (null != spectrumDevice)
            {
                this.deviceListContextMenu.Device = spectrumDevice.device;
                GC.KeepAlive(this);
            }
            else
            {
                SingleValueDevice valueDevice = this.m_logic.GetSelectedSingleValueDevice(this.deviceList);
                if (null == valueDevice)
                    return;
                this.deviceListContextMenu.Device = valueDevice.device;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Opens a modeless WPF window owned by this form, so it centers on the dialog and shares
        /// the wait overlay.
        /// </summary>
        private void ViewInfoOnSpectrometer(SpectrumDevice device)
        {
            DeviceInformationDialog informationDialog = new DeviceInformationDialog(new DeviceInformationViewModel(device.device, this.m_waitOverlay));
            WindowsFormsUtil.SetOwnerOfWindow(this, informationDialog);
            informationDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            informationDialog.Show();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// After the modal virtual-device dialog closes, the tree is refreshed without
        /// reinitializing hardware.
        /// </summary>
        private void tsbAddVirtual_Click(object sender, EventArgs e)
        {
            new VirtualDeviceDialog_Logic(GlobalData.DeviceManager(), GlobalData.UserSettings()).ShowDialog();
            this.ScanUSB(false);
        }

        /// <summary>
        /// Only nodes whose Tag holds a SpectrumDevice open the info window; all other nodes are
        /// ignored.
        /// </summary>
        private void deviceList_DoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            SpectrumDevice tag = e.Node.Tag as SpectrumDevice;
            if (null == tag)
                GC.KeepAlive(this);
            else
                this.ViewInfoOnSpectrometer(tag);
        }

        private void OnSelectDevice(object sender, EventArgs e)
        {
            this.SelectCurrentSpectrumDevice();
        }

        private void OnViewInfoOnDevice(object sender, EventArgs e)
        {
            this.btn_ViewInfo_Click(sender, e);
        }

        /// <summary>
        /// Sets the chosen environment device as the external source of the spectrometer selected
        /// in the tree. The call is ignored when the choice is null or not an
        /// IEnvironmentMeasuringDevice, or when no spectrometer is selected.
        /// </summary>
        private void OnEnvironmentSourceSelected(object sender, SelectedDeviceEventArgs e)
        {
            if (e.SelectedDevice == null)
            {
                GC.KeepAlive(this);
            }
            else
            {
                IEnvironmentMeasuringDevice environmentDevice = e.SelectedDevice as IEnvironmentMeasuringDevice;
                if (null == environmentDevice)
                {
                    GC.KeepAlive(this);
                }
                else
                {
                    SpectrumDevice spectrumDevice = this.m_logic.GetSelectedSpectrumDevice(this.deviceList);
                    if (null != spectrumDevice)
                    {
                        ISpectrumDevice device = spectrumDevice.device;
                        if (null != device)
                            device.ExternalEnvironmentSource = environmentDevice;
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// The tree is re-marked only after the device was set as active. An ArgumentException from
        /// the logic is reported as the device not being found, naming its model and serial.
        /// </summary>
        private void SelectCurrentSpectrumDevice()
        {
            SpectrumDevice selectedDevice = this.m_logic.GetSelectedSpectrumDevice(this.deviceList);
            if (null == selectedDevice)
                return;
            try
            {
                this.m_logic.SetAsActiveDevice(selectedDevice);
                this.m_logic.MarkActiveDeviceInTree(this.deviceList);
            }
            catch (ArgumentException)
            {
                ISpectrumDevice device = selectedDevice.device;
                string text = string.Format("The device {0:S}({1:S}) cannot be found by the system. Please check the spectrometer and the USB-link and try again.", device.GetDeviceModel(), device.GetSerial());
                MessageBox.Show(this, text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The Connect button is disabled before the worker starts, and the flag travels to DoWork
        /// as its argument. If starting throws, the message box is shown but the completion handler
        /// never runs, so the button stays disabled.
        /// </summary>
        private void ScanUSB([MarshalAs(UnmanagedType.U1)] bool doInitialize)
        {
            try
            {
                this.tsbScanUSB.Enabled = false;
                this.m_initializeDevicesBackgroundWorker.RunWorkerAsync(doInitialize);
                if (!doInitialize)
                    return;
                this.m_waitOverlay?.ShowPleaseWaitOverlay("Initializing Devices, Please Wait");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            GC.KeepAlive(this);
        }
    }
}
