/*
 * Builds a new OSA20X wavelength-scaling calibration from the first recorded reading, which has
 * the lowest nominal wavelength because readings are inserted in ascending order. If the existing
 * calibration is already of the scaling type, its C1 is first undone from the OSA reading;
 * otherwise the reading is taken as uncorrected. The new C1 is encoded into parameter 33 and the
 * other parameters are zeroed. GenerateNewCalibration then sets the timestamp, clears IsReadOut
 * and copies the serial and wavelength range from any existing calibration.
 */
using System;
using System.Linq;
using RalleLin;
using DortaTo;


namespace OSACalibrationTool.WavelengthCalibration
{
    public class OSA20X_WavelengthCalibrationGenerator
    {
        private DeviceWavelengthCalibration _existingCalibration;
        private UserWavlengthCalibrationMeasurement _userMeasurement;

        public OSA20X_WavelengthCalibrationGenerator(DeviceWavelengthCalibration oldCalibration, UserWavlengthCalibrationMeasurement measurement)
        {
            _existingCalibration = oldCalibration;
            _userMeasurement = measurement;
        }

        public DeviceWavelengthCalibration GenerateNewCalibration()
        {
            CheckSetup();

            DeviceWavelengthCalibration newCalibration = null;

            // A null existing calibration, or one of another type, takes the second branch.
            if (this._existingCalibration as OSA20XWavelengthCalibration_WavelengthScaling != null)
            {
                newCalibration = GenerateNewCalibration_FromNew();
            }
            else
            {
                newCalibration = GenerateNewCalibration_FromOld();
            }

            // Set after generation so these fields come from the old calibration, when there is one,
            // whichever branch ran.
            newCalibration.TimeStamp = DateTime.Now;
            newCalibration.IsReadOut = false;
            if (_existingCalibration != null)
            {
                newCalibration.Serial = _existingCalibration.Serial;
                newCalibration.MinimumWavelength = _existingCalibration.MinimumWavelength;
                newCalibration.MaximumWavelength = _existingCalibration.MaximumWavelength;
            }

            return newCalibration;
        }

        private void CheckSetup()
        {
            if(_userMeasurement == null || _userMeasurement.Calibration == null || _userMeasurement.Calibration.Count == 0)
            {
                throw new InvalidOperationException("No wavelength measurement provided to the Calibration Generator.");
            }
        }

        private DeviceWavelengthCalibration GenerateNewCalibration_FromNew()
        {
            double C1 = GetC1(this._existingCalibration as OSA20XWavelengthCalibration_WavelengthScaling);
            WavelengthCalibrationReading reading = _userMeasurement.Calibration[0];


            // An OSA reading of 1550.0155 nm with an old C1 of 0.99999 gives about 1550.0310 nm,
            // and a nominal 1550.0 nm then yields a new C1 of about 0.99998.
            double totalWavelengthAcquired = reading.OSAWavelength_nm_vac / C1;   
            // Maintain constant input  wavelength. 
            // Input = Actual * C1 -> Actual = Input / C1
            
            // Now calculate the new C1.
            double new_C1 = reading.NominalWavelength_nm_vac / totalWavelengthAcquired;

            int param33 = CalculateParameter33(new_C1);


            // The remaining parameters are set to 0.
            int param34 = 0;
            int param35 = 0;
            int param36 = 0;

            OSA20XWavelengthCalibration_WavelengthScaling newCalibration = new OSA20XWavelengthCalibration_WavelengthScaling(param33, param34, param35, param36);
            return newCalibration;
        }

        private DeviceWavelengthCalibration GenerateNewCalibration_FromOld()
        {
            WavelengthCalibrationReading reading = _userMeasurement.Calibration[0];


            // Here the reading is treated as taken with C1 = 1. OSA 1550.02 nm and nominal 1550.00
            // nm give a new C1 of about 0.9999871, which CalculateParameter33 encodes as 2581.
            double totalWavelengthAcquired = reading.OSAWavelength_nm_vac / 1.0;

            // Now calculate the new C1.
            double new_C1 = reading.NominalWavelength_nm_vac / totalWavelengthAcquired;

            int param33 = CalculateParameter33(new_C1);


            // The remaining parameters are set to 0.
            int param34 = 0;
            int param35 = 0;
            int param36 = 0;

            OSA20XWavelengthCalibration_WavelengthScaling newCalibration = new OSA20XWavelengthCalibration_WavelengthScaling(param33, param34, param35, param36);
            return newCalibration;
        }

        public static double GetC1(OSA20XWavelengthCalibration_WavelengthScaling calibration)
        {
            int param33_full = calibration.ParameterValue(33);
            // The shift drops the low bit that CalculateParameter33 sets, so 2001 >> 1 = 1000
            // gives C1 = 1 − 1000/1e8 = 0.99999. For negatives the shift floors, so −1999 gives
            // −1000.
            int param33 = param33_full >> 1;
            double c1 = 1.0 - (param33 / 100000000.0);
            return c1;
        }

        private int CalculateParameter33(double C1)
        {
            // Counts the C1 deviation in steps of 1e-8 and stores 2 × rounded + 1, so 0.99999 →
            // 1000 → 2001. The result is clamped to −32767 through 32767.
            double param33_full = Math.Round(100000000.0 * (1.0 - C1));
            int param33 = 1 + 2 * ((int)param33_full); // Doubles the rounded value, then adds one.
            param33 = Math.Min(param33, Int16.MaxValue);
            param33 = Math.Max(param33, Int16.MinValue+1);

            return param33;
        }

        /// <summary>
        /// Mean of nominal minus OSA wavelength over all readings, in picometres.
        /// </summary>
        private double GetAverageErrorOfMeasurement_pm()
        {
            IncrementalMeanAndVariance im = new IncrementalMeanAndVariance();

            foreach (WavelengthCalibrationReading point in _userMeasurement.Calibration)
            {
                im.UpdateMeanAndVariance(point.OSAReadingError_pm_vac);
            }

            return im.GetMean();
        }
    }
}
