/*
 * Bridges a spectrum-calculation settings dialog and an OSA device. SetupUserInterface fills the
 * dialog from the device's zero fill, phase correction, crop range and smoothing. ApplySettings
 * writes back each dialog value that differs from the device and returns one text line per change.
 * Crop ranges are stored on the channels in vacuum nanometres and shown in the X-axis unit of the
 * spectrum view, taken from the software settings. Setting up the phase correction also writes the
 * dialog's current selection to the device.
 */
using System;
using System.Linq;
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
    /// <summary>
    /// Keeps no state beyond the three references, so each call reads the live device and dialog
    /// values.
    /// </summary>
    class OSA30XSpectrumCalculationSettingsPanelViewModel : ISettingsPanelController
    {
        private IOSASpectrumCalculationSetupPanel _dialog;
        private OSA _device;
        private SoftwareSettings _settings;

        /// <summary>
        /// No argument is checked for null. The dialog and device are used by every later call; the
        /// settings are used only when setting up the crop range.
        /// </summary>
        public OSA30XSpectrumCalculationSettingsPanelViewModel(IOSASpectrumCalculationSetupPanel dialog, OSA device, SoftwareSettings settings)
        {
            _dialog = dialog;
            _device = device;
            _settings = settings;
        }

        /// <summary>
        /// The four steps run in this order. The phase-correction step writes to the device, so
        /// calling this method alone already changes the device's phase correction.
        /// </summary>
        public void SetupUserInterface()
        {
            SetupUserInterfaceWithZeroFill();
            SetupUserInterfaceWithPhaseCorrection();
            SetupUserInterfaceWithSpectralCropRange();
            SetupUserInterfaceWithSpectrumSmooth();
        }

        /// <summary>
        /// Returns an empty string when nothing differs. Each changed setting adds one line, and
        /// the caller prints the result as a change log.
        /// </summary>
        public string ApplySettings()
        {
            StringBuilder changes = new StringBuilder(50);

            // Example: a device zero fill of 5 is shown as 2 by setup, so an untouched dialog
            // still differs here and sets the device to 2.
            if (_dialog.ZeroFillFactor != _device.ZeroFill)
            {
                _device.ZeroFill = _dialog.ZeroFillFactor;
                changes.AppendLine("Set zero fill factor to " + _dialog.ZeroFillFactor);
            }
            if (_dialog.SelectedPhaseCorrectionType != (int)_device.PhaseCorrection)
            {
                _device.PhaseCorrection = (PhaseCorrectionType)_dialog.SelectedPhaseCorrectionType;
                changes.AppendLine("Set Phase Correction to " + _dialog.SelectedPhaseCorrectionType);
            }
            var newCropRange = _dialog.SpectrumCropRange;
            // The dialog range is in the display unit chosen during setup. It is converted to
            // vacuum nanometres, the unit the channels store, before the comparison.
            var newCropRangeVacuumNM = new NanometersVacuum().ConvertValueTo(newCropRange, Double.MaxValue);
            var currentCropRange = DeviceCropRange(_device);
            // The tolerance is 0.0001 of the current upper bound, for example 0.16 nm when the
            // crop ends at 1600 nm. A difference below it counts as no change.
            if (!currentCropRange.Equals(newCropRangeVacuumNM, 0.0001 *Math.Abs(currentCropRange.High), Double.MaxValue))
            {
                // The new range is written only to the channels listed by GetDUTChannelIndices,
                // while the comparison above spans every channel in OSAChannels.
                foreach (var channelIndex in _device.GetDeviceInterface().GetDUTChannelIndices())
                {
                    var osaChannel = _device.OSAChannels[channelIndex];
                    osaChannel.CropSpectrumFrom =       newCropRangeVacuumNM.Low;
                    osaChannel.CropSpectrumTo =         newCropRangeVacuumNM.High;
                }
                changes.AppendLine("Set spectrum crop to " + newCropRangeVacuumNM);
            }

            // Smoothing is compared per channel by its type and its first two parameters. Each
            // channel that differs is assigned the dialog's SpectrumSmooth and gets its own change
            // line naming that channel.
            foreach (var osaChannel in _device.OSAChannels)
            {
                if ((_dialog.SpectrumSmooth.Value           != osaChannel.SpectrumSmooth.Value)
                 || (_dialog.SpectrumSmooth.Parameter(0)    != osaChannel.SpectrumSmooth.Parameter(0))
                 || (_dialog.SpectrumSmooth.Parameter(1)    != osaChannel.SpectrumSmooth.Parameter(1)))
                {
                    osaChannel.SpectrumSmooth = _dialog.SpectrumSmooth;
                    changes.AppendLine(string.Format("Set spectrum smooth of {0} to {1}", _device.GetChannelIdentifier(osaChannel.ChannelIndex), _dialog.SpectrumSmooth));
                }
            }

            return changes.ToString();
        }

        /// <summary>
        /// Returns the union of all channels' crop limits in vacuum nanometres. With no channels
        /// the bounds stay at Double.MaxValue and Double.MinValue, so the low end of the range lies
        /// above its high end.
        /// </summary>
        private static XAxisRange DeviceCropRange(OSA osaDev)
        {
            double min = Double.MaxValue;
            double max = Double.MinValue;
            
            foreach (var osaChannel in osaDev.OSAChannels)
            {
                if (osaChannel.CropSpectrumFrom < min)
                    min = osaChannel.CropSpectrumFrom;
                if (osaChannel.CropSpectrumTo > max)
                    max = osaChannel.CropSpectrumTo;
            }
            return new XAxisRange(min, max, new NanometersVacuum());
        }

        /// <summary>
        /// The dialog offers these two entries in this order. SetupUserInterfaceWithPhaseCorrection
        /// selects index 0 or 1 to match.
        /// </summary>
        private static string[] GetAllowedPhaseCorrectionTypes()
        {
            return new string[] { PhaseCorrectionType.None.ShortName(), PhaseCorrectionType.MertzSelfNoFitting.ShortName() };
        }

        private static string[] GetAllowedSpectrumSmoothingTypes()
        {
            return new string[] {
                SmoothType.None.MethodName(),
                SmoothType.Binomial.MethodName(),
                SmoothType.SavitskyGolay.MethodName(),
                SmoothType.Fourier.MethodName(),
                SmoothType.MovingAverage.MethodName(),
                SmoothType.Gauss.MethodName(),
            };
        }

        /// <summary>
        /// The current type is read from the first channel only. With an empty channel array this
        /// index throws, whereas crop-range setup returns early.
        /// </summary>
        private void SetupUserInterfaceWithSpectrumSmooth()
        {
            var types = GetAllowedSpectrumSmoothingTypes();
            var currentType = _device.OSAChannels[0].SpectrumSmooth.Value;
            _dialog.SetupSpectrumSmoothing(types, currentType);
        }

        /// <summary>
        /// Builds three ranges in vacuum nanometres and hands them to the dialog in the display
        /// unit: the current crop, the physical wavelength span and the calibrated span.
        /// </summary>
        private void SetupUserInterfaceWithSpectralCropRange()
        {
            if (_device.OSAChannels.Length == 0)
                return;
            
            double minWL = Double.MaxValue, maxWL = 0;
            double minCrop = Double.MaxValue, maxCrop = 0;
            double minCalibratedWL = Double.MaxValue, maxCalibratedWL = 0;
            // Reference channels count only when no other channel exists. Example: a reference
            // channel at 1000–1700 nm plus one other channel at 1200–1600 nm gives a physical
            // range of 1200–1600 nm.
            bool isOnlyReferenceChannel = true;

            foreach (var osaChannel in _device.OSAChannels)
                if (!osaChannel.IsReferenceChannel())
                    isOnlyReferenceChannel = false;

            foreach (var osaChannel in _device.OSAChannels)
            {
                if ( isOnlyReferenceChannel || !osaChannel.IsReferenceChannel())
                {
                    if (osaChannel.MinimumWavelength() < minWL)
                        minWL = osaChannel.MinimumWavelength();
                    if (osaChannel.MaximumWavelength() > maxWL)
                        maxWL = osaChannel.MaximumWavelength();

                    if (osaChannel.CropSpectrumFrom < minCrop)
                        minCrop = osaChannel.CropSpectrumFrom;
                    if (osaChannel.CropSpectrumTo > maxCrop)
                        maxCrop = osaChannel.CropSpectrumTo;

                    if (osaChannel.MinimumCalibratedWavelength() < minCalibratedWL)
                        minCalibratedWL = osaChannel.MinimumCalibratedWavelength();
                    if (osaChannel.MaximumCalibratedWavelength() > maxCalibratedWL)
                        maxCalibratedWL = osaChannel.MaximumCalibratedWavelength();
                }
            }
            XAxisRange physicalRange = new XAxisRange(minWL, maxWL, new NanometersVacuum());
            XAxisRange cropRange = new XAxisRange(minCrop, maxCrop, new NanometersVacuum());
            XAxisRange calibratedRange = new XAxisRange(minCalibratedWL, maxCalibratedWL, new NanometersVacuum());

            var displayUnitX = _settings.XAxisUnitIn(DisplayView.Spectrum);
            var physicalRangeInCurrentUnit =    displayUnitX.ConvertValueTo(physicalRange,    Double.MaxValue);
            var cropRangeInCurrentUnit =        displayUnitX.ConvertValueTo(cropRange,        Double.MaxValue);
            var calibratedRangeInCurrentUnit =  displayUnitX.ConvertValueTo(calibratedRange,  Double.MaxValue);

            _dialog.SetupPossibleCropRange(cropRangeInCurrentUnit, physicalRangeInCurrentUnit, calibratedRangeInCurrentUnit);
        }

        /// <summary>
        /// The device's phase correction is first set from the dialog's current selection, before
        /// SetupPhaseCorrection refreshes that selection. The list index is then 1 for
        /// MertzSelfNoFitting and 0 for any other value, since the type list has two entries.
        /// </summary>
        private void SetupUserInterfaceWithPhaseCorrection()
        {
            var types = GetAllowedPhaseCorrectionTypes();
            _device.PhaseCorrection = (PhaseCorrectionType)_dialog.SelectedPhaseCorrectionType;
            var selectedIndex = 0;
            if (_device.PhaseCorrection == PhaseCorrectionType.MertzSelfNoFitting)
            {
                selectedIndex = 1;
            }
            else if(_device.PhaseCorrection == PhaseCorrectionType.FormanSelf && types.Length == 3)
            {
                selectedIndex =2;
            }
            _dialog.SetupPhaseCorrection(types, selectedIndex);
        }

        /// <summary>
        /// Only the dialog is set here. The device value is clamped to 0..2 for display, so 5 shows
        /// as 2 and -1 shows as 0, and the device keeps its value until ApplySettings.
        /// </summary>
        private void SetupUserInterfaceWithZeroFill()
        {
            _dialog.ZeroFillFactor = Math.Max(0, Math.Min(2, _device.ZeroFill));
        }
    }
}
