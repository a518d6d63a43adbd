/*
 * Runs one power calibration reading in steps. Start hooks the device's setup events and begins
 * auto setup. When setup is done, continuous acquisition starts through the base class's
 * acquisition callbacks. When the measurement finishes, the OSA power and wavelength are stored
 * and OnOSAReadingComplete asks the page for the external power meter value.
 * UpdateExternalPowerMeterReading checks and stores the user's reference values. OnReadComplete
 * then raises OnReadingComplete, so the calibration page can take FinalPowerReading. Status text
 * is kept in the shared _OSAReadoutStatus and announced through OnOSAReadingStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using RalleLin;
using RalleLin.Devices;
using RalleLin.Devices.OSA20X;
using RalleLin.Formatting;
using SelteTia;

namespace OSACalibrationTool.PowerCalibration
{
    public class PowerReadingController : OSAReadingController
    {
        PowerReadingPage _helperWindow;

        UserPowerCalibrationPoint _reading;
        /// <summary>
        /// Becomes true once the OSA readout has finished and the external meter value is expected;
        /// IsReadoutComplete reports it.
        /// </summary>
        bool _IsReadingExternalValue;

        public PowerReadingController(OSA osaDevice, UInt16 channelIndex) : base(osaDevice, channelIndex)
        {
            _reading = new UserPowerCalibrationPoint();
            _IsReadingExternalValue = false;
            // Negative infinity marks values that have not been measured or entered yet.
            _reading.ReferencePowerReading_mW = double.NegativeInfinity;
            _reading.OSAPowerReading_mW = double.NegativeInfinity;
            _reading.Wavelength = double.NegativeInfinity;
            _reading.ReferencePowerUncertainty_percent = 5.0; // 5 % is the default value that we assume for the external power meter
            _reading.ReferencePowerMeterSerial = string.Empty;
        }

        public bool IsReadoutComplete()
        {
            return _IsReadingExternalValue;
        }

        public override bool IsReadoutValid()
        {
            return _analyzer.IsValidInput();
        }

        public UserPowerCalibrationPoint FinalPowerReading
        {
            get { return _reading;  }
            set { _reading = value; }
        }


        /// <summary>
        /// Announces a status change first, then attaches the setup handlers before starting auto
        /// setup, so no setup event arrives unhandled.
        /// </summary>
        public override void Start()
        {
            if (null != OnOSAReadingStatusChanged)
            {
                OnOSAReadingStatusChanged(this, System.EventArgs.Empty);
            }

            _osaDevice.OnSetupDone += _osaDevice_OnSetupDone;
            _osaDevice.OnSetupProgress += _osaDevice_OnSetupProgress;
            _osaDevice.StartAutoSetupProcedure();
        }

        /// <summary>
        /// Stops whichever phase is running. For auto setup, the done handler is detached first so
        /// acquisition cannot start afterwards. For acquisition, its callbacks are deregistered
        /// before cancelling.
        /// </summary>
        public override void Cancel()
        {

            if (_osaDevice.IsRunningAutoSetup())
            {
                _osaDevice.OnSetupDone -= _osaDevice_OnSetupDone;
                _osaDevice.CancelAutoSetupProcedure();
            }

            if (_osaDevice.IsRunningAcquisition())
            {
                DeRegisterFromAcquisitionCallbacks();
                _osaDevice.CancelAcquisition();
            }
        }

        private void _osaDevice_OnSetupProgress(object sender, DeviceSetupEventArgs args)
        {
            _OSAReadoutStatus.Status = "Please wait: Adjusting the Settings of the OSA: " + args.Message;
            _OSAReadoutStatus.ErrorMessages = new List<ErrorMessage>();
            OnOSAReadingStatusChanged(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// After setup, reports the chosen resolution and sensitivity modes and the first of
        /// _numberOfSpectraToCollect spectra, then switches to acquisition.
        /// </summary>
        private void _osaDevice_OnSetupDone(object sender, DeviceSetupEventArgs args)
        {
            _OSAReadoutStatus.Status = args.Message + " OSA Set to " + _osaDevice.ResolutionMode.Current.ToString() + ", " + _osaDevice.SensitivityMode.Current.ToString()
                + "\r\n  Reading Spectrum 1 / " + _numberOfSpectraToCollect.ToString();
            _OSAReadoutStatus.ErrorMessages = new List<ErrorMessage>();
            OnOSAReadingStatusChanged(this, System.EventArgs.Empty);

            // Detached before acquisition starts, so a later setup-done event cannot start it
            // again.
            _osaDevice.OnSetupDone -= _osaDevice_OnSetupDone;

            // Start Acquisition ...
            _numberOfSpectraCollected = 0;
            RegisterForAcquisitionCallbacks();
            _osaDevice.StartContinuousAcquisition();
        }


        /// <summary>
        /// Overrides the base hook for a finished measurement. It builds the status from the
        /// analyzer's centre wavelength, FWHM, power description and broadband or narrowband kind.
        /// </summary>
        protected override void OnMeasurementDone()
        {
            // Update Output
            string wavelengthText = "Center Wavelength: ";
            var wavelength = _analyzer.Wavelength();
            wavelengthText += wavelength.Value.ToString("N2");

            string fwhmText = "FWHM: ";
            fwhmText += NumberFormat.FormatValue(_analyzer.PeakFWHM());

            string sourceKindText = _analyzer.IsBroadBandSource() ? " (Broadband)." : " (Narrowband).";

            _OSAReadoutStatus.Status = wavelengthText + "\r\n " + fwhmText + "\r\n " + _analyzer.DescribePowerReading() + sourceKindText;
            _OSAReadoutStatus.Status += "\r\n OSA Power read out complete.\r\n Please move the source to the external power meter and enter the read out values below.";
            _OSAReadoutStatus.ErrorMessages = new List<ErrorMessage>();
           
            // Set before the status event, so IsReadoutComplete is already true when listeners
            // run.
            _IsReadingExternalValue = true;
            OnOSAReadingStatusChanged(this, System.EventArgs.Empty);

            // The reading must be stored before OnOSAReadingComplete fires, because the page's
            // handler reads FinalPowerReading.OSAPowerReading_mW to prefill the input.
            StoreFinalReading();
            OnOSAReadingComplete(this, System.EventArgs.Empty);
        }

        private void StoreFinalReading()
        {
            PhysicalValue powerInMw = _analyzer.PowerValue();
            // Converts the analyzer's power to milliwatts, so OSAPowerReading_mW holds mW whatever
            // unit the analyzer reported.
            powerInMw = new MilliWatt().ConvertValueTo(powerInMw, double.MaxValue);

            _reading.OSAPowerReading_mW = powerInMw.value;
            _reading.Wavelength = _analyzer.Wavelength().Value;
        }

        /// <summary>
        /// Creates the page that shows this controller's progress, passing along the page to return
        /// to, and navigates to it.
        /// </summary>
        protected override void ShowThisPage(System.Windows.Controls.Page previousPage)
        {
            _helperWindow = new PowerReadingPage(_mainWindow, previousPage, this);
            _mainWindow.GotoNextPage(_helperWindow);
        }

        /// <summary>
        /// Checks in order: serial, then power parsing, then an uncertainty from 0 to 100
        /// inclusive. Nothing is stored unless every check passes, so a rejected entry leaves the
        /// earlier values untouched.
        /// </summary>
        public void UpdateExternalPowerMeterReading(string powerValueStr, string powerValueUncertainty_percent, string serial)
        {
            if (string.IsNullOrWhiteSpace(serial))
            {
                // Mandatory Enty 
                throw new System.ArgumentException("The Serial of the External Power Meter is mandatory.");
            }
            double powerValue = ValueInputController.ParseStringAsDouble(powerValueStr);

            // The entered value is given in the unit of the OSA reading; convert it to mW
                int prefixOrderInMilli = NumberFormat.GetSuitablePrefixOrder(_reading.OSAPowerReading_mW, -3);
                double roundedPowerValueInMW = powerValue * System.Math.Pow(10, prefixOrderInMilli - -3);
                powerValue = roundedPowerValueInMW;

            double uncertainty = ValueInputController.ParseStringAsDouble(powerValueUncertainty_percent);
            if (uncertainty < 0)
            {
                throw new System.ArgumentException("Invalid uncertainty, this must be a positive value."); 
            }

            if (uncertainty > 100)
            {
                throw new System.ArgumentException("Invalid uncertainty, this must be a valid percentage.");
            }
            _reading.ReferencePowerMeterSerial = serial;
            _reading.ReferencePowerReading_mW = powerValue;
           _reading.ReferencePowerUncertainty_percent = uncertainty;
           // Local time; Serialize writes it in round-trip format.
           _reading.TimeStamp = System.DateTime.Now;
        }

        /// <summary>
        /// Raises OnReadingComplete, which the calibration page uses to insert FinalPowerReading;
        /// call it only after UpdateExternalPowerMeterReading has succeeded, as the page's OK
        /// handler does.
        /// </summary>
        override public void OnReadComplete()
        {
            OnReadingComplete(this, System.EventArgs.Empty);
        }
 
    }
}
