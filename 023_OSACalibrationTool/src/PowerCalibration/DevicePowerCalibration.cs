/*
 * Models a device power calibration as up to 30 integer (wavelength, coefficient) pairs plus a
 * date, and adds an OSA20X form with a fixed-point multiplier. An OSA20X calibration is built from
 * device words, copied from another instance, or read back from the XML that Serialize writes.
 * CalibrationPoints turns the raw pairs into scaled points by multiplying each coefficient by
 * 0.001 and by the multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;
using RalleLin;

namespace OSACalibrationTool.PowerCalibration
{
    public abstract class DevicePowerCalibration : IPowerCalibration
    {
        /// <summary>
        /// Raw pairs as held by the device; the base constructor starts this as an empty array, so
        /// it is not null before a subclass fills it.
        /// </summary>
        protected CalibrationIntegerPoint[] _rawCalibrationPoints;

        public DateTime CalibrationDate { get; set; }

        public abstract CalibrationPoint[] CalibrationPoints();

        /// <summary>
        /// Upper bound on stored points, enforced by the RawPoints setter and by the OSA20X
        /// device-word constructor.
        /// </summary>
        public int MaxPointNum { get { return 30; } }

        public DevicePowerCalibration()
        {
            _rawCalibrationPoints = new CalibrationIntegerPoint[0];
            InterpolatedCurve = new CalibrationPoint[0];
        }

        public CalibrationIntegerPoint[] RawPoints
        {
            get { return _rawCalibrationPoints; }
            set
            {
                // Stores the caller's array itself, not a copy, after checking its length against
                // MaxPointNum.
                CalibrationIntegerPoint[] value_copy = value;
                if (value_copy.Length > MaxPointNum)
                {
                    throw new ArgumentException("No more than " + MaxPointNum.ToString() + " points can be stored in the power calibration.");
                }
                _rawCalibrationPoints = value_copy;
            }
        }

        /// <summary>
        /// Set to an empty array by the base constructor; the OSA20X copy constructor copies it,
        /// but Serialize and the XML constructor leave it out.
        /// </summary>
        public CalibrationPoint[] InterpolatedCurve { get; set; } 

        public abstract XElement Serialize();
    }


    internal class OSA20XPowerCalibration : DevicePowerCalibration
    {
        /// <summary>
        /// Multiplier in fixed point with a step of 1e-7, so a stored 10000 means 0.001.
        /// </summary>
        private UInt32 _calibrationMultiplier;

        private double MultiplierCoefficient { get { return 1e-7; } }
        public double MaxRawCofficient { get { return 65535.0; } }
        public double MaxMultiplierValue { get { return MaxRawCofficient * MultiplierCoefficient; } }
        public double Multiplier { 
            get
            { 
                return _calibrationMultiplier * MultiplierCoefficient; 
            } 
            set
            {
                // The allowed range is 0 to 65535 × 1e-7 = 0.0065535. Values outside it throw
                // ArgumentException, which the power calibration generator rethrows as
                // InvalidOperationException.
                if (value > MaxMultiplierValue)
                {
                    throw new ArgumentException("Invalid multiplier value, this must not be larger than: " + MaxMultiplierValue.ToString());
                }
                if (value < 0.0)
                {
                    throw new ArgumentException("Invalid multiplier value, this must not be negative.");
                }

                // The cast drops the fraction, so 0.00123456789 is stored as 12345 and reads back
                // as 0.0012345.
                _calibrationMultiplier = (UInt32)(value / MultiplierCoefficient);
            }
        }
        private double RawValueCoefficient { get { return 0.001; } }
        private double RawValue(int index) { return RawValueCoefficient * _rawCalibrationPoints[index].Y; }

        public OSA20XPowerCalibration(UInt16[] wavelengths,
                                      UInt16[] coefficients,
                                      UInt16 multiplierValue,
                                      UInt16 dateValue) : base()
        {
            this.CalibrationDate = OSA20X_InternalDateTimeFormat.FromOSA20XInternalDateTimeFormat(dateValue);
            // A zero multiplier word is raised to 1, the smallest step, so Multiplier does not
            // read as zero after this constructor.
            _calibrationMultiplier = Math.Max(1u, (UInt32)multiplierValue);

            // Only wavelengths before the first zero count. The coefficients array is read at the
            // same indexes, so it must be at least that long.
            int nonzeroCount = CountNonZeroValues(wavelengths);

            if(nonzeroCount > this.MaxPointNum)
            {
                throw new ArgumentOutOfRangeException("Invalid number of elements in OSA20X power calibration.");
            }

            _rawCalibrationPoints = new CalibrationIntegerPoint[nonzeroCount];

            for (int n = 0; n < nonzeroCount; n++)
            {
                _rawCalibrationPoints[n].X = wavelengths[n];
                _rawCalibrationPoints[n].Y = coefficients[n];
            }
        }

        public OSA20XPowerCalibration(OSA20XPowerCalibration other) : base()
        {
            this.CalibrationDate = other.CalibrationDate;
            _calibrationMultiplier = other._calibrationMultiplier;

            _rawCalibrationPoints = new CalibrationIntegerPoint[other._rawCalibrationPoints.Length];
            // The points are value types, since their fields are set in place on a fresh array, so
            // CopyTo leaves the copy independent of the source's arrays.
            other._rawCalibrationPoints.CopyTo(this._rawCalibrationPoints, 0);

            InterpolatedCurve = new CalibrationPoint[other.InterpolatedCurve.Length];
            other.InterpolatedCurve.CopyTo(this.InterpolatedCurve, 0);
        }

        public OSA20XPowerCalibration(XElement serialization) : base()
        {
            XElement date = serialization.Element("Date");
            // Parses, with the current culture, the round-trip "o" string that Serialize writes.
            this.CalibrationDate = DateTime.Parse(date.Value);

            XElement multiplier = serialization.Element("Multiplier");
            this._calibrationMultiplier = UInt32.Parse(multiplier.Value, CultureInfo.InvariantCulture);

            List<CalibrationIntegerPoint> calibrationPoints = new List<CalibrationIntegerPoint>();

            var xmlPoints = serialization.Element("CalibrationPoints").Elements("Point");

            foreach (var point in xmlPoints)
            {
                int wavelength = Int32.Parse(point.Attribute("X").Value, CultureInfo.InvariantCulture);
                int power = Int32.Parse(point.Attribute("Y").Value, CultureInfo.InvariantCulture);
                calibrationPoints.Add(new CalibrationIntegerPoint(wavelength, power));
            }

            // The interpolated curve is not read here, so it stays the empty array from the base
            // constructor.
            this._rawCalibrationPoints = calibrationPoints.ToArray();
        }

        #region Public methods

        public override CalibrationPoint[] CalibrationPoints()
        {
            CalibrationPoint[] calibration = new CalibrationPoint[_rawCalibrationPoints.Length];

            for (int n = 0; n < this._rawCalibrationPoints.Length; n++)
            {
                calibration[n].X = this._rawCalibrationPoints[n].X;
                // Y is multiplier × 0.001 × raw coefficient: a stored multiplier of 10000 (0.001)
                // and a raw 2000 give 0.001 × 2.0 = 0.002. X is the raw wavelength.
                calibration[n].Y = this.Multiplier * this.RawValue(n);
            }

            return calibration;
        }

        public override XElement Serialize()
        {
            // Writes the date, the raw multiplier integer and each raw pair as X and Y attributes,
            // all in invariant culture, matching what the XML constructor reads.
            XElement calibration = new XElement("OSA20XPowerCalibration");

            calibration.Add(new XElement("Date", CalibrationDate.ToString("o")));
            calibration.Add(new XElement("Multiplier", _calibrationMultiplier.ToString(CultureInfo.InvariantCulture)));

            XElement points = new XElement("CalibrationPoints");
            foreach (var point in _rawCalibrationPoints)
            {
                XElement pointSerialized = new XElement("Point");
                pointSerialized.Add(new XAttribute("X", point.X.ToString(CultureInfo.InvariantCulture)));
                pointSerialized.Add(new XAttribute("Y", point.Y.ToString(CultureInfo.InvariantCulture)));

                points.Add(pointSerialized);
            }

            calibration.Add(points);

            return calibration;
        }
        #endregion

        #region Private helpers
        /// <summary>
        /// Returns the index of the first zero, or the full length if there is none; {1310, 1550,
        /// 0, 1625} gives 2, so entries after a zero are ignored.
        /// </summary>
        private int CountNonZeroValues(UInt16[] dataSet)
        {
            int n = 0;
            for (; n < dataSet.Length; n++)
            {
                if (dataSet[n] == 0)
                {
                    break;
                }
            }
            return n;
        }
        #endregion
    }
}
