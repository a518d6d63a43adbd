/*
 * Second calibration step. After the base class acquires spectra and confirms a single peak, this
 * step uses finer device settings, takes the peak centroid and reports its error against the
 * reference wavelength in parts per million. The message it builds says whether a new calibration
 * is needed. The measured value is kept in MeasuredWavelength for the procedure to read.
 */
using SelteTia;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Devices.OSA30X;
using System;
using System.Globalization;

namespace FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration
{
    /// <summary>
    /// Measures the wavelength of the calibration laser accurately and reports the calibration error.
    /// </summary>
    class AccurateMeasureOfRefWavelength : BaseStepToMeasureRefWavelength
    {
        public AccurateMeasureOfRefWavelength(IAcquisitionDevice activeDevice, int numberOfValidSweeps, ITrace calibrationTrace) : base(activeDevice, numberOfValidSweeps, 1.53, calibrationTrace)
        {
            // Stays zero until IsPeakRef accepts a peak.
            this.MeasuredWavelength = 0;
        }

        #region IStep members

        public override string InstructionToUser
        {
            get
            {
                return "Measuring wavelength of the calibration laser";
            }
        }

        /// <summary>
        /// Resolution mode 3 is requested first. The sensitivity mode is then chosen: medium motor
        /// speed at that resolution gets the high sample rate, and every other combination keeps
        /// its motor speed with the low sample rate. The SetAsync calls are not awaited.
        /// </summary>
        public override void ChangeSettingsOfDevice()
        {
            this.osa.ZeroFill = 2;
            this.osa.Apodization = ApodizationType.Hann;
            this.osa.ResolutionMode.Set(3);
            OSA30XMotorSpeedValue motorSpeedValue = OSA300Utility.GetMotorSpeed(osa.SensitivityMode.Current.value);
            OSA30XSampleRateValue sampleRateValue = OSA300Utility.GetSampleRate(osa.SensitivityMode.Current.value);
            if (this.osa.ResolutionMode.Current.value == 3 && motorSpeedValue == OSA30XMotorSpeedValue.Medium)
            {
                if (sampleRateValue != OSA30XSampleRateValue.High)
                {
                    this.osa.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(OSA30XMotorSpeedValue.Medium, OSA30XSampleRateValue.High));
                }
            }
            else if (sampleRateValue != OSA30XSampleRateValue.Low)
            {
                this.osa.SensitivityMode.SetAsync(OSA300Utility.GetSensitivityMode(motorSpeedValue, OSA30XSampleRateValue.Low));
            }
        }

        public override bool IsPeakRef(PeakTrackAnalysisResult peaks)
        {
            if (peaks == null || peaks.Number < 1)
            {
                this.OutputMessage = string.Format("\nError: {0} peaks found. Please try again.", peaks == null ? 0 : peaks.Number);
                return false;
            }

            double maxfwhm = 30;
            double tolerance = 0.200; //0.2 ppm
            double measuredWavelength = peaks.data[0].centroidPosition;
            // Error in ppm relative to the reference. For example, a reference of 1000 nm and a
            // centroid of 1000.0003 nm give 0.0003 × 10^6 / 1000 = 0.3, which exceeds the 0.2
            // tolerance.
            double diff = Math.Abs(measuredWavelength - this.RefWavelength) * Math.Pow(10, 6) / this.RefWavelength;

            // A too-wide peak rejects the step before the error is judged, and MeasuredWavelength
            // keeps its earlier value.
            if (peaks.data[0].FWHM > maxfwhm)
            {
                this.OutputMessage = string.Format(new CultureInfo("en-US"), "The FWHM of the measured peak at {0:.000} nm (vac) is higher than tolerance: {1:.000} > {2:.000}", measuredWavelength, peaks.data[0].FWHM, maxfwhm);
                return false;
            }
            // A difference exactly equal to the tolerance still counts as well calibrated.
            var isWellCalibrated = !(diff > tolerance);
            this.OutputMessage = GetResultsString(diff, measuredWavelength, isWellCalibrated);
            this.MeasuredWavelength = measuredWavelength;

            return true;
        }

        public override string GetResultsString(double errorInPPM, double measWav, bool isWellCalibrated)
        {
            var wellCalibratedMessage = "The instrument is well calibrated.";
            // The procedure decides whether calibration is needed by searching its output for
            // "needs to be calibrated", so this text must keep those words.
            var needsCalibrationMessage = "The instrument needs to be calibrated. Please press the Calibrate button to update the calibration.";
            var finalMessage = isWellCalibrated ? wellCalibratedMessage : needsCalibrationMessage;
            return string.Format(new CultureInfo("en-GB"), "Measured wavelength: {0:F4} nm (vac)\nCalibration wavelength: {1:F4} nm (vac)\nError: {2:F4} ppm\n{3}", measWav, this.RefWavelength, errorInPPM, finalMessage);
        }
        public double MeasuredWavelength { get; private set; }

        #endregion
    }
}
