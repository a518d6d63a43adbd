using System;
using System.Linq;

namespace RalleLin
{
	/// <summary>
	/// Provides a description of a particular atmosphere.
	/// </summary>
	public class AtmosphericEnvironment
	{
		/// <summary>
		///		Unit code of sensor values given in degrees Celsius.
		/// </summary>
		private const int TemperatureUnitCode = Unit.Celsius;
		/// <summary>
		///		Unit code of sensor values given in hectopascals.
		/// </summary>
		private const int PressureUnitCode = Unit.hPa;
		/// <summary>
		///		Unit code of sensor values given in percent.
		/// </summary>
		private const int PercentUnitCode = Unit.percent;

		/// <summary>
		///		Create the default atmosphere, based on the NIST Atomic Spectra Database.
		/// </summary>
		public AtmosphericEnvironment()
		{
			SetTo_NIST_ASD_STANDARD_AIR();
		}
		/// <summary>
		///		Creates a copy of the atmospheric environment
		/// </summary>
		/// <param name="other"></param>
		public AtmosphericEnvironment(AtmosphericEnvironment other)
		{
			// A null source throws instead of giving a default atmosphere.
			if (other == null) { throw new ArgumentNullException("other", "Attempt to copy a null AtmosphericEnvironment."); }
			this.TemperatureInCelsius = other.TemperatureInCelsius;
			this.PressureInHectoPascals = other.PressureInHectoPascals;
			this.RelativeHumidityInPercent = other.RelativeHumidityInPercent;
		}
		/// <summary>
		///		Creates an atmospheric environment with the given pressure, termperature, and relative humidity
		/// </summary>
		/// <param name="pressure"></param>
		/// <param name="temperature"></param>
		/// <param name="relativeHumidity"></param>
		public AtmosphericEnvironment(double pressure, double temperature, double relativeHumidity)
		{
			TemperatureInCelsius = temperature;
			PressureInHectoPascals = pressure;
			RelativeHumidityInPercent = relativeHumidity;
		}

		/// <summary>
		///		Creates an atmospheric environment from the given Spectrum, which requires that it
		///		has atmospheric info in it (throws an ArgumentNullException if null spectrum)
		///		See also AtmosphericEnvironment.NIST_ASD.
		/// </summary>
		/// <param name="spectrum"></param>
		public AtmosphericEnvironment(ISpectrum spectrum)
		{
			if (spectrum == null) { throw new ArgumentNullException("spectrum", "Attempt to create an AtmosphericEnvironment from a null ISpectrum."); }

			TemperatureInCelsius = spectrum.Temperature;
			PressureInHectoPascals = spectrum.Pressure;
			RelativeHumidityInPercent = spectrum.RelativeHumidity;
		}

		/// <summary>
		///		Creates an atmospheric environment from the spectrum struct, throws ArgumentNullException if null.
		/// </summary>
		/// <param name="spectrum"></param>
		public AtmosphericEnvironment(SelteTia.SpectrumStruct spectrum)
		{
			// The null check is kept here because SpectrumStruct may be a reference type despite
			// its name.
			if (spectrum == null) { throw new ArgumentNullException("spectrum", "Attempt to create an AtmosphericEnvironment from a null SpectrumStruct."); }

			TemperatureInCelsius = spectrum.air_temp;
			PressureInHectoPascals = spectrum.air_press;
			RelativeHumidityInPercent = spectrum.air_relHum;
		}

		/// <summary>
		///		Uses the device manager to populate an atmospheric environment based on any environmental sensor
		///		readings, if any are available.
		/// </summary>
		/// <param name="deviceManager">the device manager to query for environmental devices.</param>
		public AtmosphericEnvironment(IDeviceManager deviceManager)
		{
			// Starts from ISO5011 values so any quantity without a sensor reading keeps that
			// default.
			SetTo_ISO5011();

			// Only the first environment device (index 0) is consulted; a null manager behaves as
			// no sensor.
			IEnvironmentMeasuringDevice environmentDevice = deviceManager != null ? deviceManager.GetDevice<IEnvironmentMeasuringDevice>(0) : null;

			if (environmentDevice == null)
			{
				// no sensor, leave it at the models
				return;
			}

			// read the response.
			foreach (IEnvironmentSensor sensor in environmentDevice != null ? environmentDevice.Sensor : null)
			{
				// Sensors that do not exist are skipped, and readings with an unrecognised unit
				// code are ignored.
				if (sensor.Exists)
				{
					// set the value.
					switch (sensor.ValueUnit)
					{
						// If two sensors report the same unit, the later one in the list wins.
						case TemperatureUnitCode: this.TemperatureInCelsius = sensor.Value; break;
						case PressureUnitCode: this.PressureInHectoPascals = sensor.Value; break;
						case PercentUnitCode: this.RelativeHumidityInPercent = sensor.Value; break;
						default: break;
					}
				}
			}
		}

