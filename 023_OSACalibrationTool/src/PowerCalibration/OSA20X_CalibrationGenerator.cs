/*
 * Derives a new OSA20X power calibration from an old one and a set of paired OSA and reference
 * power readings. GenerateNewCalibration validates every reading first and then works on a copy of
 * the old calibration. It divides the copy's multiplier by the mean OSA-to-reference ratio and
 * stamps the current time, carrying over the raw points and interpolation unchanged.
 */
using System;
using RalleLin.Devices;
using DortaTo;

namespace OSACalibrationTool.PowerCalibration
{
    internal class OSA20X_CalibrationGenerator
    {
        private OSA20XPowerCalibration _oldCalibration;
        private UserPowerCalibration _reading;

        public OSA20X_CalibrationGenerator(OSA20XPowerCalibration oldCalibration, UserPowerCalibration newReadings)
        {
            _oldCalibration = oldCalibration;
            _reading = newReadings;
        }

        public OSA20XPowerCalibration GenerateNewCalibration()
        {
            CheckMeasurement();

            // Works on a copy so the old calibration passed in is left untouched.
            OSA20XPowerCalibration newCalibration = new OSA20XPowerCalibration(_oldCalibration);

            ScaleCalibrationMultiplier(ref newCalibration);
            UpdateInterpolation(ref newCalibration);

            newCalibration.CalibrationDate = DateTime.Now;

            return newCalibration;
        }

        private void ScaleCalibrationMultiplier(ref OSA20XPowerCalibration newCalibration)
        {
            try
            {
                IncrementalMeanAndVariance im = new IncrementalMeanAndVariance();

                foreach (UserPowerCalibrationPoint calibrationPoint in _reading.Calibration)
                {
                    // CheckMeasurement has already required a positive reference reading, so this
                    // division cannot be by zero.
                    Double scale = calibrationPoint.OSAPowerReading_mW / calibrationPoint.ReferencePowerReading_mW;
                    im.UpdateMeanAndVariance(scale);
                }

                if(im.UpdateNum() > 0)
                {
                    double averageScale = im.GetMean();
                    // An old multiplier of 0.001 and a mean ratio of 1.25 (the OSA reads 25% high)
                    // give 0.0008. With no readings the count stays zero and the copied multiplier
                    // is kept.
                    newCalibration.Multiplier = _oldCalibration.Multiplier / averageScale;
                }
            }
            catch (ArgumentException err)
            {
                // A result above the multiplier maximum makes the setter throw ArgumentException,
                // which is rethrown here as InvalidOperationException with the original as inner
                // exception.
                throw new InvalidOperationException("Failed to update calibration multiplier: " + err.Message, err);
            }
        }

        private void UpdateInterpolation(ref OSA20XPowerCalibration newCalibration)
        {
            // The interpolation is left unchanged.
        }

        /// <summary>
        /// Referring to input power.
        /// </summary>
        private double MaximumReasonableInputPower_mW { get { return 1000; } }

        /// <summary>
        /// Called before the try in ScaleCalibrationMultiplier, so its ArgumentException reaches
        /// the caller unwrapped.
        /// </summary>
        private void CheckMeasurement()
        {
            foreach (UserPowerCalibrationPoint calibrationPoint in _reading.Calibration)
            {
                // Each reading must be finite and strictly between 0 and 1000 mW.
                if ((Double.IsInfinity(calibrationPoint.ReferencePowerReading_mW)) ||
                       (Double.IsNaN(calibrationPoint.ReferencePowerReading_mW)) ||
                       (0.0 >= calibrationPoint.ReferencePowerReading_mW) ||
                       (calibrationPoint.ReferencePowerReading_mW >= MaximumReasonableInputPower_mW))
                {
                    throw new ArgumentException("Invalid power meter reading found.");
                }

                if ((Double.IsInfinity(calibrationPoint.OSAPowerReading_mW)) ||
                    (Double.IsNaN(calibrationPoint.OSAPowerReading_mW)) ||
                    (0.0 >= calibrationPoint.OSAPowerReading_mW) ||
                    (calibrationPoint.OSAPowerReading_mW >= MaximumReasonableInputPower_mW))
                {
                    throw new ArgumentException("Invalid OSA power reading found.");
                }

                Double OSAMeterMultiplier = calibrationPoint.OSAPowerReading_mW / calibrationPoint.ReferencePowerReading_mW;

                // The ratio must lie within 0.3 to 3.0 inclusive: 0.5 mW over 0.2 mW gives 2.5 and
                // passes, while 1.0 over 0.25 gives 4 and throws.
                if (OSAMeterMultiplier > 3.0 || OSAMeterMultiplier < 0.3)
                {
                    throw new ArgumentException("OSA Power Reading to Power Meter Reading ratio too small or too large.");
                }
            }
        }
    }
}
