using System;

namespace RalleLin
{
	/// <summary>
	/// Holds a calibration range, its point pairs and curve in given x and y units; the arrays are
	/// kept by reference.
	/// </summary>
	public class CalibrationData
	{
		public CalibrationData(double start, double end, Unit xAxisUnit, Unit yAxisUnit, double[,] points, double[,] curve)
		{
			_startWavelength = start;
			_endWavelength = end;
			_xAxisUnit = xAxisUnit;
			_yAxisUnit = yAxisUnit;
			_points = points;
			_curve = curve;
		}

		/// <summary>
		/// Returns new data in the requested x unit; the y unit and y values are unchanged.
		/// </summary>
		public static CalibrationData ConvertXAxisUnit(Unit newXAxisUnit, CalibrationData oldData, double excitationWavelength)
		{
			if (null == newXAxisUnit) { throw new ArgumentNullException("newXAxisUnit", "Cannot convert a CalibrationData to a null unit."); }
			if (oldData == null) { throw new ArgumentNullException("oldData", "Cannot convert a null CalibrationData to another unit."); }
			// Unconvertible units throw ConversionException before any work is done.
			if (!oldData.xAxisUnit.CanConvertTo(newXAxisUnit)) { throw new ConversionException(newXAxisUnit, oldData.xAxisUnit); }

			// Start and end are converted as one range so Low and High stay ordered when a
			// wavelength/frequency change swaps them.
			XAxisRange newXStartEnd = newXAxisUnit.ConvertValueTo(new XAxisRange(oldData.Start, oldData.End, oldData.xAxisUnit), excitationWavelength);

			double[,] convertedPoints = ConvertArray(oldData.Points(), oldData.xAxisUnit, newXAxisUnit, excitationWavelength);
			double[,] convertedCurve = ConvertArray(oldData.Curve(), oldData.xAxisUnit, newXAxisUnit, excitationWavelength);

			return new CalibrationData(newXStartEnd.Low, newXStartEnd.High, newXAxisUnit, oldData.yAxisUnit, convertedPoints, convertedCurve);
		}
		/// <summary>
		///		Simple conversion
		/// </summary>
		private static double[,] ConvertArray(double[,] oldData, Unit oldUnit, Unit newUnit, double excitationWavelength)
		{
			// Assumes two columns: a 5x2 array has Length 10, giving 5 points.
			int numberOfPoints = oldData.Length / 2;
			double[,] retArray = new double[numberOfPoints, 2];

			// Same kind of unit on both sides keeps the point order; mixed kinds invert x, so the
			// order is reversed to stay ascending.
			if (UnitProperties.IsWavelengthUnit(oldUnit) == UnitProperties.IsWavelengthUnit(newUnit))
			{
				for (int index = 0; index < numberOfPoints; ++index)
				{
					retArray[index, 0] = newUnit.ConvertValueTo(oldData[index, 0], oldUnit, excitationWavelength);
					retArray[index, 1] = oldData[index, 1]; // copy the second member.
				}
			}
			else
			{
				// one is a wavelength unit, the other a frequency unit: reversed order.
				for (int index = 0; index < numberOfPoints; ++index)
				{
					// Example: with 3 points, index 0 goes to row 2 and index 2 to row 0.
					retArray[numberOfPoints - index - 1, 0] =
						newUnit.ConvertValueTo(oldData[index, 0], oldUnit, excitationWavelength);
					retArray[numberOfPoints - index - 1, 1] = oldData[index, 1]; // copy the second member.
				}
			}

			return retArray;
		}

		public double Start
		{
			get { return _startWavelength; }
		}
		public double End
		{
			get
			{
				return _endWavelength;
			}
		}
		public Unit xAxisUnit
		{
			get { return _xAxisUnit; }
		}
		public Unit yAxisUnit
		{
			get { return _yAxisUnit; }
		}

		/// <summary>
		/// Returns the stored array itself, so changes by the caller change this object.
		/// </summary>
		public double[,] Points()
		{
			return _points;
		}
		public double[,] Curve()
		{
			return _curve;
		}

		/// <summary>
		///		Beginning of the Range (xAxisUnit)
		/// </summary>
		private double _startWavelength;
		/// <summary>
		///		End of the Range (xAxisUnit)
		/// </summary>
		private double _endWavelength;
		/// <summary>
		///		The xaxis unit for the data.
		/// </summary>
		private Unit _xAxisUnit;
		/// <summary>
		///		The yaxis for the data.
		/// </summary>
		private Unit _yAxisUnit;
		/// <summary>
		///		Each pair in the double container is the x and y in the _xAxisUnit, _yAxisUnit systems.
		/// </summary>
		private double[,] _points;
		/// <summary>
		///		All points on the curve (not necessarily the same as _points).
		/// </summary>
		private double[,] _curve;
	}
}
