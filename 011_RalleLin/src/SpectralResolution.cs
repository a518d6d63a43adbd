using System;
using System.Linq;
using Root = SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Class to calculate the spectral resolution of a spectrometer. Can be used with a non-uniformly sampled x-axis unit.
    /// </summary>
    public class SpectralResolution
    {
        AtmosphericEnvironment _env;
        Double _excitationWavelength;

        /// <summary>
        /// Constructor of SpectralResolution accepting a excitation wavelength for Raman spectroscopy.
        /// </summary>
        /// <param name="excitationWavelength">Excitation wavelength for Raman resolution calculations in nanometer</param>
        public SpectralResolution(Double excitationWavelength)
        {
            _env = new AtmosphericEnvironment();
            _excitationWavelength = excitationWavelength;
        }

        /// <summary>
        /// Constructor of SpectralResolution accepting a excitation wavelength for Raman spectroscopy, and an atmospheric environment.
        /// </summary>
        /// <param name="environment">The AtmosphericEnvironment to use.</param>
        /// <param name="excitationWavelength">Excitation wavelength for Raman resolution calculations in nanometer</param>
        public SpectralResolution(AtmosphericEnvironment environment, Double excitationWavelength)
        {
            _env = environment;
            _excitationWavelength = excitationWavelength;
        }

        /// <summary>
        /// Sets the temperature of the atmospheric environment.
        /// </summary>
        /// <param name="Value">The new value for temperature in Celsius.</param>
        public void SetTemperature(double Value)
        {
            this._env.TemperatureInCelsius = Value;
        }

        /// <summary>
        /// Sets the atmospheric pressure of the atmospheric environment.
        /// </summary>
        /// <param name="Value">The new value for pressure in hectoPascals.</param>
        public void SetPressure(double Value)
        {
            this._env.PressureInHectoPascals = Value;
        }

        /// <summary>
        /// Sets the relative humidity of the atmospheric environment.
        /// </summary>
        /// <param name="Value">The new value for relative humidity in percentage.</param>
        public void SetRelativeHumidity(double Value)
        {
            this._env.RelativeHumidityInPercent = Value;
        }

        /// <summary>
        /// Replaces the environmental parameters with an already defined object.
        /// </summary>
        /// <param name="environment"></param>
        public void SetEnvironment(AtmosphericEnvironment environment)
        {
            this._env = new AtmosphericEnvironment(environment);
        }

        /// <summary>
        /// Sets the excitation wavelength for Raman calculations.
        /// </summary>
        /// <param name="Value"></param>
        public void SetExcitationWavelengthRaman(Double Value)
        {
            this._excitationWavelength = Value;
        }

        /// <summary>
        /// Checks if the <see cref="Unit"/> provides a uniform resolution. That is, for all points on the X-axis, the resolution is the same.
        /// </summary>
        /// <param name="queriedUnit">The <see cref="Unit"/> to check.</param>
        public static bool HasUniformResolution(Unit queriedUnit)
        {
            // Illegal units throw here, so callers get an ArgumentException before any unit branch
            // is checked.
            if (!UnitProperties.IsLegalSpectrumXaxisUnit(queriedUnit))
            {
                throw new ArgumentException(String.Concat(queriedUnit, " is not a legal x-axis unit, cannot calculate resolution"));
            }

            // Only these four units count as uniform; every other legal x-axis unit needs a
            // position on the axis to convert a resolution.
            return (queriedUnit == Unit.wavenumbers || queriedUnit == Unit.hz || queriedUnit == Unit.THz || queriedUnit == Unit.eV);
        }

        /// <summary>
        /// Calculates the resolution in the provided <see cref="Unit"/>, using a resolution in wavenumbers.
        /// This function cannot be used for <see cref="Unit"/>'s with a non-uniform resolution such as nanometer, use <see cref="CalculateResolution(double, double, Unit)"/> instead.
        /// </summary>
        /// <param name="resolutionInWavenumbers">The resolution in wavenumbers.</param>
        /// <param name="otherUnit">The other unit for which you need the resolution.</param>
        /// <returns></returns>
        public double CalculateResolution(double resolutionInWavenumbers, Unit otherUnit)
        {
            // Guards the single-argument overload; non-uniform units must go through the overload
            // that takes an x-axis value.
            if (!HasUniformResolution(otherUnit))
            {
                throw new ArgumentException(String.Concat(otherUnit, " does not have a uniform resolution, cannot calculate resolution"));
            }

            // A fresh library math accessor is created for each call; no instance is kept on the
            // object.
            Root.LibraryMath mathAccessor = new Root.LibraryMath();

            if (otherUnit.Equals(Unit.wavenumbers))
            {
                return resolutionInWavenumbers;
            }
            if (otherUnit.Equals(Unit.THz))
            {
                return mathAccessor.ConvertResolutionInWaveNumberToTeraHertz(resolutionInWavenumbers);
            }
            if (otherUnit.Equals(Unit.eV))
            {
                return mathAccessor.ConvertResolutionInWaveNumberToElectronVolts(resolutionInWavenumbers);
            }
            if (otherUnit.Equals(Unit.hz))
            {
                // Hertz goes through the terahertz conversion, 1e12 Hz to the terahertz.
                return mathAccessor.ConvertResolutionInWaveNumberToTeraHertz(resolutionInWavenumbers) * 1e12;
            }

            // Reached only if a unit passes the uniform check yet matches none of the branches
            // above.
            throw new NotImplementedException(String.Concat("Calculation of a resolution is not implemented for the unit: ", otherUnit));
        }

        /// <summary>
        /// Calculates the resolution in the provided <see cref="Unit"/>, using a resolution in wavenumbers and the wavelength of the point of interest.
        /// </summary>
        /// <param name="resolutionInWavenumbers">The resolution in wavenumbers.</param>
        /// <param name="xAxisValue">The position in the provided unit for which you need the resolution.</param>
        /// <param name="otherUnit">The other unit for which you need the resolution.</param>
        /// <returns></returns>
        public double CalculateResolution(double resolutionInWavenumbers, double xAxisValue, Unit otherUnit)
        {
            // Uniform units ignore the x-axis value and fall back to the simpler overload.
            if (HasUniformResolution(otherUnit))
            {
                return CalculateResolution(resolutionInWavenumbers, otherUnit);
            }

            Root.LibraryMath mathAccessor = new Root.LibraryMath();

            if (otherUnit.Equals(Unit.nmAir))
            {
                // Air wavelengths use the Peck and Reeder refractive index of air, so the result
                // depends on the position given.
                return mathAccessor.ConvertResolutionInWaveNumberToNanometerAirPeckAndReeder(resolutionInWavenumbers, xAxisValue);
            }
            if (otherUnit.Equals(Unit.nmVac))
            {
                return mathAccessor.ConvertResolutionInWaveNumberToNanometerVac(resolutionInWavenumbers, xAxisValue);
            }
            if (otherUnit.Equals(Unit.ramanShiftWavenumber))
            {
                // The Raman branch uses the stored excitation wavelength instead of the x-axis
                // value.
                return mathAccessor.ConvertResolutionInWaveNumberToRamanWavenumber(resolutionInWavenumbers, _excitationWavelength);
            }

            throw new NotImplementedException(String.Concat("Calculation of a resolution is not implemented for the unit: ", otherUnit));
        }

        /// <summary>
        /// Calculates the resolution in wavenumbers, from a resolution in the given <see cref="Unit"/>,
        /// for a uniformly sampled unit (e.g. terahertz).
        /// </summary>
        /// <param name="resolution">The resolution in the <paramref name="currentUnit"/>.</param>
        /// <param name="currentUnit">The <see cref="Unit"/> of the input resolution parameter.</param>
        /// <returns></returns>
        public double CalculateResolutionInWavenumber(double resolution, Unit currentUnit)
        {

            // Only uniform units are accepted here; wavelength units must use the overload with an
            // x-axis position.
            if(HasUniformResolution(currentUnit) == false)
            {
                throw new ArgumentException("SpectralResolution.CalculateResolutionInWavenumber called with a non-uniform resolution input unit");
            } 

            if (currentUnit.Equals(Unit.wavenumbers))
            {
                return resolution;
            }
            if (currentUnit.Equals(Unit.hz) || currentUnit.Equals(Unit.THz) || currentUnit.Equals(Unit.eV) || currentUnit.Equals(Unit.ramanShiftWavenumber))
                {
                // Raman is listed here, but the uniform check above already rejects any unit
                // outside the four uniform ones.
                return new Wavenumbers().ConvertValueTo(resolution, currentUnit, _excitationWavelength);
                }

            throw new NotImplementedException(String.Concat("Calculation of a resolution is not implemented for the unit: ", currentUnit));
        }

        /// <summary>
        /// Calculates the resolution in wavenumbers, from a resolution in the given <see cref="Unit"/>,
        /// for a non-uniformly sampled unit (e.g. Nanometer-vac).
        /// </summary>
        /// <param name="resolution">The resolution in the <paramref name="currentUnit"/>.</param>
        /// <param name="xAxisValue">The position on the x-axis, needed for non-uniform units.</param>
        /// <param name="currentUnit">The <see cref="Unit"/> of the input resolution parameter.</param>
        public double CalculateResolutionInWavenumber(double resolution, double xAxisValue, Unit currentUnit)
        {
            // Unlike the uniform overload, this one takes any legal x-axis unit but converts only
            // the two wavelength units below.
            if (!UnitProperties.IsLegalSpectrumXaxisUnit(currentUnit))
            {
                throw new ArgumentException(String.Concat(currentUnit, " is not a legal x-axis unit, cannot calculate resolution"));
            }

            if (currentUnit.Equals(Unit.nmVac))
            {
                // A wavelength interval dλ in nm at λ nm spans about dλ·1e7/λ² cm⁻¹; for example
                // 0.1 nm at 1000 nm gives 0.1·1e7/1e6 = 1 cm⁻¹.
                return resolution * 1e7 / (xAxisValue * xAxisValue);
            }

            if (currentUnit.Equals(Unit.nmAir))
            {
                // The refractive index of air at this wavelength converts the air wavelength to
                // vacuum before the same 1e7/λ² scaling.
                double N = new Root.LibraryMath().GetRefractiveIndexOfAirAtAirWavelength_PeckAndReeder(xAxisValue);
                // The result has the vacuum formula times N, so air values come out slightly
                // larger than vacuum ones for the same inputs.
                return (resolution * 1e7 * N) / (xAxisValue * xAxisValue);
            }

            throw new ArgumentException("CalculateResolutionInWavenumber called with a non-wavelength unit as input parameter");
        }

        /// <summary>
        /// This function will provide a formatted version of the spectral resolution in the specified unit.
        /// The excitation wavelength specified with the constructor will be used when needed.
        /// </summary>
        /// <returns></returns>
        public String FormatResolution(double resolutionInWavenumbers, Unit otherUnit, double spectrum_XMin, double spectrum_XMax)
        {
            // Illegal units give an empty string instead of an exception, so UI callers can show
            // nothing.
            if (!UnitProperties.IsLegalSpectrumXaxisUnit(otherUnit))
            {
                return String.Empty;
            }

            String strFormattedValue;

            try
            {
                if (HasUniformResolution(otherUnit))
                {
                    float fCalculateResolutionInOtherUnit = (float)CalculateResolution(resolutionInWavenumbers, otherUnit);
                    strFormattedValue = Formatting.NumberFormat.FormatValue(fCalculateResolutionInOtherUnit, otherUnit.ToInt(), 2);
                }
                else
                {
                    // For non-uniform units the resolution differs across the spectrum, so it is
                    // evaluated at both ends of the x range.
                    float fResMin = (float)CalculateResolution(resolutionInWavenumbers, spectrum_XMin, otherUnit);
                    float fResMax = (float)CalculateResolution(resolutionInWavenumbers, spectrum_XMax, otherUnit);
                    // The ends are swapped when needed so the text always reads low to high;
                    // wavelength resolution falls as wavenumber rises.
                    if (fResMin > fResMax)
                    {
                        float temp = fResMin;
                        fResMin = fResMax;
                        fResMax = temp;
                    }
                    // Formatted as "min - max" with two decimals in the unit's own format.
                    strFormattedValue = Formatting.NumberFormat.FormatValue(fResMin, otherUnit.ToInt(), 2)
                        + " - " + Formatting.NumberFormat.FormatValue(fResMax, otherUnit.ToInt(), 2);
                }
            }
            catch (ArgumentException ex)
            {
                // Conversion failures are logged as warnings and turned into an empty string, so
                // formatting never throws these two exception types.
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, String.Concat("ArgumentException when calculating the resolution: ", ex.Message));
                return String.Empty;
            }
            catch (ConversionException ex)
            {
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, String.Concat("ConversionException when calculating the resolution: ", ex.Message));
                return String.Empty;
            }

            return strFormattedValue;
        }
    }
}
