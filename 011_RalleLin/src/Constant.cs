namespace RalleLin
{
	/// <summary>
	///		Provides a static class for retrieving commonly used constant values.
	/// </summary>
	public static class Constant
	{
		/// <summary>
		///		Returns approximately -273.15 degrees Celsius
		/// </summary>
		public static readonly double AbsoluteZeroInDegreesCelsius = -273.15;
		/// <summary>
		///		Returns the standard speed of light in meters per second: 2.99792458e+008 m/s
		/// </summary>
		public static readonly double SpeedOfLightInMetersPerSecond = 299792458.0;
		/// <summary>
		///		Returns the standard atmosphere defined as 1013.25 hPa
		/// </summary>
		public static readonly double AtmosphereInHectoPascal = 1013.25;
		/// <summary>
		///		Returns the standard bolzmann constant: 1.3806488e-023 m^2*kg/(s^2*K)
		/// </summary>
		public static readonly double BolzmannConstant = 1.38064880e-23;	// m^2*kg/(s^2*K)
	}
}
