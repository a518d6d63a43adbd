/*
 * First calibration step. With fast, coarse device settings it checks that the peak found lies
 * within 1 nm of the reference wavelength and is not too wide, so a wrongly connected source is
 * caught before the slower accurate measurement.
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
    /// Verifies with a quick measurement that the calibration laser is connected.
    /// </summary>
    class QuickMeasureOfRefWavelength : BaseStepToMeasureRefWavelength
    {
        public QuickMeasureOfRefWavelength(IDeviceWithUserCalibratableWavelength activeDevice, int numberOfValidSweeps, ITrace calibrationTrace) : base(activeDevice, numberOfValidSweeps, 1000, calibrationTrace)
        {
        }

        #region IStep members

        public override string InstructionToUser
        {
            get
            {
                return "Verifying that the calibration laser is correctly connected";
            }
        }

        public override void ChangeSettingsOfDevice()
        {
            // Zero fill 0, resolution mode 0, and high motor speed with the low sample rate;
            // unlike the accurate step, this uses Set rather than SetAsync.
            this.osa.ZeroFill = 0;
            this.osa.Apodization = ApodizationType.Hann;
            this.osa.ResolutionMode.Set(0);
            this.osa.SensitivityMode.Set(OSA300Utility.GetSensitivityMode(OSA30XMotorSpeedValue.High, OSA30XSampleRateValue.Low));
        }

        public override bool IsPeakRef(PeakTrackAnalysisResult peaks)
        {
            this.OutputMessage = string.Empty;

            if (peaks == null || peaks.Number < 1)
            {
                this.OutputMessage = string.Format("Error: {0} peaks found. Please try again.", peaks == null ? 0 : peaks.Number);
                return false;
            }

            double tolerance = 1; //1 nm
            double maxfwhm = 2000;//2 nm

            double measuredWavelength = peaks.data[0].centroidPosition;
            // The difference is in nm because the base class converts the spectrum to nm (vac)
            // before the peak search. For example, a reference of 1000.000 nm and a centroid of
            // 1001.200 nm differ by 1.2, which fails.
            if (Math.Abs(measuredWavelength - this.RefWavelength) > tolerance)
            {
                this.OutputMessage = string.Format(new CultureInfo("en-US"), "The measured peak at {0,0:0.000} nm (vac) doesn't correspond to the expected calibration laser peak at {1,0:0.000} nm (vac).\nPlease make sure that the fiber is properly fastened to the 'Calibration output' and fiber input ports.", measuredWavelength, this.RefWavelength);
                return false;
            }
            // Width is checked only after the wavelength matches.
            if (peaks.data[0].FWHM > maxfwhm)
            {
                this.OutputMessage = string.Format(new CultureInfo("en-US"), "The FWHM for the measured peak at {0:.000} nm (vac) is higher than the tolerance.\nPlease make sure that the fiber is properly fastened to the 'Calibration output' and fiber input ports.", measuredWavelength);
                return false;
            }

            // On success the message is a notice to the user rather than a result, since the
            // accurate measurement comes next.
            this.OutputMessage = "This step might take a couple of minutes.";

            return true;
        }

        public override string GetResultsString(double errorInPPM, double measWav, bool isWellCalibrated)
        {
            // Returns a short verdict when isWellCalibrated is false and an empty string
            // otherwise; the other arguments are ignored.
            if (!isWellCalibrated)
                return "Not good enough source.";
            return String.Empty;
        }

        #endregion
    }

}
