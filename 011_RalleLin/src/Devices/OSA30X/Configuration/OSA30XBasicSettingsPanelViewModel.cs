/*
 * Moves an OSA device's basic processing settings to and from a settings panel. SetupUserInterface
 * infers a source type from the device's apodization and zero-fill pair and shows it with the
 * current resolution mode. ApplySettings writes the panel's choices back. A chosen source type
 * applies a fixed preset of apodization, phase correction and zero fill. The returned text has one
 * line per change made.
 */
using System;
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
	internal class OSA30XBasicSettingsPanelViewModel : ISettingsPanelController
	{
		private IBasicOSASettingsSetupPanel _dialog;
		private OSA _device;

		/// <summary>
		/// Both arguments are required; a null throws ArgumentNullException before either field is
		/// set.
		/// </summary>
		public OSA30XBasicSettingsPanelViewModel(IBasicOSASettingsSetupPanel dialog, OSA device)
		{
			if (dialog == null) {
				throw new ArgumentNullException(nameof(dialog), "Cannot setup a basic OSA settings panel without the dialog itself.");
			}
			if (device == null) {
				throw new ArgumentNullException(nameof(device), "Cannot setup a basic OSA settings panel without the device itself.");
			}
			_device = device;
			_dialog = dialog;
		}

		public void SetupUserInterface()
		{
			// The index matches the position in the names array below: Hann with zero fill 0 gives
			// 2, "Broadband Source", while Hann with zero fill 2 falls through to 0. Phase
			// correction is not examined.
			int currentSourceType = 0;
			if (_device.Apodization == ApodizationType.TwoPassHann && _device.ZeroFill == 2) {
				currentSourceType = 1;
			}
			else if (_device.Apodization == ApodizationType.Hann && _device.ZeroFill == 0) {
				currentSourceType = 2;
			}
			else {
				currentSourceType = 0;
			}
			_dialog.SetupSourceTypeSelector(new[] { "Unknown Source/Custom Settings", "Narrowband Source", "Broadband Source" }, currentSourceType);
			// The four resolution names are listed in this order, and the device's current value
			// is passed as the selected index.
			_dialog.SetupResolutionSelector(new[] {
				Redstone30XResolutionMode.LowResolutionMode.ToString(),
				Redstone30XResolutionMode.MediumLowResolutionMode.ToString(),
				Redstone30XResolutionMode.MediumHighResolutionMode.ToString(),
				Redstone30XResolutionMode.HighResolutionMode.ToString()
			}, _device.ResolutionMode.CurrentValue());
		}

		public string ApplySettings()
		{
			StringBuilder settingsChangeDescription = new StringBuilder(50);
			int selectedResult = _dialog.SelectedResolutionValue;
			// Resolution is written and reported only when the selection differs from the device's
			// current value.
			if (selectedResult != _device.ResolutionMode.CurrentValue()) {
				_device.ResolutionMode.Set(selectedResult);
				// ReSharper disable once PossibleNullReferenceException --- This is not possible, since we retrieve the current value of it above already. See, we cannot have no current value...
				settingsChangeDescription.AppendLine("Set Resolution mode to " + _device.ResolutionMode.Current.name);
			}
			// Value 1 applies the narrowband preset and 2 the broadband preset. Value 0 leaves
			// apodization, phase correction and zero fill untouched. Within a preset, each
			// property is written and reported only if it differs.
			if (_dialog.SelectedSourceTypeValue == 1) {
				// narrowband
				if (_device.Apodization != ApodizationType.TwoPassHann) {
					_device.Apodization = ApodizationType.TwoPassHann;
					settingsChangeDescription.AppendLine("Set Apodization to Two-Pass Hann.");
				}
				if (_device.PhaseCorrection != PhaseCorrectionType.MertzSelfNoFitting) {
					_device.PhaseCorrection = PhaseCorrectionType.MertzSelfNoFitting;
					settingsChangeDescription.AppendLine("Set Phase Correction to Mertz self (no fitting).");
				}
				if (_device.ZeroFill != 2) {
					_device.ZeroFill = 2;
					settingsChangeDescription.AppendLine("Set Zero Fill Factor to 2.");
				}
			}
			else if (_dialog.SelectedSourceTypeValue == 2) {
				// broadband
				if (_device.Apodization != ApodizationType.Hann) {
					_device.Apodization = ApodizationType.Hann;
					settingsChangeDescription.AppendLine("Set Apodization to Hann.");
				}
				if (_device.PhaseCorrection != PhaseCorrectionType.MertzSelfNoFitting) {
					_device.PhaseCorrection = PhaseCorrectionType.MertzSelfNoFitting;
					settingsChangeDescription.AppendLine("Set Phase Correction to Mertz self (no fitting).");
				}
				if (_device.ZeroFill != 0) {
					_device.ZeroFill = 0;
					settingsChangeDescription.AppendLine("Turned Off Zero Fill.");
				}
			}
			// always do this
			_device.AcquisitionInterval = 0;
			// The interval reset and its message happen on every call, so the returned description
			// is never empty.
			settingsChangeDescription.AppendLine("Set Acquisition Interval to zero milliseconds.");
			return settingsChangeDescription.ToString();
		}
	}
}
