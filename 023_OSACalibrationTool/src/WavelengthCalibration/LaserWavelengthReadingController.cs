/*
 * Drives a laser-line reading on one analyzer channel for wavelength calibration. Start configures
 * the device, registers for acquisition callbacks and begins continuous acquisition, while
 * GetUpdateString reports progress. OnMeasurementDone either rejects a broadband source or stores
 * the measured line center in the reading. After the page asks the user, UpdateNominalWavelength
 * adds the expected value, and FinalReading exposes the pair.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SelteTia;
using RalleLin;
using RalleLin.Formatting;

namespace OSACalibrationTool.WavelengthCalibration
{
    public class LaserWavelengthReadingController : OSAReadingController, IWavlengthMeasurementController
    {
        LaserWavelengthReadingPage _helperWindow;

        WavelengthCalibrationReading _reading;


        public LaserWavelengthReadingController(OSA osaDevice, WavelengthCalibrationSettings setup, ushort channelIndex)
            : base(osaDevice, channelIndex)
        {
            // The spectrum count comes from the settings' minimum reading count. Both wavelengths
            // start as NaN until they are measured and entered.
            this._numberOfSpectraToCollect = (uint)setup.MinimumNumberOfWavelengthReadings;
            this._reading = new WavelengthCalibrationReading();
            this._reading.NominalWavelength_nm_vac = double.NaN;
            this._reading.OSAWavelength_nm_vac = double.NaN;
        }


        public override void Start()
        {
            if (OnOSAReadingStatusChanged != null)
            {
                OnOSAReadingStatusChanged(this, new EventArgs());
            }

            _osaDevice.ZeroFill = 2;

            _osaDevice.Apodization = ApodizationType.Hann;

            // OSA300 devices get resolution mode 3 and sensitivity mode 7; every other device gets
            // modes 1 and 0.
            if (_osaDevice is RalleLin.Devices.OSA30X.OSA300Device)
            {
                _osaDevice.ResolutionMode.Set(3);

                _osaDevice.SensitivityMode.Set(7);
            }
            else
            {
                _osaDevice.ResolutionMode.Set(1);

                _osaDevice.SensitivityMode.Set(0);
            }


            this._numberOfSpectraCollected = 0;

            // Callbacks are registered before acquisition starts so that no finished spectrum
            // arrives before this controller listens.
            RegisterForAcquisitionCallbacks();
            _osaDevice.StartContinuousAcquisition();
        }


        public override void OnReadComplete()
        {
            OnReadingComplete(this, new EventArgs());
        }

        protected override void OnMeasurementDone()
        {
            // A broadband source fails the reading: an ErrorStopped message is set and completion
            // is raised without storing a value, so FinalReading keeps OSAWavelength_nm_vac as
            // NaN.
            if (this._analyzer.IsBroadBandSource())
            {
                _OSAReadoutStatus.Status = "Failure";
                List<ErrorMessage> errors = new List<ErrorMessage>();
                ErrorMessage msg = new ErrorMessage() { errorSeverity = AcquisitionErrorSeverityFlag.ErrorStopped, errorString = "Invalid laser line measurement, the input source is too broad.", channelIndex = 0 };
                errors.Add(msg);
                _OSAReadoutStatus.ErrorMessages = errors;
                OnOSAReadingComplete(this, new EventArgs());
                return;
            }

            string wavelengthString = "Center Wavelength: " + this._analyzer.Wavelength().Value.ToString("N4");
            string fwhm = "FWHM: " + NumberFormat.FormatValue(this._analyzer.PeakFWHM());
            this._OSAReadoutStatus.Status = wavelengthString + "\r\n " + fwhm;
            this._OSAReadoutStatus.Status += "\r\n OSA Wavelength read out complete.\r\n Please enter the expected wavelength in the form below.";
            this._OSAReadoutStatus.ErrorMessages = new List<ErrorMessage>();
            if (OnOSAReadingStatusChanged != null)
            {
                OnOSAReadingStatusChanged(this, new EventArgs());
            }

            // Stored before OnOSAReadingComplete fires because the page's handler reads
            // FinalReading to prefill its input.
            StoreFinalReading();

            if (OnOSAReadingComplete != null)
            {
                OnOSAReadingComplete(this, new EventArgs());
            }
        }


        private void StoreFinalReading()
        {
            this._reading.OSAWavelength_nm_vac = this._analyzer.Wavelength().Value;
        }


        public WavelengthCalibrationReading FinalReading
        {
            get { return _reading; }
        }


        /// <summary>
        /// Valid when the source is a narrow line and the analyzer reports the input as valid.
        /// </summary>
        public override bool IsReadoutValid()
        {
            return !this._analyzer.IsBroadBandSource() && this._analyzer.IsValidInput();
        }


        protected override string GetUpdateString()
        {
            var measurement = this._analyzer.Wavelength();

            string deviationString = string.Empty;
            // A deviation above 1 nm is shown in nm. Smaller values are shown in pm, so a stdev of
            // 0.0123 nm gives "12.30 [pm vac]". The spectrum counter is one-based: with 0
            // collected it reads "1 / N".
            if (measurement.stdev > 1.0)
            {
                deviationString = measurement.stdev.ToString("N4") + " [nm vac]";
            }
            else
            {
                deviationString = (1e3 * measurement.stdev).ToString("N2") + " [pm vac]";
            }

            return "Please Wait, reading spectrum " + (1 + this._numberOfSpectraCollected).ToString() + " / " + this._numberOfSpectraToCollect.ToString()
                + "\r\nWavelength: " + measurement.Value.ToString("N4") + "[nm vac] ±" + deviationString;
        }


        public void UpdateNominalWavelength(string wavelengthString)
        {
            var wavelenghth = ValueInputController.ParseStringAsDouble(wavelengthString);

            // The range is checked against this channel's limits before the decimal check. The
            // nominal value and TimeStamp change only when both checks pass; otherwise the
            // exception goes to the page.
            if (wavelenghth < _osaDevice.OSAChannels[_channelIndex].MinimumWavelength() || wavelenghth > _osaDevice.OSAChannels[_channelIndex].MaximumWavelength())
            {
                throw new ArgumentException("Wavelength value outside of the Detector wavelength range.");
            }

            ValueInputController.VerifyDecimalsOnWavelengthValue(wavelengthString);

            _reading.NominalWavelength_nm_vac = wavelenghth;
            _reading.TimeStamp = DateTime.Now;
        }

        public override void Cancel()
        {
            // Nothing is done when no acquisition runs. Deregistering first stops this controller
            // from receiving callbacks while the acquisition is cancelled.
            if (_osaDevice.IsRunningAcquisition())
            {
                DeRegisterFromAcquisitionCallbacks();
                _osaDevice.CancelAcquisition();
            }
        }

        protected override void ShowThisPage(Page previousPage)
        {
            // The page subscribes to this controller's events in its constructor, so it is created
            // before navigation.
            this._helperWindow = new LaserWavelengthReadingPage(_mainWindow, previousPage, this);
            _mainWindow.GotoNextPage(_helperWindow);
        }

    }
}
