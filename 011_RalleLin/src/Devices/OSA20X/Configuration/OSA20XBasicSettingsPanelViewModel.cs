/*
 * Drives a basic OSA settings panel. SetupUserInterface fills the dialog's source-type and
 * resolution selectors, and ApplySettings writes the user's choices back to the device and returns
 * a text log of what it did. A source type selects a preset of apodization, phase correction and
 * zero fill. Device settings already at the target value are left alone and not logged.
 */
using System;
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA20X.Configuration
{
    internal class OSA20XBasicSettingsPanelViewModel : ISettingsPanelController
    {
        public OSA20XBasicSettingsPanelViewModel(IBasicOSASettingsSetupPanel dialog, OSA device)
        {
            if (dialog == null)
            {
                throw new ArgumentNullException("dialog", "Cannot setup a basic OSA settings panel without the dialog itself.");
            }

            if (device == null)
            {
                throw new ArgumentNullException("device", "Cannot setup a basic OSA settings panel without the device itself.");
            }

            _device = device;
            _dialog = dialog;
        }

        public void SetupUserInterface()
        {
            // The source-type selector always starts at the first entry, whatever the device is
            // currently set to.
            int oscaWithUnrecognizedSensitivityMode = 0;
            string[] sensitivityDescription = new string[] { "Unknown source/Custom settings", "Narrowband Source", "Broadband Source" };
            _dialog.SetupSourceTypeSelector(sensitivityDescription, oscaWithUnrecognizedSensitivityMode);

            // The resolution selector starts at the device's current resolution value, which is
            // used directly as the selection index.
            _dialog.SetupResolutionSelector
            (
                new string[] {"Low Resolution", "High Resolution"},
                _device.ResolutionMode.CurrentValue()
            );
        }

        public string ApplySettings()
        {
            StringBuilder traceMessage = new StringBuilder(50);

            int currentlySelectedResolutionMode = _dialog.SelectedResolutionValue;
            // Resolution is written only when the selection differs, and the log names the mode
            // read back from the device after the change.
            if (currentlySelectedResolutionMode != _device.ResolutionMode.CurrentValue())
            {
                _device.ResolutionMode.Set(currentlySelectedResolutionMode);
                traceMessage.AppendLine("Set Resolution mode to " + _device.ResolutionMode.Current.name);
            }

            // Narrowband preset: two-pass Hann apodization, no phase correction, zero fill 2. Any
            // selection other than narrowband or broadband leaves these three settings as they
            // are.
            if (_dialog.SelectedSourceTypeValue == (int)SignalType.Narrowband)
            {
                if (_device.Apodization != ApodizationType.TwoPassHann)
                {
                    _device.Apodization = ApodizationType.TwoPassHann;
                    traceMessage.AppendLine("Set Apodization to Two-Pass Hann.");
                }

                if (_device.PhaseCorrection != PhaseCorrectionType.None)
                {
                    _device.PhaseCorrection = PhaseCorrectionType.None;
                    traceMessage.AppendLine("Set Phase Correction to None.");
                }

                if (_device.ZeroFill != 2)
                {
                    _device.ZeroFill = 2;
                    traceMessage.AppendLine("Set Zero Fill Factor to 2.");
                }
            }
            else if (_dialog.SelectedSourceTypeValue == (int)SignalType.Broadband)
            {
                // Broadband preset: no apodization, no phase correction, zero fill 0.
                if (_device.Apodization != ApodizationType.None)
                {
                    _device.Apodization = ApodizationType.None;
                    traceMessage.AppendLine("Turned Off Apodization.");
                }

                if (_device.PhaseCorrection != PhaseCorrectionType.None)
                {
                    _device.PhaseCorrection = PhaseCorrectionType.None;
                    traceMessage.AppendLine("Set Phase Correction to None.");
                }

                if (_device.ZeroFill != 0)
                {
                    _device.ZeroFill = 0;
                    traceMessage.AppendLine("Turned Off Zero Fill.");
                }
            }

            // The acquisition interval is reset to zero and logged on every apply, so the returned
            // text is never empty.
            _device.AcquisitionInterval = 0;
            traceMessage.AppendLine("Set Acquisition Interval to zero milliseconds.");

            return traceMessage.ToString();
        }

        private IBasicOSASettingsSetupPanel _dialog;
        private OSA _device;
    }
}
