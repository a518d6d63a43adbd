/*
 * Spectrum x-axis units for wavenumbers, vacuum and air nanometres, terahertz, hertz, Raman shift
 * and electron-volts. Wavenumbers acts as the hub: most units turn a value into cm⁻¹ through
 * Wavenumbers, then into themselves with a UnitConvertor routine. ElectronVolts alone reads
 * nanometres directly. Whole spectra go to a UnitConvertor routine together with whether the y
 * unit, rebuilt from the spectrum's integer code, is normalized. Functions get an input filter
 * mapping the new x back to the old input unit, then UpdateXAxisRange, which still needs the old
 * InputUnit, and only then a new input label.
 */
using System;
using DortaTo;
using SelteTia;
using RalleLin.MathFunctions;

namespace RalleLin
{
    /// <summary>
    /// A Wavenumbers represents a wavenumber unit
    /// </summary>
    /// 
    /// <seealso cref="SpectrumXAxisUnit" />
    public class Wavenumbers : SpectrumXAxisUnit
    {
        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.wavenumbers;
        }

        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            // Each accepted source has its own routine; a source with no branch here throws
            // ConversionException.
            if (previousUnit == eV)
            {
                return UnitConvertor.ConvertElectronVoltToWaveNumber(value);
            } else if (previousUnit == nmAir)
            {
                return UnitConvertor.ConvertNanometerAirPeckAndReederToWaveNumber(value);
            }
            else if (previousUnit == nmVac)
            {
                return UnitConvertor.ConvertNanometerVacToWaveNumber(value);
            }
            else if (previousUnit == THz)
            {
                return UnitConvertor.ConvertTeraHertzToWaveNumber(value);
            }
            else if (previousUnit == hz)
            {
                // Hertz is scaled to terahertz first: 3e12 Hz becomes 3 THz and then about 100.07
                // cm⁻¹.
                return UnitConvertor.ConvertTeraHertzToWaveNumber(value * HZ_TO_THZ);

            }
            else if (previousUnit == ramanShiftWavenumber)
            {
                // Only this source reads the excitation wavelength passed in.
                return UnitConvertor.ConvertRamanWaveNumberToWaveNumber(value, excitationWavelength);
            }
            else
            {
                throw new ConversionException(this, previousUnit);
            }
        }

        public override double ConvertValueTo(double value, Unit previousUnit, AtmosphericEnvironment environment, double excitationWavelength)
        {
            if (previousUnit.Equals(this) || IsNoUnit(previousUnit))
            {
                return value;
            }

            if (previousUnit == nmAir)
            {
                // Air nanometres here use the Ciddor routine with pressure, temperature and
                // humidity from the environment, while the three-argument path uses the Peck and
                // Reeder routine without them.
                return UnitConvertor.ConvertNanometerAirCiddorToWaveNumber(value, environment.PressureInHectoPascals, environment.TemperatureInCelsius, environment.RelativeHumidityInPercent);
            }

            return ConvertValueTo(value, previousUnit, excitationWavelength);
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.XAxisUnit == this)
            {
                return;
            }

            // The y unit is rebuilt from its integer code so the library can be told whether the
            // values are normalized.
            var yAxisUnit = Create(spectrum.YAxisUnit);
            var normalized = UnitProperties.IsNormalizedUnit(yAxisUnit);

            if (UnitConvertor.ConvertSpectrumToWaveNumber(spectrum, normalized).Failure)
            {
                throw new ConversionException(this, spectrum);
            }
        }

        /// <inheritdoc />
        public override void ConvertFunctionTo(IFunction function)
        {
            if(this.Equals(function.InputUnit))
            {
                // nothing to do
                return;
            }

            if(THz == function.InputUnit)
            {
                // The filter turns the new x in cm⁻¹ into the old input: 20000 cm⁻¹ becomes about
                // 599.6 THz.
                function.function.InputFilter = new Multiplication(
                    new X(),
                    new Scalar(WAVENUMBER_TO_THZ)
                );
            }
            else if (eV == function.InputUnit)
            {
                // 20000 cm⁻¹ × 1.2398e-4 gives about 2.48 eV.
                function.function.InputFilter = new Multiplication(
                    new X(),
                    new Scalar(WAVENUMBER_TO_EV)
                );
            }
            else if (nmVac == function.InputUnit || nmAir == function.InputUnit)
            {
                // Air and vacuum nanometres get the same reciprocal, 1e7 / x, so 20000 cm⁻¹
                // becomes 500 nm.
                function.function.InputFilter = new Division(
                    new Scalar(1e7),
                    new X()
                );
            }
            else
            {
                // Hertz and Raman shift inputs have no branch here and throw.
                throw new ConversionException(this, function);
            }

            UpdateXAxisRange(function);
            function.InputUnit = this;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "cm⁻¹";
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Wavenumbers";
        }
    }

    /// <inheritdoc />
    public class NanometersVacuum : SpectrumWavelengthUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            // Two steps through wavenumbers: a THz value of 599.6 becomes about 20000 cm⁻¹ and
            // then 500 nm.
            var waveNumber = new Wavenumbers().ConvertValueTo(value, previousUnit, excitationWavelength);
            return UnitConvertor.ConvertWaveNumberToNanometerVac(waveNumber);
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.XAxisUnit == this)
            {
                return;
            }

            var yAxisUnit = Create(spectrum.YAxisUnit);
            var normalized = UnitProperties.IsNormalizedUnit(yAxisUnit);

            // Resizes to the current length, asking for a phase array only when one is already
            // allocated, before the library changes the points.
            spectrum.Resize(spectrum.Length, true, spectrum.AllocatedPhaseArray != 0);

            if (UnitConvertor.ConvertSpectrumToNanometerVac(spectrum, normalized).Failure)
            {
                throw new ConversionException(this, spectrum);
            }
        }
        /// <inheritdoc />
        public override int ToInt()
        {
            return nmVac;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "nm (vac)";
        }
        /// <inheritdoc />
        public override string ToStringWithoutPrefix()
        {
            return "m (vac)";
        }
    }

    /// <inheritdoc />
    public class NanometersAir : SpectrumWavelengthUnit
    {
        /// <summary>
        /// Without an environment, air wavelengths come from the Peck and Reeder routine; the
        /// override below uses the Ciddor routine instead.
        /// </summary>
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            var waveNumber = new Wavenumbers().ConvertValueTo(value, previousUnit, excitationWavelength);
            return UnitConvertor.ConvertWaveNumberToNanometerAirPeckAndReeder(waveNumber);
        }

        public override double ConvertValueTo(double value, Unit previousUnit, AtmosphericEnvironment environment, double excitationWavelength)
        {
            if (previousUnit.Equals(this) || IsNoUnit(previousUnit))
            {
                return value;
            }

            // The source reaches wavenumbers without the environment; only the final step to air
            // nanometres reads pressure, temperature and humidity.
            var waveNumber = new Wavenumbers().ConvertValueTo(value, previousUnit, excitationWavelength);
            return UnitConvertor.ConvertWaveNumberToNanometerAirCiddor(waveNumber, environment.PressureInHectoPascals, environment.TemperatureInCelsius, environment.RelativeHumidityInPercent);
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.XAxisUnit == this)
            {
                return;
            }

            var yAxisUnit = Create(spectrum.YAxisUnit);
            var normalized = UnitProperties.IsNormalizedUnit(yAxisUnit);

            //ensure that the number of spectral data points is correct after conversion
            spectrum.Resize(spectrum.Length, true, spectrum.AllocatedPhaseArray != 0);

            // Spectra are converted with the Peck and Reeder routine and take no environment.
            if (UnitConvertor.ConvertSpectrumToNanometerAirPeckAndReeder(spectrum, normalized).Failure)
            {
                throw new ConversionException(this, spectrum);
            }
        }
        /// <inheritdoc />
        public override int ToInt()
        {
            return nmAir;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "nm (air)";
        }

        /// <inheritdoc />
        public override string ToStringWithoutPrefix()
        {
            return "m (air)";
        }
    }

    /// <inheritdoc />
    public class TeraHertz : SpectrumXAxisUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            var waveNumber = new Wavenumbers().ConvertValueTo(value, previousUnit, excitationWavelength);
            return UnitConvertor.ConvertWaveNumberToTeraHertz(waveNumber);
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.XAxisUnit == this)
            {
                return;
            }

            var yAxisUnit = Create(spectrum.YAxisUnit);
            var normalized = UnitProperties.IsNormalizedUnit(yAxisUnit);

            if (UnitConvertor.ConvertSpectrumToTeraHertz(spectrum, normalized).Failure)
            {
                throw new ConversionException(this, spectrum);
            }
        }

        /// <inheritdoc />
        public override void ConvertFunctionTo(IFunction function)
        {
            if (this.Equals(function.InputUnit))
            {
                // nothing to do
                return;
            }

            if (function.InputUnit == wavenumbers)
            {
                // Dividing by 0.0299792458 maps THz back to cm⁻¹: 599.6 THz becomes about 20000
                // cm⁻¹.
                function.function.InputFilter = new Division(
                    new X(),
                    new Scalar(WAVENUMBER_TO_THZ)
                );


            }
            else if (function.InputUnit == eV)
            {
                // The divisor is THz per eV, about 241.8, so 599.6 THz becomes about 2.48 eV.
                function.function.InputFilter = new Division(
                    new X(),
                    new Scalar(WAVENUMBER_TO_THZ / WAVENUMBER_TO_EV)
                );
            }
            else if (function.InputUnit == nmVac || function.InputUnit == nmAir)
            {
                // 1e7 × 0.0299792458 ≈ 299792 divided by the frequency gives nanometres: 599.6 THz
                // becomes about 500 nm.
                function.function.InputFilter = new Division(
                    new Scalar(1e7 * WAVENUMBER_TO_THZ),
                    new X()
                );
            }
            else
            {
                throw new ConversionException(this, function);
            }

            UpdateXAxisRange(function);
            function.InputUnit = this;
        }

        /// <inheritdoc />
        public override bool CanUseSIPrefix()
        {
            return true;
        }

        /// <inheritdoc />
        public override int PrefixOrder()
        {
            // 12 pairs with the "THz" label and its unprefixed form "Hz" returned below.
            return 12;
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.THz;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "THz";
        }

        /// <inheritdoc />
        public override string ToStringWithoutPrefix()
        {
            return "Hz";
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Frequency";
        }
    }

    /// <summary>
    /// Raman shift relative to the excitation wavelength, reached from other units through absolute
    /// wavenumbers.
    /// </summary>
    public class RamanWavenumber : SpectrumXAxisUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            var waveNumber = new Wavenumbers().ConvertValueTo(value, previousUnit, excitationWavelength);
            // The excitation wavelength is needed for the final step from absolute wavenumbers to
            // the shift.
            return UnitConvertor.ConvertWaveNumberToRamanWaveNumber(waveNumber, excitationWavelength);
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.XAxisUnit == this)
            {
                return;
            }

            var yAxisUnit = Create(spectrum.YAxisUnit);
            var normalized = UnitProperties.IsNormalizedUnit(yAxisUnit);

            if (UnitConvertor.ConvertSpectrumToRamanWaveNumber(spectrum, normalized).Failure)
            {
                throw new ConversionException(this, spectrum);
            }
        }

        /// <inheritdoc />
        public override void ConvertFunctionTo(IFunction function)
        {
            // Inputs in either wavenumber unit are left unchanged, filter and input label
            // included.
            if (function.InputUnit == wavenumbers || function.InputUnit == ramanShiftWavenumber)
            {
                return;
            }

            if (nmVac == function.InputUnit || nmAir == function.InputUnit)
            {
                // The filter gives nanometres from an x in cm⁻¹ with 1e7 / x; the range is then
                // converted from nanometres using the function's excitation wavelength.
                function.function.InputFilter = new Division(
                    new Scalar(1e7),
                    new X()
                );
            }
            else
            {
                throw new ConversionException(this, function);
            }

            UpdateXAxisRange(function);
            function.InputUnit = this;
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.ramanShiftWavenumber;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "cm⁻¹ (Raman shift)";
        }

        /// <inheritdoc />
        public override string ToStringWithoutPrefix()
        {
            // Same text as ToString, since the label carries no prefix to strip.
            return "cm⁻¹ (Raman shift)";
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Wavenumbers";
        }
    }

    /// <inheritdoc />
    public class Hertz : SpectrumXAxisUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            var newValue = new Wavenumbers().ConvertValueTo(value, previousUnit, excitationWavelength);
            // The value goes through wavenumbers and terahertz, then is scaled by 1e12: 20000 cm⁻¹
            // becomes about 599.6 THz and 5.996e14 Hz.
            return UnitConvertor.ConvertWaveNumberToTeraHertz(newValue) * THZ_TO_HZ;
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.XAxisUnit == this)
            {
                return;
            }

            var yAxisUnit = Create(spectrum.YAxisUnit);
            var normalized = UnitProperties.IsNormalizedUnit(yAxisUnit);

            // The library converts to THz only, so its x axis is then scaled by 1e12 to Hz.
            if (UnitConvertor.ConvertSpectrumToTeraHertz(spectrum, normalized).Failure)
            {
                throw new ConversionException(this, spectrum);
            }
            // Explicit x values exist only when XAxisValuesInArray is set; the limits are scaled
            // in every case.
            if (spectrum.XAxisValuesInArray)
            {
                for (int index = 0; index < spectrum.X.Count; ++index)
                {
                    // The product is narrowed to float, which keeps about seven significant digits
                    // of values near 1e14.
                    spectrum.X[index] = (float)(spectrum.X[index] * THZ_TO_HZ);
                }
            }
            spectrum.x_min = (float)(spectrum.x_min * THZ_TO_HZ);
            spectrum.x_max = (float)(spectrum.x_max * THZ_TO_HZ);
            // The label is set here so that it matches the values after the scaling.
            spectrum.XAxisUnit = ToInt();
        }

        /// <inheritdoc />
        public override void ConvertFunctionTo(IFunction function)
        {
            if (this.Equals(function.InputUnit))
            {
                // nothing to do
                return;
            }

            // Only terahertz inputs are accepted; x / 1e12 turns 5e14 Hz into 500 THz for the old
            // expression.
            if (function.InputUnit == THz)
            {
                function.function.InputFilter = new Division(
                    new X(),
                    new Scalar(THZ_TO_HZ)
                );
            }
            else
            {
                throw new ConversionException(this, function);
            }

            UpdateXAxisRange(function);
            function.InputUnit = this;
        }

        /// <inheritdoc />
        public override bool CanUseSIPrefix()
        {
            return true;
        }

        /// <inheritdoc />
        public override int PrefixOrder()
        {
            return 0;
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return Unit.hz;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "Hz";
        }

        /// <inheritdoc />
        public override string ToStringWithoutPrefix()
        {
            return "Hz";
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Frequency";
        }
    }

    /// <inheritdoc />
    public class ElectronVolts : SpectrumXAxisUnit
    {
        protected override double ConvertValueToImpl(double value, Unit previousUnit, double excitationWavelength)
        {
            // Nanometres convert straight to eV, air through the Peck and Reeder routine; every
            // other source goes through wavenumbers.
            if (previousUnit == nmAir)
            {
                return UnitConvertor.ConvertNanometerAirPeckAndReederToElectronVolt(value);
            }
            if (previousUnit == nmVac)
            {
                return UnitConvertor.ConvertNanometerVacToElectronVolt(value);
            } 
            else
            {
                var waveNumber = new Wavenumbers().ConvertValueTo(value, previousUnit, excitationWavelength);
                return UnitConvertor.ConvertWaveNumberToElectronVolt(waveNumber);
            }
        }

        protected override void ConvertSpectrumTo(SpectrumStruct spectrum)
        {
            if (spectrum.XAxisUnit == this)
            {
                return;
            }

            var yAxisUnit = Create(spectrum.YAxisUnit);
            var normalized = UnitProperties.IsNormalizedUnit(yAxisUnit);

            if (UnitConvertor.ConvertSpectrumToElectronVolts(spectrum, normalized).Failure)
            {
                throw new ConversionException(this, spectrum);
            }
        }

        /// <inheritdoc />
        public override void ConvertFunctionTo(IFunction function)
        {
            if(this.Equals(function.InputUnit))
            {
                return;
            }

            if (THz == function.InputUnit)
            {
                // The divisor is eV per THz, about 0.004136, so 2.48 eV becomes about 599.6 THz.
                function.function.InputFilter = new Division(
                    new X(),
                    new Scalar(WAVENUMBER_TO_EV / WAVENUMBER_TO_THZ)
                );
            }
            else if (wavenumbers == function.InputUnit)
            {
                // 2.48 eV / 1.2398e-4 gives about 20000 cm⁻¹.
                function.function.InputFilter = new Division(
                    new X(),
                    new Scalar(WAVENUMBER_TO_EV)
                );
            }
            else if (nmVac == function.InputUnit || nmAir == function.InputUnit)
            {
                // 1e7 × 1.2398e-4 ≈ 1239.8 divided by the energy gives nanometres: 2.48 eV becomes
                // about 500 nm.
                function.function.InputFilter = new Division(
                    new Scalar(1e7 * WAVENUMBER_TO_EV),
                    new X()
                );
            }
            else
            {
                throw new ConversionException(this, function);
            }

            UpdateXAxisRange(function);
            function.InputUnit = this;
        }

        /// <inheritdoc />
        public override bool CanUseSIPrefix()
        {
            return true;
        }

        /// <inheritdoc />
        public override int PrefixOrder()
        {
            return 0;
        }

        /// <inheritdoc />
        public override int ToInt()
        {
            return eV;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return "eV";
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Photon Energy";
        }
    }
}
