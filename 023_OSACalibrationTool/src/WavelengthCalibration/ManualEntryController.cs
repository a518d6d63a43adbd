/*
 * Controller for a manually typed calibration point, where the user enters both the OSA reading
 * and the expected wavelength. ShowDialog stores the main window and navigates to the entry page.
 * The page calls the two Update methods and then OnReadComplete, which raises OnReadingComplete so
 * the owner can collect FinalReading.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SelteTia;
using RalleLin.Devices;

namespace OSACalibrationTool.WavelengthCalibration
{
    public class ManualEntryController : IWavlengthMeasurementController
    {
        ManualWavelengthEntryPage _helperWindow;

        WavelengthCalibrationReading _reading;

        IMainWindow _mainWindow;

        OSADeviceBase _osaDevice;

        public EventHandler OnReadingComplete;

        public ManualEntryController(OSADeviceBase osaDevice, WavelengthCalibrationSettings setup)
        {
            _osaDevice = osaDevice;
            this._reading = new WavelengthCalibrationReading();
            // Both values start as NaN until the user enters them.
            this._reading.NominalWavelength_nm_vac = double.NaN;
            this._reading.OSAWavelength_nm_vac = double.NaN;
        }

        public WavelengthCalibrationReading FinalReading
        {
            get { return _reading; }
        }


        public void ShowDialog(IMainWindow main, Page previousPage)
        {
            _mainWindow = main;
            // _mainWindow must be set before ShowThisPage, which passes it to the page and
            // navigates with it.
            ShowThisPage(previousPage);
        }

        public void UpdateNominalWavelength(string wavelengthString)
        {
            var wavelenghth = ValueInputController.ParseStringAsDouble(wavelengthString);

            // Checked against the device-wide wavelength limits, not a single channel's. On any
            // failure the exception propagates and the reading is unchanged.
            if (wavelenghth < _osaDevice.MinimumWavelength() || wavelenghth > _osaDevice.MaximumWavelength())
            {
                throw new ArgumentException("Wavelength value outside of the OSA wavelength range.");
            }

            ValueInputController.VerifyDecimalsOnWavelengthValue(wavelengthString);
            _reading.NominalWavelength_nm_vac = wavelenghth;
            _reading.TimeStamp = DateTime.Now;
        }

        public void UpdateOSAWavelength(string wavelengthString)
        {
            var wavelenghth = ValueInputController.ParseStringAsDouble(wavelengthString);

            if (wavelenghth < _osaDevice.MinimumWavelength() || wavelenghth > _osaDevice.MaximumWavelength())
            {
                throw new ArgumentException("Wavelength value outside of the OSA wavelength range.");
            }

            ValueInputController.VerifyDecimalsOnWavelengthValue(wavelengthString);
            _reading.OSAWavelength_nm_vac = wavelenghth;
            // Each Update method sets TimeStamp, so the last successful update determines it.
            _reading.TimeStamp = DateTime.Now;
        }

        public void OnReadComplete()
        {
            OnReadingComplete(this, new EventArgs());
        }

        private void ShowThisPage(Page previousPage)
        {
            this._helperWindow = new ManualWavelengthEntryPage(_mainWindow, previousPage, this);
            _mainWindow.GotoNextPage(_helperWindow);
        }
    }

}
