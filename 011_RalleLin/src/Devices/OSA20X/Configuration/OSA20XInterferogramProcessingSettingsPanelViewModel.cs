/*
 * Drives the interferogram processing panel of an OSA device: apodization type, cropping of the
 * interferogram and smoothing. SetupUserInterface fills the dialog from the device, with crop
 * limits shown in the software's x-axis unit. ApplySettings writes back only what differs from the
 * device and returns a log of apodization and crop changes. Apodization values outside the listed
 * types become None in both directions, and smoothing is one dialog setting copied to every
 * channel.
 */
using System;
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA20X.Configuration
{
    internal class OSA20XInterferogramProcessingSettingsPanelViewModel : ISettingsPanelController
    {
        public OSA20XInterferogramProcessingSettingsPanelViewModel(IOSAInterferogramProcessingSetupPanel display, OSA device, SoftwareSettings settings)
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
            StringBuilder traceMessage = new StringBuilder(50);

            // The dialog's selection is checked the same way as the device value in
            // SetupApodizationTypes, so an out-of-range index is applied as None.
            var apodization = VerifyApodization((ApodizationType)_dialog.SelectedApodizationType);
            if (apodization != _device.Apodization)
            {
                _device.Apodization = apodization;
                traceMessage.AppendLine("Set apodization to " + apodization.ToString());
            }

            if (ChangedSettingsForCuttingTheInterferogram())
            {
                // The enable flag and both limits are sent together in one call whenever anything
                // about cropping has changed.
                _device.EnableCropInterferogram(_dialog.EnableCuttingTheInterferogram, _dialog.InterferogramCutRange.Low, _dialog.InterferogramCutRange.High);

                if (_dialog.EnableCuttingTheInterferogram)
                {
                    traceMessage.AppendLine("Enabled cutting the interferogram to " + _dialog.InterferogramCutRange.ToString());
                }
                else
                {
                    traceMessage.AppendLine("Disabled cutting the interferogram.");
                }
            }

            foreach (var channel in _device.OSAChannels)
            {
                // Compares the smoothing value and its first two parameters for each channel, and
                // assigns the dialog's setting only to channels that differ; smoothing changes are
                // not added to the log.
                if (_dialog.InterferogramSmooth.Value != channel.InterferogramSmooth.Value ||
                    _dialog.InterferogramSmooth.Parameter(0) != channel.InterferogramSmooth.Parameter(0) ||
                    _dialog.InterferogramSmooth.Parameter(1) != channel.InterferogramSmooth.Parameter(1))
                {
                    channel.InterferogramSmooth = _dialog.InterferogramSmooth;
                }
            }

            return traceMessage.ToString();
        }

        private void SetupApodizationTypes()
        {
            // Names are listed in ListAll order and the selection index is the apodization's int
            // value, so the two orders must agree.
            ApodizationType[] availableApodizationTypes = ApodizationType.ListAll();
            string[] apodizationTypeList = new string[availableApodizationTypes.Length];

            uint index = 0;
            foreach (ApodizationType apod in availableApodizationTypes)
            {
                apodizationTypeList[index++] = apod.ToString();
            }

            _dialog.SetupApodization(apodizationTypeList, (int)VerifyApodization(_device.Apodization));
        }

        private void SetupInterferogramCutting()
        {
            // The allowed crop range is fixed at -4 to 4 centimetres. Settings, when present, only
            // choose the unit the limits are displayed in; the default is centimetres.
            var maximumCrop = 4;
            Unit unitForCutLimits = Unit.cm;
            if(_settings != null)
            {
                unitForCutLimits = _settings.DisplayedUnits().XAxisUnit;
            }
            var minimumCrop = -maximumCrop;

            // With cropping disabled, the dialog proposes the full allowed range of -4 to 4.
            var defaultLowCutLimit = _device.CropInterferogramEnabled ? _device.CropInterferogramFrom : minimumCrop;
            var defaultHighCutLimit = _device.CropInterferogramEnabled ? _device.CropInterferogramTo : maximumCrop;
            var currentRange = new XAxisRange(defaultLowCutLimit, defaultHighCutLimit, new Centimeter());
            var allowedRange = new XAxisRange(minimumCrop, maximumCrop, new Centimeter());

            _dialog.SetupPossibleCropRange(currentRange, allowedRange, unitForCutLimits, _device.MinimumWavelength(), _device.MaximumWavelength());
            _dialog.EnableCuttingTheInterferogram = _device.CropInterferogramEnabled;
        }

        private void SetupInterferogramSmooth()
        {
            // Each channel overwrites the previous one, so the dialog ends up with the last
            // channel's smoothing; with no channels it is left unchanged.
            foreach (var channel in _device.OSAChannels)
            {
                _dialog.InterferogramSmooth = channel.InterferogramSmooth;
            }
        }

        private bool ChangedSettingsForCuttingTheInterferogram()
        {
            // A change in the enable state always counts. With cropping off in both, the limits
            // are ignored. With both on, any limit difference larger than float.Epsilon counts,
            // for example -4 changed to -3.5.
            if (_dialog.EnableCuttingTheInterferogram != _device.CropInterferogramEnabled)
            {
                return true;
            }

            if (_dialog.EnableCuttingTheInterferogram == false)
            {
                return false;
            }

            return (Math.Abs(_dialog.InterferogramCutRange.Low - _device.CropInterferogramFrom) > float.Epsilon ||
                    Math.Abs(_dialog.InterferogramCutRange.High - _device.CropInterferogramTo) > float.Epsilon);
        }

        /// <summary>
        /// Example: with five listed types, values 0 to 4 pass through and -1 or 7 become None.
        /// </summary>
        private static ApodizationType VerifyApodization(ApodizationType value)
        {
            int commandAsInt = (int)value;
            return (commandAsInt >= 0 && commandAsInt < ApodizationType.ListAll().Length) ? value : ApodizationType.None;
        }

        private IOSAInterferogramProcessingSetupPanel _dialog;
        private OSA _device;
        private SoftwareSettings _settings;
    }
}
