/*
 * Shows a compact toolbar of five drop-down buttons for an OSA device (resolution, sensitivity and
 * detector temperature, then a separator, then apodization and zero fill) and passes all device
 * work to a view-model object built in each constructor. RegisterDevice gives the device to that
 * view model, and the Load handler later gives it the drop-down buttons. OnSettingsChanged
 * refreshes the panel through Update, queuing the refresh on the UI thread when the event arrives
 * on another thread. The settings, apply and user-level members of the setup-panel interface do
 * nothing here.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RalleLin.Formatting;
using RalleLin.Plugins;
using RalleLin.Threading;
using RalleLin.UserInterface;

namespace RalleLin.Devices.OSA20X.Configuration
{
    public class OSASmallDeviceSetupPanel : UserControl, IDeviceSetupPanel
    {
        /// <summary>
        /// Holds the device registration, the read-only flag and the drop-down contents; both
        /// constructors create it before InitializeComponent, so it exists before any control does.
        /// </summary>
        private OSA20XSmallSetupPanelViewModel m_controller;

        public OSASmallDeviceSetupPanel()
        {
            this.m_controller = new OSA20XSmallSetupPanelViewModel();
            InitializeComponent();
        }

        public OSASmallDeviceSetupPanel(bool oscilloscopeMasterSwitchEnabled)
        {
            this.m_controller = new OSA20XSmallSetupPanelViewModel();
            // The flag is stored before the buttons exist; the view model receives the buttons
            // later, in the Load handler.
            this.m_controller.OscillscopeMasterSwitchEnabled = oscilloscopeMasterSwitchEnabled;
            InitializeComponent();
        }

        #region IDeviceSetupPanel Members

        public void RegisterDevice(ISpectrumDevice newDevice)
        {
            m_controller.RegisterDevice(newDevice);
        }

        public void RegisterUserSettings(SoftwareSettings settings)
        {
        }

        /// <summary>
        /// Delegates to the view model; OnSettingsChanged binds its MethodInvoker to this method,
        /// so queued refreshes also end up here.
        /// </summary>
        public void Update()
        {
            m_controller.Update();
        }

        public void ApplySettings()
        {
        }

        public void ToggleUserXPLevel()
        {
        }

        #endregion

        #region Interface

        public bool ReadOnly
        {
            get { return m_controller.ReadOnly; }
            set { m_controller.ReadOnly = value; }
        }

        public bool OscilloscopeMasterSwitchEnabled
        {
            get { return m_controller.OscillscopeMasterSwitchEnabled; }
            set { m_controller.OscillscopeMasterSwitchEnabled = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// The event arguments are not used; only events whose sender is an IDevice that the view
        /// model reports as its own cause a refresh.
        /// </summary>
        public void OnSettingsChanged(object sender, DeviceModeChangeEventArgs ignored)
        {
            IDevice d = (sender as IDevice);

            if (d != null && m_controller.IsOurDevice(d))
            {
                // BeginInvoke needs a window handle, so it is used only when the handle exists and
                // the call is off the UI thread; otherwise Update runs directly on the calling
                // thread.
                if (this.IsHandleCreated && (!ThreadUtils.IsUiThread))
                {
                    try
                    {
                        MethodInvoker updateMethod = new MethodInvoker(this.Update);
                        this.BeginInvoke(updateMethod);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    Update();
                }
            }
        }

        /// <summary>
        /// The buttons are registered only once the control loads, so the view model cannot fill
        /// them before then.
        /// </summary>
        private void OSASmallDeviceSetupPanel_Load(object sender, EventArgs e)
        {
            m_controller.RegisterCombo_Apodization(combo_Apodization);
            m_controller.RegisterCombo_ZeroFill(combo_ZeroFill);
            m_controller.RegisterCombo_DetectorTemperatureMode(combo_DetectorTemperature);
            m_controller.RegisterCombo_ResolutionMode(combo_Resolution);
            m_controller.RegisterCombo_SensitivityMode(combo_Sensitivity);
        }

        #endregion

        #region Designer Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ts_DeviceControls = new System.Windows.Forms.ToolStrip();
            this.combo_DetectorTemperature = new System.Windows.Forms.ToolStripDropDownButton();
            this.combo_Apodization = new System.Windows.Forms.ToolStripDropDownButton();
            this.combo_ZeroFill = new System.Windows.Forms.ToolStripDropDownButton();
            this.combo_Sensitivity = new System.Windows.Forms.ToolStripDropDownButton();
            this.combo_Resolution = new System.Windows.Forms.ToolStripDropDownButton();
            this.SuspendLayout();
            // 
            // combo_Apodization
            // 
            this.combo_Apodization.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.combo_Apodization.Name = "combo_Apodization";
            this.combo_Apodization.Size = new System.Drawing.Size(164, 20);
            this.combo_Apodization.Text = string.Empty;
            // 
            // combo_ZeroFill
            // 
            this.combo_ZeroFill.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.combo_ZeroFill.Name = "combo_ZeroFill";
            this.combo_ZeroFill.Size = new System.Drawing.Size(164, 20);
            this.combo_ZeroFill.Text = string.Empty;
            // 
            // combo_Sensitivity
            // 
            this.combo_Sensitivity.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.combo_Sensitivity.Name = "combo_Sensitivity";
            this.combo_Sensitivity.Size = new System.Drawing.Size(164, 20);
            this.combo_Sensitivity.Text = string.Empty;
            // 
            // combo_Resolution
            // 
            this.combo_Resolution.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.combo_Resolution.Name = "combo_Resolution";
            this.combo_Resolution.Size = new System.Drawing.Size(164, 20);
            this.combo_Resolution.Text = string.Empty;
            // 
            // combo_DetectorTemperature
            // 
            this.combo_DetectorTemperature.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.combo_DetectorTemperature.Name = "combo_DetectorTemperature";
            this.combo_DetectorTemperature.Size = new System.Drawing.Size(164, 20);
            this.combo_DetectorTemperature.Text = string.Empty;
            // 
            // Details
            // 
            this.ts_DeviceControls.Padding = new System.Windows.Forms.Padding(0);
            this.ts_DeviceControls.Margin = new System.Windows.Forms.Padding(0);
            this.ts_DeviceControls.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ts_DeviceControls.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.ts_DeviceControls.Stretch = true;
            this.ts_DeviceControls.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.ts_DeviceControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ts_DeviceControls.Name = "InstrumentList";
            this.ts_DeviceControls.AutoSize = true;
            this.ts_DeviceControls.Size = new System.Drawing.Size(200, 20);
            this.ts_DeviceControls.Items.AddRange(new ToolStripItem[] { this.combo_Resolution, this.combo_Sensitivity, this.combo_DetectorTemperature, new System.Windows.Forms.ToolStripSeparator(), this.combo_Apodization, this.combo_ZeroFill });
            // 
            // OSASmallDeviceSetupPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(200F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(ts_DeviceControls);
            this.Name = "OSASmallDeviceSetupPanel";
            this.Text = string.Empty;
            this.Load += new System.EventHandler(this.OSASmallDeviceSetupPanel_Load);
            this.AutoSize = true;
            this.ResumeLayout(false);
        }
        private System.Windows.Forms.ToolStrip ts_DeviceControls;
        private System.Windows.Forms.ToolStripDropDownButton combo_Apodization;
        private System.Windows.Forms.ToolStripDropDownButton combo_ZeroFill;
        private System.Windows.Forms.ToolStripDropDownButton combo_Sensitivity;
        private System.Windows.Forms.ToolStripDropDownButton combo_Resolution;
        private System.Windows.Forms.ToolStripDropDownButton combo_DetectorTemperature;

        #endregion
    }
}
