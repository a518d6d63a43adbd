using System.Collections.Generic;

namespace RalleLin
{
	/// <summary>
	/// Struct that contains value pair of calibration
	/// </summary>
	public struct CalibrationPoint
	{
		private double xValue;
		private double yValue;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="X">X value</param>
		/// <param name="Y">Y value</param>
		public CalibrationPoint(double X, double Y)
		{
			xValue = X;
			yValue = Y;
		}

		/// <summary>
		/// x value
		/// </summary>
		public double X
		{
			get
			{
				return xValue;
			}
		}

		/// <summary>
		/// y value
		/// </summary>
		public double Y
		{
			get
			{
				return yValue;
			}
		}
	}

	/// <summary>
	/// Struct that contains power calibration 
	/// </summary>
	public struct PowerCalibration
	{
		/// <summary>
		/// Being a struct, a copy shares this list with its source, so points added through one
		/// copy show up in the other.
		/// </summary>
		private Unit xUnit;
		private Unit yUnit;
		private List<CalibrationPoint> values;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="xAxisUnit">the unit of the x axis</param>
		/// <param name="yAxisUnit">the unit of the y axis</param>
		public PowerCalibration(Unit xAxisUnit, Unit yAxisUnit)
		{
			xUnit = xAxisUnit;
			yUnit = yAxisUnit;
			// The list must be created here; a default PowerCalibration has a null list, and
			// AddPoint or CalibrationValues on it fail or return null.
			values = new List<CalibrationPoint>();
		}

		/// <summary>
		/// Adds a new point-pair to the calibration.
		/// </summary>
		/// <param name="newPoint">a structure that contains the point-pair</param>
		public void AddPoint(CalibrationPoint newPoint)
		{
			// Points keep insertion order; duplicates and unsorted x values are accepted as given.
			values.Add(newPoint);
		}

		/// <summary>
		/// x axis unit
		/// </summary>
		public Unit XAxisUnit
		{
			get
			{
				return xUnit;
			}
		}

		/// <summary>
		/// y axis unit
		/// </summary>
		public Unit YAxisUnit
		{
			get
			{
				return yUnit;
			}
		}

		/// <summary>
		/// Read-only access to the calibration values.
		/// </summary>
		/// <returns>can be used to enumerate all the values</returns>
		public IEnumerable<CalibrationPoint> CalibrationValues()
		{
			// The caller gets the live list, not a copy, so a cast back to List allows changes,
			// and the enumeration reflects later AddPoint calls.
			return values;
		}
	}
}
