/*
 * Bridges the spectrum-calculation settings page and an OSA device. SetupUserInterface copies the
 * device's zero fill, phase correction choice, crop range and smoothing into the dialog.
 * ApplySettings writes the dialog values back to the device and its first channel, returning one
 * text line for each setting it applied.
 */
using System.Text;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA20X.Configuration
{
    class OSA20XSpectrumCalculationSettingsPanelViewModel : ISettingsPanelController
    {
        private IOSASpectrumCalculationSetupPanel _dialog;
        private OSA _device;
        private SoftwareSettings _settings;

        public OSA20XSpectrumCalculationSettingsPanelViewModel(IOSASpectrumCalculationSetupPanel dialog, OSA device, SoftwareSettings settings)
        {
            _dialog = dialog;
            _device = device;
            _settings = settings;
        }

        public void SetupUserInterface()
        {
            SetupUserInterfaceWithZeroFill();
            SetupUserInterfaceWithPhaseCorrection();
            SetupUserInterfaceWithSpectralCropRange();
            SetupUserInterfaceWithSpectrumSmooth();
        }

        /// <summary>
        /// Zero fill, phase correction and smoothing are written only when they differ from the
        /// device, but the crop range is always written and logged, so the returned text always
        /// holds at least the crop line.
        /// </summary>
        public string ApplySettings()
        {
            var sbResult = new StringBuilder(50);

            if (_dialog.ZeroFillFactor != _device.ZeroFill)
            {                
                _device.ZeroFill = _dialog.ZeroFillFactor;
                sbResult.AppendLine("Set zero fill factor to " + _dialog.ZeroFillFactor);
            }

            if (_dialog.SelectedPhaseCorrectionType != _device.PhaseCorrection)
            {
                _device.PhaseCorrection = (PhaseCorrectionType)_dialog.SelectedPhaseCorrectionType;
                sbResult.AppendLine("Set Phase Correction to " + _dialog.SelectedPhaseCorrectionType);
            }

            // Only channel index 0 is read or written by this class.
            OSAChannel ch = _device.OSAChannels[0];
            XAxisRange selectedXRange = _dialog.SpectrumCropRange;
            // The dialog's range may be in any unit; it is converted to vacuum nanometers, the
            // unit SetupUserInterfaceWithSpectralCropRange also uses when it reads
            // CropSpectrumFrom and CropSpectrumTo.
            XAxisRange newXRange = new NanometersVacuum().ConvertValueTo(selectedXRange, double.MaxValue);
            ch.CropSpectrumFrom = newXRange.Low;
            ch.CropSpectrumTo = newXRange.High;
            sbResult.AppendLine("Set spectrum crop to " + newXRange);

            // Smoothing counts as changed when its Value or either of its first two parameters
            // differ.
            if (_dialog.SpectrumSmooth.Value != ch.SpectrumSmooth.Value
                || _dialog.SpectrumSmooth.Parameter(0) != ch.SpectrumSmooth.Parameter(0)
                || _dialog.SpectrumSmooth.Parameter(1) != ch.SpectrumSmooth.Parameter(1))
            {
                ch.SpectrumSmooth = _dialog.SpectrumSmooth;
                sbResult.AppendLine("Set spectrum smooth to " + _dialog.SpectrumSmooth);
            }

            return sbResult.ToString();
        }

        private void SetupUserInterfaceWithSpectrumSmooth()
        {
            OSAChannel ch = _device.OSAChannels[0];
            _dialog.SpectrumSmooth = ch.SpectrumSmooth;
        }

        /// <summary>
        /// Builds three vacuum-nanometer ranges from channel 0 (the full wavelength span, the
        /// current crop and the calibrated span) and converts each to the unit the user chose for
        /// the spectrum view before handing them to the dialog.
        /// </summary>
        private void SetupUserInterfaceWithSpectralCropRange()
        {
            OSAChannel ch = _device.OSAChannels[0];
            XAxisRange rangeMinMax = new XAxisRange(ch.MinimumWavelength(), ch.MaximumWavelength(), new NanometersVacuum());
            XAxisRange currentRangeToDisplay = new XAxisRange(ch.CropSpectrumFrom, ch.CropSpectrumTo, new NanometersVacuum());
            XAxisRange rangeBounds = new XAxisRange(ch.MinimumCalibratedWavelength(), ch.MaximumCalibratedWavelength(), new NanometersVacuum());

            Unit uiUnit = _settings.XAxisUnitIn(DisplayView.Spectrum);

            XAxisRange innerRange = uiUnit.ConvertValueTo(rangeMinMax, double.MaxValue);
            XAxisRange range = uiUnit.ConvertValueTo(currentRangeToDisplay, double.MaxValue);
            XAxisRange outerRange = uiUnit.ConvertValueTo(rangeBounds, double.MaxValue);

            _dialog.SetupPossibleCropRange(range, innerRange, outerRange);
        }

        private void SetupUserInterfaceWithPhaseCorrection()
        {
            // Only the None phase correction is offered, preselected at index 0.
            _dialog.SetupPhaseCorrection(new string[] { PhaseCorrectionType.None.ShortName() }, 0);
        }

        private void SetupUserInterfaceWithZeroFill()
        {
            // Clamps the device value into the 0 to 2 range the dialog offers: 5 shows as 2 and -1
            // as 0.
            _dialog.ZeroFillFactor = System.Math.Max(0, System.Math.Min(2, _device.ZeroFill));
        }
    }
}
