/*
 * Provides a WinForms user control that holds a single tool strip of drop-down buttons, text boxes
 * and labels for spectrometer and oscilloscope settings, and hands all state and behaviour to a
 * view model. Each constructor builds the view model before InitializeComponent creates the
 * widgets. The Load handler then hands every widget to the view model. Interface calls and
 * properties forward straight to the view model. Settings-change events are filtered to the
 * registered device, and the refresh is moved onto the UI thread when needed.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using RalleLin.Plugins;
using RalleLin.Settings;
using RalleLin.Threading;

#endregion

namespace RalleLin.Devices.OSA30X.Configuration
{
    public class OSASmallDeviceSetupPanel : UserControl, IDeviceSetupPanel
    {
        #region Private Fields

        /// <summary>
        /// Owns every setting value and widget binding. Each constructor creates it before touching
        /// any property, because those properties use it directly and would throw on null.
        /// </summary>
        private OSA30XSmallSetupPanelViewModel m_controller;

        /// <summary>
        /// The tool strip widget that is innocuously used to strech the size of the Setup Panel to be as wide as the DockPane. 
        /// This then makes the DropDownButtons centered within the panel.
        /// </summary>
        private ToolStrip ts_DeviceControls;

        /// <summary>
        /// These drop-down buttons act as combo boxes. InitializeComponent leaves their text empty,
        /// and their content comes from the view model once they are registered in the Load
        /// handler.
        /// </summary>
        private ToolStripDropDownButton combo_Apodization;

        private ToolStripDropDownButton combo_ZeroFill;

        private ToolStripDropDownButton combo_Sensitivity;
        private ToolStripDropDownButton combo_Resolution;
        private ToolStripDropDownButton combo_DetectorTemperature;

        private ToolStripDropDownButton combo_OscilloscopeAcquisitionTime;
        private ToolStripDropDownButton combo_OscilloscopeSampleRate;
        private ToolStripDropDownButton combo_OscilloscopeTriggerType;
        private ToolStripDropDownButton combo_OscilloscopeTriggerEdge;
        /// <summary>
        /// The trigger text boxes and their labels are registered with the view model like the
        /// drop-downs. The level box is also written directly by UpdateOscilloscopeTriggerLevel.
        /// </summary>
        private ToolStripTextBox textBox_OscilloscopeTrigPosition;
        private ToolStripTextBox textBox_OscilloscopeTrigLevel;
        private ToolStripLabel lbl_OscilloscopeTrigPosition;
        private ToolStripLabel lbl_OscilloscopeTrigLevel;

        // Standard required container
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region C'tor

        /// <summary>
        /// The standard "I have no data" constructor.
        /// </summary>
        public OSASmallDeviceSetupPanel()
        {
            // This path uses the NotDefined level and leaves the oscilloscope master switch at
            // whatever the view model starts with.
            m_controller = new OSA30XSmallSetupPanelViewModel(UserExperienceLevel.NotDefined);
            // The setter writes straight into m_controller, so the controller is built before
            // the level is assigned.
            userExpLevel = UserExperienceLevel.NotDefined;
            InitializeComponent();
        }

        /// <summary>
        /// The constructor with the oscilloscope master switch state and the user experience level.
        /// </summary>
        /// <param name="oscilloscopeMasterSwitchEnabled">Whether the oscilloscope master switch is enabled.</param>
        /// <param name="userExperienceLevel">The current user experience level.</param>
        public OSASmallDeviceSetupPanel(bool oscilloscopeMasterSwitchEnabled,
            UserExperienceLevel userExperienceLevel)
        {
            m_controller = new OSA30XSmallSetupPanelViewModel(userExperienceLevel);
            // The switch state is set before InitializeComponent, so it is already in place when
            // Load later registers the widgets.
            m_controller.OscillscopeMasterSwitchEnabled = oscilloscopeMasterSwitchEnabled;
            userExpLevel = userExperienceLevel;
            InitializeComponent();
        }

        #endregion

        #region IDeviceSetupPanel Members


        /// <summary>
        /// The device registered here is the one IsOurDevice compares against in OnSettingsChanged.
        /// </summary>
        public void RegisterDevice(ISpectrumDevice newDevice)
        {
            m_controller.RegisterDevice(newDevice);
        }

        public void RegisterUserSettings(SoftwareSettings settings)
        {
            // Only the display view is read from the settings object. No other setting is taken
            // from it here.
            m_controller.DisplayedView = settings.DisplayView;
        }

        /// <summary>
        /// Sync the device -> UI
        /// </summary>
        public void Update()
        {
            // All device-to-UI work is done by the view model. The panel adds nothing of its own.
            m_controller.Update();
        }

        #endregion

        #region Public Properties


        public void ApplySettings()
        {
        }

        public void ToggleUserXPLevel()
        {
            // Intentionally empty
        }

        /// <summary>
        /// Determines whether the instrument handling controls are ReadOnly.
        /// </summary>
        public bool ReadOnly
        {
            // The panel keeps no copy of this flag. Reads and writes go straight to the view
            // model.
            get { return m_controller.ReadOnly; }
            set { m_controller.ReadOnly = value; }
        }
        
        public bool OscilloscopeMasterSwitchEnabled
        {
            get { return m_controller.OscillscopeMasterSwitchEnabled; }
            set { m_controller.OscillscopeMasterSwitchEnabled = value; }
        }

        /// <summary>
        /// Get or set the displayed view.
        /// </summary>
        public DisplayView DisplayedView
        {
            get { return m_controller.DisplayedView; }
            set { m_controller.DisplayedView = value; }
        }

        /// <summary>
        /// Get or set the current user experience level.
        /// </summary>
        public UserExperienceLevel userExpLevel
        {
            get { return m_controller.UserExpLevel; }
            set { m_controller.UserExpLevel = value; }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Event handler to handle settings changes on the device.
        /// </summary>
        public void OnSettingsChanged(object sender, DeviceModeChangeEventArgs ignored)
        {
            // Senders that are not an IDevice, or are some other device, are ignored, so one panel
            // reacts only to its own registered device.
            IDevice d = sender as IDevice;
            if ((d != null) && m_controller.IsOurDevice(d))
            {
                // BeginInvoke needs a created handle, so it is used only when a handle exists and
                // the caller is off the UI thread. It queues Update on the UI thread without
                // waiting for it to finish.
                if (IsHandleCreated && !ThreadUtils.IsUiThread)
                {
                    try
                    {
                        MethodInvoker methodInvoker = new MethodInvoker(Update);
                        BeginInvoke(methodInvoker);
                    }
                    catch (Exception)
                    {
                        // We should catch this particular exception: System.ObjectDisposedException
                    }
                }
                else
                {
                    // Reached on the UI thread, or on any thread while no handle exists yet. In
                    // both cases Update runs synchronously on the caller's thread.
                    Update();
                }
            }
        }

        /// <summary>
        /// Event handler to register the controls with the view model when the UI is loaded.
        /// </summary>
        private void OSASmallDeviceSetupPanel_Load(object sender, EventArgs e)
        {
            // Runs when the control loads. The widgets built in InitializeComponent are handed to
            // the view model only here, after they exist.
            m_controller.RegisterCombo_SensitivityMode(combo_Sensitivity);
            m_controller.RegisterCombo_Apodization(combo_Apodization);
            m_controller.RegisterCombo_ZeroFill(combo_ZeroFill);
            m_controller.RegisterCombo_DetectorTemperatureMode(combo_DetectorTemperature);
            m_controller.RegisterCombo_ResolutionMode(combo_Resolution);

            m_controller.RegisterCombo_OscilloscopeAcquisitionTime(combo_OscilloscopeAcquisitionTime);
            m_controller.RegisterCombo_OscilloscopeSampleRate(combo_OscilloscopeSampleRate);
            m_controller.RegisterCombo_OscilloscopeTriggerEdge(combo_OscilloscopeTriggerEdge);
            m_controller.RegisterCombo_OscilloscopeTriggerType(combo_OscilloscopeTriggerType);
            m_controller.RegisterTextBox_OscilloscopeTrigPosition(textBox_OscilloscopeTrigPosition);
            m_controller.RegisterTextBox_OscilloscopeTrigLevel(textBox_OscilloscopeTrigLevel);
            m_controller.RegisterLabel_OscilloscopeTrigPosition(lbl_OscilloscopeTrigPosition);
            m_controller.RegisterLabel_OscilloscopeTrigLevel(lbl_OscilloscopeTrigLevel);
        }
        #endregion


        public void UpdateOscilloscopeTriggerLevel(double trigLevel)
        {
            // The format gives at most three decimals and drops trailing zeros, using the current
            // culture's separator. For example, 1.23456 shows "1.235", 2.5 shows "2.5" and 3.0
            // shows "3". Like any control access, this call belongs on the UI thread.
            this.textBox_OscilloscopeTrigLevel.Text = $"{trigLevel:0.###}";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit dispose. The base class is
            // called in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        // The part that the designer needs:

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();

            ts_DeviceControls = new ToolStrip();
            combo_DetectorTemperature = new ToolStripDropDownButton();
            combo_Sensitivity = new ToolStripDropDownButton();
            combo_Resolution = new ToolStripDropDownButton();
            combo_Apodization = new ToolStripDropDownButton();
            combo_ZeroFill = new ToolStripDropDownButton();

            combo_OscilloscopeAcquisitionTime = new ToolStripDropDownButton();
            combo_OscilloscopeSampleRate = new ToolStripDropDownButton();
            combo_OscilloscopeTriggerType = new ToolStripDropDownButton();
            combo_OscilloscopeTriggerEdge = new ToolStripDropDownButton();
            textBox_OscilloscopeTrigPosition = new ToolStripTextBox();
            textBox_OscilloscopeTrigLevel = new ToolStripTextBox();
            lbl_OscilloscopeTrigPosition = new ToolStripLabel();
            lbl_OscilloscopeTrigLevel = new ToolStripLabel();
            this.SuspendLayout();

            this.combo_Apodization.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.combo_Apodization.Name = "combo_Apodization";
            this.combo_Apodization.Size = new System.Drawing.Size(164, 20);
            this.combo_Apodization.Text = string.Empty;
            // 
            // combo_ZeroFill
            //
            this.combo_ZeroFill.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.combo_ZeroFill.Name = "combo_ZeroFill";
            this.combo_ZeroFill.Size = new System.Drawing.Size(164, 20);
            this.combo_ZeroFill.Text = string.Empty;

            this.combo_Sensitivity.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.combo_Sensitivity.Name = "combo_Sensitivity";
            this.combo_Sensitivity.Size = new System.Drawing.Size(164, 20);
            this.combo_Sensitivity.Text = string.Empty;

            this.combo_Resolution.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.combo_Resolution.Name = "combo_Resolution";
            this.combo_Resolution.Size = new System.Drawing.Size(164, 20);
            this.combo_Resolution.Text = string.Empty;

            this.combo_DetectorTemperature.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.combo_DetectorTemperature.Name = "combo_DetectorTemperature";
            this.combo_DetectorTemperature.Size = new System.Drawing.Size(164, 20);
            this.combo_DetectorTemperature.Text = string.Empty;

            // 
            // combo_OscilloscopeAcquisitionTime
            //
            combo_OscilloscopeAcquisitionTime.DisplayStyle = ToolStripItemDisplayStyle.Text;
            combo_OscilloscopeAcquisitionTime.Name = "combo_OscilloscopeAcquisitionTime";
            combo_OscilloscopeAcquisitionTime.Size = new System.Drawing.Size(164, 20);
            combo_OscilloscopeAcquisitionTime.Text = string.Empty;
            //
            // combo_OscilloscopeSampleRate
            //
            combo_OscilloscopeSampleRate.DisplayStyle = ToolStripItemDisplayStyle.Text;
            combo_OscilloscopeSampleRate.Name = "combo_OscilloscopeSampleRate";
            combo_OscilloscopeSampleRate.Size = new System.Drawing.Size(164, 20);
            combo_OscilloscopeSampleRate.Text = string.Empty;
            //
            // combo_OscilloscopeTriggerType
            //
            combo_OscilloscopeTriggerType.DisplayStyle = ToolStripItemDisplayStyle.Text;
            combo_OscilloscopeTriggerType.Name = "combo_OscilloscopeTriggerType";
            combo_OscilloscopeTriggerType.Size = new System.Drawing.Size(164, 20);
            combo_OscilloscopeTriggerType.Text = string.Empty;
            //
            // combo_OscilloscopeTriggerEdge
            //
            combo_OscilloscopeTriggerEdge.DisplayStyle = ToolStripItemDisplayStyle.Text;
            combo_OscilloscopeTriggerEdge.Name = "combo_OscilloscopeTriggerEdge";
            combo_OscilloscopeTriggerEdge.Size = new System.Drawing.Size(164, 20);
            combo_OscilloscopeTriggerEdge.Text = string.Empty;
            //
            // lbl_OscilloscopeTrigPosition
            //
            lbl_OscilloscopeTrigPosition.Name = "lbl_OscilloscopeTrigPosition";
            lbl_OscilloscopeTrigPosition.Size = new System.Drawing.Size(164, 20);
            lbl_OscilloscopeTrigPosition.Text = "Trigger Position";
            lbl_OscilloscopeTrigPosition.ToolTipText = "The x-axis position of the trigger";
            //
            // lbl_OscilloscopeTrigLevel
            //
            lbl_OscilloscopeTrigLevel.Name = "lbl_OscilloscopeTrigLevel";
            lbl_OscilloscopeTrigLevel.Size = new System.Drawing.Size(164, 20);
            lbl_OscilloscopeTrigLevel.Text = "Trigger Level";
            lbl_OscilloscopeTrigLevel.ToolTipText = "The y-axis level of the trigger";
            //
            // ts_DeviceControls
            //
            ts_DeviceControls.Padding = new Padding(0);
            ts_DeviceControls.Margin = new Padding(0);
            ts_DeviceControls.RenderMode = ToolStripRenderMode.System;
            ts_DeviceControls.GripStyle = ToolStripGripStyle.Hidden;
            ts_DeviceControls.Stretch = true;
            ts_DeviceControls.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;

            ts_DeviceControls.Dock = DockStyle.Fill;
            ts_DeviceControls.Name = "InstrumentList";
            ts_DeviceControls.AutoSize = true;
            ts_DeviceControls.Size = new System.Drawing.Size(200, 20);
            //
            // tb_TrigPosition
            //
            textBox_OscilloscopeTrigPosition.Name = "tb_TrigPosition";
            textBox_OscilloscopeTrigPosition.Size = new System.Drawing.Size(100, 20);
            textBox_OscilloscopeTrigPosition.AutoSize = false;
            //
            // tb_TrigLevel
            //
            textBox_OscilloscopeTrigLevel.Name = "tb_TrigLevel";
            textBox_OscilloscopeTrigLevel.Size = new System.Drawing.Size(100, 20);
            textBox_OscilloscopeTrigLevel.AutoSize = false;

            ts_DeviceControls.Items.AddRange(new ToolStripItem[]
            {
                combo_Resolution,
                combo_OscilloscopeAcquisitionTime,
                combo_OscilloscopeSampleRate,
                combo_OscilloscopeTriggerType,
                combo_OscilloscopeTriggerEdge,
                lbl_OscilloscopeTrigPosition,
                textBox_OscilloscopeTrigPosition,
                lbl_OscilloscopeTrigLevel,
                textBox_OscilloscopeTrigLevel,
                combo_Sensitivity,
                combo_DetectorTemperature,
                new ToolStripSeparator(),
                combo_Apodization,
                combo_ZeroFill,
            });

            this.AutoScaleDimensions = new System.Drawing.SizeF(200, 20);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(ts_DeviceControls);

            this.Name = "OSASmallDeviceSetupPanel";
            this.Text = string.Empty;
            this.Load += new System.EventHandler(this.OSASmallDeviceSetupPanel_Load);
            this.AutoSize = true;
            this.ResumeLayout(false);
        }
        #endregion
    }
}
