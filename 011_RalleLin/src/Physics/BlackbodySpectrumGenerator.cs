namespace RalleLin.Physics
{
    using System;
    using System.Collections.Generic;

    using RalleLin.Data;

    /// <summary>
    /// A class implementing a generator of black body spectra.
    /// </summary>
    public class BlackbodySpectrumGenerator
    {
        /// <summary>
        /// Defines the x-axis (in arbitrary units) for the black body spectra.
        /// </summary>
        private IList<float> xData;

        /// <summary>
        /// Unit of the x axis values.
        /// </summary>
        private Unit xAxisUnit;

        /// <summary>
        /// Excitation wavelength of the spectrum in nm.
        /// </summary>
        private double excitationWavelength;

        /// <summary>
        /// Spectral resolution (in the unit defined for the x-axis) of the black body spectrum.
        /// </summary>
        private double spectralResolution;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlackbodySpectrumGenerator"/> class.
        /// </summary>
        public BlackbodySpectrumGenerator()
        {
            this.xAxisUnit = new NoUnit();
            this.spectralResolution = 1;
            this.excitationWavelength = 0;
        }

        /// <summary>
        /// Sets the x-axis of the black body spectrum generators in terms of a range and a number of data points.
        /// </summary>
        /// <param name="xMin">Lowest value in the x-axis.</param>
        /// <param name="xMax">Highest value in the x-axis.</param>
        /// <param name="numberOfDataPoints">Number of data points on the x-axis.</param>
        /// <param name="unit">Unit of the given x-axis values.</param>
        /// <param name="excitationWavelength">Excitation wavelength of spectrum.</param>
        public void SetXAxisValues(double xMin, double xMax, int numberOfDataPoints, Unit unit, double excitationWavelength)
        {
            if (numberOfDataPoints <= 0)
            {
                throw new ArgumentException("An invalid data set was given as the x-axis data to the black body spectrum generator, the number of data points was zero or negative", "numberOfDataPoints");
            }

            if (!UnitProperties.IsLegalSpectrumXaxisUnit(unit))
            {
                throw new ArgumentException("An invalid x-axis unit was given to the black body spectrum generator, the unit must be a valid spectrum x-axis unit.", "unit");
            }

            this.xData = new List<float>(numberOfDataPoints);
            for (int i = 0; i < numberOfDataPoints; ++i)
            {
                // Spaces points evenly, with both xMin and xMax included. For example, xMin 400,
                // xMax 500 and 3 points give 400, 450 and 500. With a single point the divisor is
                // zero.
                this.xData.Add((float)(xMin + ((xMax - xMin) * i) / (numberOfDataPoints - 1)));
            }

            this.xAxisUnit = unit;
            this.excitationWavelength = excitationWavelength;
        }

        /// <summary>
        /// Sets the x-axis of the black body spectrum generators in terms an explicit list of x-axis values.
        /// </summary>
        /// <param name="xAxisValues">List of x-values that should be used.</param>
        /// <param name="unit">Unit of the given x-axis values.</param>
        /// <param name="excitationWavelength">Excitation wavelength of spectrum.</param>
        public void SetXAxisValues(IList<float> xAxisValues, Unit unit, double excitationWavelength)
        {
            if (xAxisValues == null)
            {
                throw new ArgumentNullException("xAxisValues", "An invalid data set was given as the x-axis data to the black body spectrum generator, the array was null.");
            }

            if (!UnitProperties.IsLegalSpectrumXaxisUnit(unit))
            {
                throw new ArgumentException("An invalid x-axis unit was given to the black body spectrum generator, the unit must be a valid spectrum x-axis unit.", "unit");
            }

            // The list is kept by reference, not copied, so later changes to it by the caller
            // affect the generated spectra.
            this.xData = xAxisValues;
            this.xAxisUnit = unit;
            this.excitationWavelength = excitationWavelength;
        }

        /// <summary>
        /// Sets the spectral resolution of the generated spectra.
        /// </summary>
        /// <param name="resolution">Spectral resolution of generated black body spectra.</param>
        public void SetResolution(double resolution)
        {
            if (resolution < 0)
            {
                throw new ArgumentException("Cannot set the resolution to a negative value.", "resolution");
            }

            this.spectralResolution = resolution;
        }

        /// <summary>
        /// Sets the x-axis of the black body spectrum generators in terms an explicit list of x-axis values provided in a model spectrum.
        /// </summary>
        /// <param name="spectrumWithDesiredXData">Trace data suing an array x-axis data format.</param>
        public void SetXAxisValues(ISpectrum spectrumWithDesiredXData)
        {
            if (spectrumWithDesiredXData == null)
            {
                throw new ArgumentNullException("spectrumWithDesiredXData", "An invalid data set was given as the x-axis data to the black body spectrum generator, the model spectrum was null.");
            }

            // Array-format spectra give their x values directly. Other formats are rebuilt as an
            // even grid from XMin, XMax and Length.
            if (ValueFormat.Array == spectrumWithDesiredXData.xValueFormat)
            {
                this.SetXAxisValues(spectrumWithDesiredXData.X, spectrumWithDesiredXData.xAxisUnit, spectrumWithDesiredXData.ExcitationWavelengthRaman);
            }
            else
            {
                this.SetXAxisValues(spectrumWithDesiredXData.XMin, spectrumWithDesiredXData.XMax, (int)spectrumWithDesiredXData.Length, spectrumWithDesiredXData.xAxisUnit, spectrumWithDesiredXData.ExcitationWavelengthRaman);
            }
        }

        /// <summary>
        /// Sets the x-axis of the black body spectrum generators in terms an explicit list of x-axis values provided in a model spectrum.
        /// </summary>
        /// <param name="spectrumWithDesiredXData">Trace data suing an array x-axis data format.</param>
        public void SetXAxisValues(TraceDataWithArray spectrumWithDesiredXData)
        {
            if (spectrumWithDesiredXData == null)
            {
                throw new ArgumentNullException("spectrumWithDesiredXData", "An invalid data set was given as the x-axis data to the black body spectrum generator, the model spectrum was null.");
            }

            this.SetXAxisValues(spectrumWithDesiredXData.GetSpectrum());
        }

        /// <summary>
        /// Generates a black body spectrum, with the x-axis values defined earlier, and a user provided temperature.
        /// </summary>
        /// <param name="temperatureInKelvin">Temperature of black body source in units degrees Kelvin.</param>
        /// <returns>Black body spectrum.</returns>
        public TraceData_Spectrum GenerateBlackbodySpectrum(double temperatureInKelvin)
        {
            if (this.xData == null)
            {
                throw new InvalidOperationException("Cannot generate a black body spectrum before the x-axis data has been set. Please set the x-axis values first.");
            }

            // Wavelength axes are computed in vacuum nanometres. Every other legal unit is
            // computed in THz. The result is converted back to the axis unit at the end.
            if (UnitProperties.IsWavelengthUnit(this.xAxisUnit))
            {
                return this.GenerateBlackBodySpectrum_Wavelength(temperatureInKelvin);
            }

            return this.GenerateBlackBodySpectrum_Frequency(temperatureInKelvin);
        }

        private double GetX_THz(int xIndex)
        {
            // The index is an integer here, so the remainder is always zero and the value is just
            // xData at that index, converted to THz.
            double xIndexPreciseValue = xIndex;
            double remainder = xIndex - Math.Floor(xIndexPreciseValue);
            double locX = (1d - remainder) * this.xData[(int)Math.Floor(xIndexPreciseValue)] + remainder * this.xData[(int)Math.Ceiling(xIndexPreciseValue)];

            if (this.xAxisUnit == Unit.THz)
            {
                return locX;
            }
            else
            {
                return new TeraHertz().ConvertValueTo(locX, this.xAxisUnit, this.excitationWavelength);
            }
        }

        private double GetX_nm_vac(int xIndex)
        {
            // The remainder is always zero because the index is an integer, so this reads xData at
            // that index and converts it to vacuum nanometres.
            double xIndexPreciseValue = xIndex;
            double remainder = xIndex - Math.Floor(xIndexPreciseValue);
            double locX = (1d - remainder) * this.xData[(int)Math.Floor(xIndexPreciseValue)] + remainder * this.xData[(int)Math.Ceiling(xIndexPreciseValue)];

            if (this.xAxisUnit == Unit.nmVac)
            {
                return locX;
            }
            else
            {
                return new NanometersVacuum().ConvertValueTo(locX, this.xAxisUnit, this.excitationWavelength);
            }
        }

        /// <summary>
        /// Generates a black body spectrum, with the x-axis values defined earlier, and a user provided temperature.
        /// This method uses a wavelength unit to generate the spectrum.
        /// </summary>
        /// <param name="temperatureInKelvin">Temperature of black body source in units degrees Kelvin.</param>
        /// <returns>Black body spectrum.</returns>
        private TraceData_Spectrum GenerateBlackBodySpectrum_Wavelength(double temperatureInKelvin)
        {
            uint numDataPoints = (uint)this.xData.Count;

            SpectrumBase spec = new SpectrumBase(numDataPoints, true, false);

            spec.Type = SpectrumType.EmissionSpectrum;
            spec.Length = numDataPoints;
            spec.xValueFormat = ValueFormat.Array;

            // Planck's law per wavelength, in the form part1 / x^5 / (exp(part2 / x) - 1), where x
            // is in nm and part2 is the constant divided by temperature. A temperature of zero
            // makes part2 infinite.
            double part1 = 4.99248311e10;
            double part2 = 1.4387750559e+07 / temperatureInKelvin;
            for (int i = 0; i < numDataPoints; ++i)
            {
                double x = this.GetX_nm_vac(i);
                double fact1 = part1 / (x * x * x * x * x);
                double fact2 = 1d / (Math.Exp(part2 / x) - 1);
                spec.Value[i] = (float)(fact1 * fact2);
            }

            // X values are filled in a separate pass after the values. Both passes use the same
            // conversion, so each value stays paired with its x.
            for (int i = 0; i < numDataPoints; ++i)
            {
                spec.X[i] = (float)this.GetX_nm_vac(i);
            }

            // The range is built from the first and last points. XAxisRange provides the Low and
            // High values used below.
            XAxisRange range = new XAxisRange(this.GetX_nm_vac(0), this.GetX_nm_vac((int)numDataPoints - 1), new NanometersVacuum());
            spec.XMin = range.Low;
            spec.XMax = range.High;
            spec.Resolution = this.spectralResolution;

            spec.xAxisUnit = Unit.nmVac;
            spec.yAxisUnit = Unit.AU;

            // Set spectrum properties...
            this.SetupSpectrumProperties(spec, temperatureInKelvin);

            // Convert to final spectrum unit...
            if (this.xAxisUnit != Unit.nmVac)
            {
                spec.ConvertTo(this.xAxisUnit);
            }

            return TraceDataWithArray.Wrap(spec) as TraceData_Spectrum;
        }

        /// <summary>
        /// Generates a black body spectrum, with the x-axis values defined earlier, and a user provided temperature.
        /// This method uses a frequency unit to generate the spectrum.
        /// </summary>
        /// <param name="temperature_K">Temperature of black body source in units degrees Kelvin.</param>
        /// <returns>Black body spectrum.</returns>
        private TraceData_Spectrum GenerateBlackBodySpectrum_Frequency(double temperature_K)
        {
            uint numDataPoints = (uint)this.xData.Count;

            SpectrumBase spec = new SpectrumBase(numDataPoints, true, false);

            spec.Type = SpectrumType.EmissionSpectrum;
            spec.Length = numDataPoints;
            spec.xValueFormat = ValueFormat.Array;

            // Planck's law per frequency, in the form part1 * x^3 / (exp(part2 * x) - 1), where x
            // is in THz and part2 is the constant divided by temperature.
            double part1 = 6.180641435e-12;
            double part2 = 47.992369972 / temperature_K;

            for (int i = 0; i < numDataPoints; ++i)
            {
                double x = this.GetX_THz(i);
                double fact1 = part1 * (x * x * x);
                double fact2 = 1d / (Math.Exp(part2 * x) - 1);
                spec.Value[i] = (float)(fact1 * fact2);
            }

            for (int i = 0; i < numDataPoints; ++i)
            {
                spec.X[i] = (float)this.GetX_THz(i);
            }

            XAxisRange range = new XAxisRange(this.GetX_THz(0), this.GetX_THz((int)numDataPoints - 1), new TeraHertz());
            spec.xAxisUnit = range.Unit;
            spec.XMin = range.Low;
            spec.XMax = range.High;
            spec.Resolution = this.spectralResolution;
            spec.yAxisUnit = Unit.AU;

            // Set spectrum properties...
            this.SetupSpectrumProperties(spec, temperature_K);

            // Convert to final spectrum unit...
            if (this.xAxisUnit != Unit.THz)
            {
                spec.ConvertTo(this.xAxisUnit);
            }

            return TraceDataWithArray.Wrap(spec) as TraceData_Spectrum;
        }

        /// <summary>
        /// Sets various spectrum properties of the generated spectrum.
        ///  Note: The x-axis unit of the generated black body spectra is not handled in this method.
        /// </summary>
        /// <param name="spec">Spectrum to set properties for.</param>
        /// <param name="temperature_K">Temperature of black body simulated.</param>
        private void SetupSpectrumProperties(ISpectrum spec, double temperature_K)
        {
            // Setup the spectrum
            spec.Length = (uint)this.xData.Count;
            spec.Name = string.Format("Blackbody ({0:F0}K)", temperature_K);
            spec.Comment = string.Format("Blackbody ({0:F0}K)", temperature_K);

            FTSpectrum ftSpec = spec as FTSpectrum;
            if (ftSpec != null)
            {
                // FT spectra also keep their range in wavenumbers, converted here from the current
                // axis.
                XAxisRange wavenrXAxis = new Wavenumbers().ConvertValueTo(new XAxisRange(spec), double.MaxValue);
                ftSpec.XMinWavenr = wavenrXAxis.Low;
                ftSpec.XMaxWavenr = wavenrXAxis.High;
            }

            spec.UpdateYLimits();

            spec.Type = SpectrumType.EmissionSpectrum;
            spec.TimeStamp = DateTime.Now;

            // Records the ISO5011 ambient conditions on the spectrum. They are not the black-body
            // temperature.
            AtmosphericEnvironment atmosphericEnvironment = AtmosphericEnvironment.ISO5011();
            spec.Temperature = (float)atmosphericEnvironment.TemperatureInCelsius;
            spec.Pressure = (float)atmosphericEnvironment.PressureInHectoPascals;
            spec.RelativeHumidity = (float)atmosphericEnvironment.RelativeHumidityInPercent;
        }
    }
}