		/// <summary>
		///		Create an AtmosphericEnvironment according to the ISO5011 International Standard.
		/// </summary>
		/// <returns></returns>
		public static AtmosphericEnvironment ISO5011()
		{
			// The default constructor already applied NIST values; these are then overwritten.
			AtmosphericEnvironment env = new AtmosphericEnvironment();
			env.SetTo_ISO5011();
			return env;
		}
		/// <summary>
		///		Create an AtmosphericEnvironment according to the IUPAC Standard temperature and pressure.
		/// </summary>
		/// <returns></returns>
		public static AtmosphericEnvironment STP_IUPAC()
		{
			AtmosphericEnvironment env = new AtmosphericEnvironment();
			env.SetTo_STP_IUPAC();
			return env;
		}
		/// <summary>
		///		Create an AtmosphericEnvironment according to the NIST Atomic Spectrum Database
		/// </summary>
		/// <returns></returns>
		public static AtmosphericEnvironment NIST_ASD()
		{
			AtmosphericEnvironment env = new AtmosphericEnvironment();
			env.SetTo_NIST_ASD_STANDARD_AIR();
			return env;
		}

		/// <summary>
		/// 	Gives the ambient environment temperature.
		/// </summary>
		/// <value>The ambient environment temperature.</value>
		/// <returns></returns>
		public double TemperatureInCelsius { get; set; }

		/// <summary>
		///		Returns the environmental pressure.
		/// </summary>
		/// <value>The ambient environment pressure.</value>
		/// <returns></returns>
		public double PressureInHectoPascals { get; set; }

		/// <summary>
		///		Returns the relative humidity.
		/// </summary>
		/// <value>The relative humidity.</value>
		/// <returns></returns>
		public double RelativeHumidityInPercent { get; set; }

		/// <summary>
		/// Creates a string representation of the Atmospheric Environment.
		/// </summary>
		/// <value>The string.</value>
		/// <returns></returns>
		// ReSharper disable once InconsistentNaming
		public override string ToString()
		{
			// The private unit codes are cast to Unit so the formatter appends the matching unit
			// text.
			string temperatureString = RalleLin.Formatting.NumberFormat.FormatValue(TemperatureInCelsius, (Unit)TemperatureUnitCode);
			string pressureString = RalleLin.Formatting.NumberFormat.FormatValue(PressureInHectoPascals, (Unit)PressureUnitCode);
			string percentString = RalleLin.Formatting.NumberFormat.FormatValue(RelativeHumidityInPercent, (Unit)PercentUnitCode);

			 return temperatureString + ", " + pressureString + ", " + percentString;
		}

		/// <summary>
		/// according to the IUPAC standard temperature and pressure
		/// </summary>
		private void SetTo_STP_IUPAC()
		{
			// Example: 0 °C, 1000 hPa, dry air.
			TemperatureInCelsius = 0;
			PressureInHectoPascals = 1000;
			RelativeHumidityInPercent = 0;
		}
		/// <summary>
		///	according to ISO international standard
		/// </summary>
		private void SetTo_ISO5011()
		{
			TemperatureInCelsius = 20;
			PressureInHectoPascals = 1013;
			RelativeHumidityInPercent = 50;
		}
		/// <summary>
		/// according to NIST ASD (for nice round vacuum wavelengths displayed in atomic spec
		///	database ... eg. 500.0000 nm)
		/// </summary>
		private void SetTo_NIST_ASD_STANDARD_AIR()
		{
			// 15 °C, 1013.25 hPa and 0 % humidity; 1013.25 equals
			// Constant.AtmosphereInHectoPascal.
			TemperatureInCelsius = 15;
			PressureInHectoPascals = 1013.25;
			RelativeHumidityInPercent = 0;
		}
	}
}
