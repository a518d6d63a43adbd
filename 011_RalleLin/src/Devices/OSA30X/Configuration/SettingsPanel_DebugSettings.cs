/*
 * A WinForms panel of twelve debug option checkboxes, implementing IDebugSettingsSetupPanel. No
 * value is stored apart from the checkboxes: the Setup*Display methods and the property setters
 * both write a checkbox's Checked state, and the getters read it back. Three CheckedChanged
 * handlers keep one dependency. Checking raw spectrum or only-raw forces raw interferogram on, and
 * unchecking raw interferogram clears raw spectrum. Because setting Checked from code raises the
 * same handlers, setup calls obey these rules too, so their order matters.
 */
using System;
using RalleLin.Devices.Configuration;
using RalleLin.Devices.OSA30X;

namespace RalleLin.Devices.OSA30X.Configuration
{
    public partial class SettingsPanel_DebugSettings : System.Windows.Forms.UserControl, IDebugSettingsSetupPanel
    {
        public ISettingsPanelController Controller;

        public SettingsPanel_DebugSettings()
        {
            // This builds the checkboxes and wires the three handlers, so it must run before any
            // Setup method or property is used, since those dereference the checkboxes.
            InitializeComponent();
        }

        /// <summary>
        /// The rules also apply to setup calls, so order changes the result. For example,
        /// SetupRawSpectrumDisplay(true) first checks raw interferogram. A later
        /// SetupRawInterferogramDisplay(false) then clears raw spectrum as well, which leaves both
        /// false.
        /// </summary>
        public void SetupRawInterferogramDisplay(bool isRawInterferogramEnabled)
        {
            this.cbRawInterferogram.Checked = isRawInterferogramEnabled;
        }

        public void SetupRawSpectrumDisplay(bool isRawSpectrumEnabled)
        {
            this.cbRawSpectrum.Checked = isRawSpectrumEnabled;
        }

        public void SetupResampleReferenceDisplay(bool isResampleReferenceEnabled)
        {
            this.cbResampleReference.Checked = isResampleReferenceEnabled;
        }

        public void SetupDCOffsetDisplay(bool isDCOffsetEnabled)
        {
            this.cbDCOffset.Checked = isDCOffsetEnabled;
        }

        public void SetupDCOffsetTemperatureCompensatedDisplay(bool isDCOffsetTemperatureCompensatedEnabled)
        {
            this.cbDCOffsetTemperatureCompensated.Checked = isDCOffsetTemperatureCompensatedEnabled;
        }

        public void SetupKeepSaturatedDisplay(bool isKeepSaturatedEnabled)
        {
            this.cbKeepSaturated.Checked = isKeepSaturatedEnabled;
        }

        public void SetupOnlyRawDisplay(bool isOnlyRawEnabled)
        {
            this.cbOnlyRaw.Checked = isOnlyRawEnabled;
        }

        public void SetupSkipPiezoDisplay(bool isSkipPiezoEnabled)
        {
            this.cbSkipPiezo.Checked = isSkipPiezoEnabled;
        }

        public void SetupDontThrowAwayStageErrorsDisplay(bool isDontThrowAwayStageErrorsEnabled)
        {
            this.cbDontThrowAwayStageErrors.Checked = isDontThrowAwayStageErrorsEnabled;
        }

        public void SetupAutoGainLoggingDisplay(bool isAutoGainLoggingEnabled)
        {
            this.cbAutoGainLogging.Checked = isAutoGainLoggingEnabled;
        }

        public void SetupAutoFilterLoggingDisplay(bool isAutoFilterLoggingEnabled)
        {
            this.cbAutoFilterLogging.Checked = isAutoFilterLoggingEnabled;
        }

        public void SetupDisableAutoOffsetDisplay(bool isDisableAutoOffsetEnabled)
        {
            this.cbDisableAutoOffset.Checked = isDisableAutoOffsetEnabled;
        }

        /// <summary>
        /// A setter behaves exactly like its matching Setup method. Writing a different value
        /// triggers the same handlers, so the value read back can differ from the one written for a
        /// checkbox that is tied to another one.
        /// </summary>
        public bool RawInterferogramEnabled
        {
            get => this.cbRawInterferogram.Checked;
            set { this.cbRawInterferogram.Checked = value; }
        }
        public bool RawSpectrumEnabled
        {
            get => this.cbRawSpectrum.Checked;
            set { this.cbRawSpectrum.Checked = value; }
        }

        public bool ResampleReferenceEnabled
        {
            get => this.cbResampleReference.Checked;
            set { this.cbResampleReference.Checked = value; }
        }

        public bool DCOffsetEnabled
        {
            get => this.cbDCOffset.Checked;
            set { this.cbDCOffset.Checked = value; }
        }

        public bool DCOffsetTemperatureCompensatedEnabled
        {
            get => this.cbDCOffsetTemperatureCompensated.Checked;
            set { this.cbDCOffsetTemperatureCompensated.Checked = value; }
        }

        public bool KeepSaturatedEnabled
        {
            get => this.cbKeepSaturated.Checked;
            set { this.cbKeepSaturated.Checked = value; }
        }

        public bool OnlyRawEnabled
        {
            get => this.cbOnlyRaw.Checked;
            set { this.cbOnlyRaw.Checked = value; }
        }

        public bool SkipPiezoEnabled
        {
            get => this.cbSkipPiezo.Checked;
            set { this.cbSkipPiezo.Checked = value; }
        }

        public bool DontThrowAwayStageErrorsEnabled
        {
            get => this.cbDontThrowAwayStageErrors.Checked;
            set { this.cbDontThrowAwayStageErrors.Checked = value; }
        }

        public bool AutoGainLoggingEnabled
        {
            get => this.cbAutoGainLogging.Checked;
            set { this.cbAutoGainLogging.Checked = value; }
        }

        public bool AutoFilterLoggingEnabled
        {
            get => this.cbAutoFilterLogging.Checked;
            set { this.cbAutoFilterLogging.Checked = value; }
        }

        public bool DisableAutoOffsetEnabled
        {
            get => this.cbDisableAutoOffset.Checked;
            set { this.cbDisableAutoOffset.Checked = value; }
        }
        // UI event handlers
        private void CbRawSpectrum_CheckedChanged(object sender, EventArgs e)
        {
            // If raw spectrum is enabled, interferogram must be enabled too
            if (this.cbRawSpectrum.Checked)
            {
                // This raises cbRawInterferogram_CheckedChanged, which only acts on an uncheck, so
                // the two handlers cannot bounce back and forth.
                this.cbRawInterferogram.Checked = true;
            }
        }

        private void cbRawInterferogram_CheckedChanged(object sender, EventArgs e)
        {
            // If interferogram is disabled, raw spectrum must be disabled too
            if (!this.cbRawInterferogram.Checked)
            {
                // This raises CbRawSpectrum_CheckedChanged, which does nothing when the box
                // becomes unchecked, so the chain ends here.
                this.cbRawSpectrum.Checked = false;
            }
        }

        private void cbOnlyRaw_CheckedChanged(object sender, EventArgs e)
        {
            // If only raw is enabled, interferogram is automatically enabled
            if (this.cbOnlyRaw.Checked)
            {
                // Only-raw is not cleared when raw interferogram is later unchecked, so it can
                // stay checked while raw interferogram is off.
                this.cbRawInterferogram.Checked = true;
            }
        }
    }
}
