/*
 * Moves twelve debug flags between SoftwareSettings and a debug settings panel. SetupUserInterface
 * pushes each flag's current value into the panel. ApplySettings reads the same twelve back,
 * stores only those that differ, and appends one line per stored change. A flag the user left
 * alone is never written, and the result is an empty string when nothing changed. Each flag is
 * handled independently, with no check between flags.
 */
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
	internal class OSA30XDebugSettingsPanelViewModel : ISettingsPanelController
	{
		private IDebugSettingsSetupPanel _dialog;
		private SoftwareSettings _settings;

		/// <summary>
		/// Neither argument is checked here; both are first dereferenced by SetupUserInterface or
		/// ApplySettings.
		/// </summary>
		public OSA30XDebugSettingsPanelViewModel(IDebugSettingsSetupPanel dialog, SoftwareSettings softwareSettings)
		{
			_dialog = dialog;
			_settings = softwareSettings;
		}

		public void SetupUserInterface()
		{
			// The panel receives the flags in this order. ApplySettings reads them in a different
			// order, and that order sets the line order of its description.
			_dialog.SetupResampleReferenceDisplay(_settings.ResampleReferenceModeEnabled);
			_dialog.SetupDCOffsetDisplay(_settings.DCOffsetEnabled);
			_dialog.SetupDCOffsetTemperatureCompensatedDisplay(_settings.DCOffsetTemperatureCompensatedEnabled);
			_dialog.SetupKeepSaturatedDisplay(_settings.KeepSaturatedEnabled);
			_dialog.SetupOnlyRawDisplay(_settings.OnlyRawEnabled);
			_dialog.SetupSkipPiezoDisplay(_settings.SkipPiezoEnabled);
			_dialog.SetupDontThrowAwayStageErrorsDisplay(_settings.DontThrowAwayStageErrorsEnabled);
			_dialog.SetupAutoGainLoggingDisplay(_settings.AutoGainLoggingEnabled);
			_dialog.SetupAutoFilterLoggingDisplay(_settings.AutoFilterLoggingEnabled);
			_dialog.SetupDisableAutoOffsetDisplay(_settings.DisableAutoOffsetEnabled);
			_dialog.SetupRawInterferogramDisplay(_settings.RawInterferogramViewEnabled);
			_dialog.SetupRawSpectrumDisplay(_settings.RawSpectrumViewEnabled);
		}

		public string ApplySettings()
		{
			StringBuilder settingsChangeDescription = new StringBuilder(50);
			SetDefaultValues();
			// Each block below reads the panel's value, compares it with the stored flag, and only
			// on a difference stores it and appends one message. For example, turning on DC Offset
			// alone yields just "Enabled DC Offset".
			bool newValue = _dialog.RawInterferogramEnabled;
			if (newValue != _settings.RawInterferogramViewEnabled) {
				_settings.RawInterferogramViewEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled Raw Interferogram View");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled Raw Interferogram View");
				}
			}
			newValue = _dialog.RawSpectrumEnabled;
			if (newValue != _settings.RawSpectrumViewEnabled) {
				_settings.RawSpectrumViewEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled Raw Spectrum View");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled Raw Spectrum View");
				}
			}
			newValue = _dialog.ResampleReferenceEnabled;
			if (newValue != _settings.ResampleReferenceModeEnabled) {
				_settings.ResampleReferenceModeEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled Resample Reference mode");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled Resample Reference mode");
				}
			}
			newValue = _dialog.DCOffsetEnabled;
			if (newValue != _settings.DCOffsetEnabled) {
				_settings.DCOffsetEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled DC Offset");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled DC Offset");
				}
			}
			// The temperature/leak-compensated offset is its own flag; changing it does not touch
			// the plain DC Offset flag.
			newValue = _dialog.DCOffsetTemperatureCompensatedEnabled;
			if (newValue != _settings.DCOffsetTemperatureCompensatedEnabled) {
				_settings.DCOffsetTemperatureCompensatedEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled DC Offset Temperature/Leak Compensated");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled DC Offset Temperature/Leak Compensated");
				}
			}
			// The KeepSaturated flag is reported to the user as "Keep Clipped".
			newValue = _dialog.KeepSaturatedEnabled;
			if (newValue != _settings.KeepSaturatedEnabled) {
				_settings.KeepSaturatedEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled Keep Clipped");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled Keep Clipped");
				}
			}
			newValue = _dialog.OnlyRawEnabled;
			if (newValue != _settings.OnlyRawEnabled) {
				_settings.OnlyRawEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled Only Raw data");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled Only Raw data");
				}
			}
			newValue = _dialog.SkipPiezoEnabled;
			if (newValue != _settings.SkipPiezoEnabled) {
				_settings.SkipPiezoEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Enabled Skip Piezo mode");
				}
				else {
					settingsChangeDescription.AppendLine("Disabled Skip Piezo mode");
				}
			}
			// This flag reads in reverse: true keeps interferograms that have stage errors, so
			// enabling it reports that they are no longer thrown away.
			newValue = _dialog.DontThrowAwayStageErrorsEnabled;
			if (newValue != _settings.DontThrowAwayStageErrorsEnabled) {
				_settings.DontThrowAwayStageErrorsEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("No longer throws away Interferograms with Stage Errors");
				}
				else {
					settingsChangeDescription.AppendLine("Once again throws away Interferograms with Stage Errors");
				}
			}
			// Turning the logging flags on is reported as extensive logging, and turning them off
			// as no longer logging.
			newValue = _dialog.AutoGainLoggingEnabled;
			if (newValue != _settings.AutoGainLoggingEnabled) {
				_settings.AutoGainLoggingEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Now doing extensive logging of autogain");
				}
				else {
					settingsChangeDescription.AppendLine("No longer doing logging of autogain");
				}
			}
			newValue = _dialog.AutoFilterLoggingEnabled;
			if (newValue != _settings.AutoFilterLoggingEnabled) {
				_settings.AutoFilterLoggingEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("Now doing extensive logging of autofilter");
				}
				else {
					settingsChangeDescription.AppendLine("No longer doing logging of autofilter");
				}
			}
			// Also reversed: true turns auto offset off, so enabling reports "No longer doing auto
			// offset".
			newValue = _dialog.DisableAutoOffsetEnabled;
			if (newValue != _settings.DisableAutoOffsetEnabled) {
				_settings.DisableAutoOffsetEnabled = newValue;
				if (newValue) {
					settingsChangeDescription.AppendLine("No longer doing auto offset");
				}
				else {
					settingsChangeDescription.AppendLine("Once again doing auto offset");
				}
			}
			// AppendLine ends every message with a newline, so a non-empty description ends in a
			// line break.
			return settingsChangeDescription.ToString();
		}

		private void SetDefaultValues()
		{
		}
	}
}
