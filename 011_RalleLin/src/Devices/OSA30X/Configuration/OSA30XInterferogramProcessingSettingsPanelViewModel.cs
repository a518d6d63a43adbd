/*
 * Connects an interferogram processing panel to an OSA device and the software settings.
 * SetupUserInterface fills the apodization list, loads the crop range and may reset the displayed
 * smoothing. ApplySettings writes back the apodization and crop settings, each only when it
 * differs from the device, and describes what changed. VerifyApodization maps any value whose
 * integer form falls outside ListAll's length to None, both when loading and when applying.
 */
using System;
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
	internal class OSA30XInterferogramProcessingSettingsPanelViewModel : ISettingsPanelController
	{
		private IOSAInterferogramProcessingSetupPanel _dialog;
		private OSA _device;
		private SoftwareSettings _settings;

		public OSA30XInterferogramProcessingSettingsPanelViewModel(IOSAInterferogramProcessingSetupPanel display, OSA device, SoftwareSettings settings)
		{
			_device = device;
			_dialog = display;
			_settings = settings;
		}

		public void SetupUserInterface()
		{
			SetupApodizationTypes();
			SetupInterferogramCutting();
			SetupInterferogramSmooth();
		}

		public string ApplySettings()
		{
			StringBuilder settingsChangeDescription = new StringBuilder(50);
			// The panel's integer selection is cast to ApodizationType. With N types listed,
			// anything below 0 or at least N becomes None.
			ApodizationType selectedApodization = VerifyApodization((ApodizationType) _dialog.SelectedApodizationType);
			if (selectedApodization != (int) _device.Apodization)
			{
				_device.Apodization = selectedApodization;
				settingsChangeDescription.AppendLine("Set apodization to " + selectedApodization.ToString());
			}
			if (ChangedSettingsForCuttingTheInterferogram())
			{
				// The enable flag and both range ends go in one call, so disabling still passes
				// the panel's current range.
				_device.EnableCropInterferogram(_dialog.EnableCuttingTheInterferogram, _dialog.InterferogramCutRange.Low, _dialog.InterferogramCutRange.High);
				if (_dialog.EnableCuttingTheInterferogram) {
					settingsChangeDescription.AppendLine("Enabled cutting the interferogram to " + _dialog.InterferogramCutRange.ToString());
				}
				else {
					settingsChangeDescription.AppendLine("Disabled cutting the interferogram.");
				}
			}
			return settingsChangeDescription.ToString();
		}

		private void SetupApodizationTypes()
		{
			ApodizationType[] apodizations = ApodizationType.ListAll();
			string[] apodizationNames = new string[apodizations.Length];
			// Names follow ListAll order, and the device's apodization as an integer is passed as
			// the selected value.
			uint i = 0;
			foreach (ApodizationType apodizationType in apodizations) {
				apodizationNames[i++] = apodizationType.ToString();
			}
			_dialog.SetupApodization(apodizationNames, (int) VerifyApodization(_device.Apodization));
		}

		private void SetupInterferogramCutting()
		{
			// When cropping is off, these fixed centimeter bounds serve as both the current and
			// the allowed range. When it is on, the device's crop ends are shown within the same
			// allowed bounds.
			double wayLeftOfCutting = -0.015;
			double wayRightOfCutting = 16.00;
			// The displayed x-axis unit and the device's wavelength limits go to the panel
			// alongside the centimeter ranges.
			Unit xAxisUnit = _settings.DisplayedUnits().XAxisUnit;
			double currentCutFrom = _device.CropInterferogramEnabled ? _device.CropInterferogramFrom : wayLeftOfCutting;
			double currentCutTo = _device.CropInterferogramEnabled ? _device.CropInterferogramTo : wayRightOfCutting;
			_dialog.SetupPossibleCropRange(
				new XAxisRange(currentCutFrom, currentCutTo, new Centimeter()),
				new XAxisRange(wayLeftOfCutting, wayRightOfCutting, new Centimeter()),
				xAxisUnit, _device.MinimumWavelength(), _device.MaximumWavelength());
			_dialog.EnableCuttingTheInterferogram = _device.CropInterferogramEnabled;
		}

		private void SetupInterferogramSmooth()
		{
			// The panel is set to None only if every channel's spectrum smoothing is None; one
			// smoothed channel returns early and leaves the panel unchanged. With no channels at
			// all, None is set.
			foreach (OSAChannel channel in _device.OSAChannels) {
				if (channel.SpectrumSmooth.Value != (int)SmoothType.None) {
					return;
				}
			}
			_dialog.InterferogramSmooth = SmoothType.None;
		}

		private bool ChangedSettingsForCuttingTheInterferogram()
		{
			// A flip of the enable flag always counts as a change. When both are disabled, range
			// differences are ignored. When both are enabled, one differing end suffices: for
			// example, High 8 against the device's 9 returns true.
			if (_dialog.EnableCuttingTheInterferogram != _device.CropInterferogramEnabled) {
				return true;
			}
			if (!_dialog.EnableCuttingTheInterferogram) {
				return false;
			}
			if (Math.Abs(_dialog.InterferogramCutRange.Low - _device.CropInterferogramFrom) > float.Epsilon) {
				return true;
			}
			if (Math.Abs(_dialog.InterferogramCutRange.High - _device.CropInterferogramTo) > float.Epsilon) {
				return true;
			}
			return false;
		}

		private static ApodizationType VerifyApodization(ApodizationType value)
		{
			var intValue = (int)value;
			if (intValue < 0 || intValue >= ApodizationType.ListAll().Length) {
				return ApodizationType.None;
			}
			return value;
		}
	}
}
