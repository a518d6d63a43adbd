/*
 * Builds device power calibrations from raw device words and converts a calibration curve into
 * points whose X is in vacuum nanometres. GetInterpolation reads the curve and asks
 * NeedsToReverseData whether the unit conversion runs backwards. It then fills the result in
 * whichever order keeps the converted wavelengths running in the same direction as the source x
 * values.
 */
using System;
using RalleLin;

namespace OSACalibrationTool.PowerCalibration
{
    public class CalibrationDataConversion
    {
        /// <summary>
        /// The offset word is passed on as the multiplier word of the OSA20X calibration, and the
        /// returned object is always an OSA20XPowerCalibration.
        /// </summary>
        public DevicePowerCalibration CreateDevicePowerCalibration(UInt16[] wavelengths,
                                                                   UInt16[] coefficients,
                                                                   UInt16 offsetValue,
                                                                   UInt16 dateValue)
        {
            return new OSA20XPowerCalibration(wavelengths, coefficients, offsetValue, dateValue);
        }


        public CalibrationPoint[] GetInterpolation(CalibrationData tsiCalibration)
        {
            double[,] data = tsiCalibration.Curve();
            // The curve holds one row per point, with x in column 0 and y in column 1, so half the
            // element count is the row count; a 40-element array gives 20 points.
            int dataLength = data.Length / 2;
            CalibrationPoint[] result = new CalibrationPoint[dataLength];

            NanometersVacuum destinationUnit = new NanometersVacuum();
            Unit sourceUnit = tsiCalibration.xAxisUnit;


            // When the conversion is decreasing, rows are read from last to first so the converted
            // X values keep the source's direction; Y is copied unchanged.
            if (NeedsToReverseData(destinationUnit, sourceUnit))
            {
                for (int n = 0; n < dataLength; n++)
                {
                    int reversed_index = dataLength - 1 - n;
                    double converted = destinationUnit.ConvertValueTo(data[reversed_index, 0], sourceUnit);
                    result[n].X = converted;
                    result[n].Y = data[reversed_index, 1];
                }
            }
            else
            {
                for (int n = 0; n < dataLength; n++)
                {
                    double converted = destinationUnit.ConvertValueTo(data[n, 0], sourceUnit);
                    result[n].X = converted;
                    result[n].Y = data[n, 1];
                }
            }

            return result;
        }


        private bool NeedsToReverseData(Unit destinationUnit, Unit sourceUnit)
        {
            double lowerBound = 100.0;
            double upperBound = 200.0;

            // The two probe values 100 and 200 go through the same conversion as the data; if the
            // larger one comes out smaller, the mapping is decreasing and the rows must be
            // reversed.
            lowerBound = destinationUnit.ConvertValueTo(lowerBound, sourceUnit);
            upperBound = destinationUnit.ConvertValueTo(upperBound, sourceUnit);

            return upperBound < lowerBound;
        }
    }
}
