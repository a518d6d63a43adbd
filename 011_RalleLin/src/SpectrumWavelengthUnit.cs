/*
 * Shared function conversion for wavelength x axes, mapping a function defined over frequency,
 * photon energy or wavenumbers onto nanometres. It installs an input filter that turns each new
 * wavelength x back into the old input quantity. It then converts the x range and relabels the
 * input.
 */
using DortaTo;
using RalleLin.MathFunctions;

namespace RalleLin
{
    /// <summary>
    /// A SpectrumWavelength represents any wavelength unit used in X-Axis of a spectrum
    /// </summary>
    /// 
    /// <seealso cref="SpectrumWavelengthUnit" />
    public abstract class SpectrumWavelengthUnit : SpectrumXAxisUnit
    {
        /// <inheritdoc />
        public override void ConvertFunctionTo(IFunction function)
        {
            // A function already over either nanometre unit is left as it is, input label
            // included, so air and vacuum are not converted into each other here.
            if (function.InputUnit == Unit.nmAir || function.InputUnit == Unit.nmVac)
            {
                return;
            }

            if (function.InputUnit == Unit.THz)
            {
                // 1e7 / x gives cm⁻¹ for x in nm, and the factor then gives THz: 500 nm yields
                // 20000 cm⁻¹ and about 599.6 THz.
                function.function.InputFilter = new Division(
                    new Scalar(1e7 * WAVENUMBER_TO_THZ),
                    new X()
                ); 
            }
            else if (function.InputUnit == Unit.eV)
            {
                function.function.InputFilter = new Division(
                    new Scalar(1e7 * WAVENUMBER_TO_EV),
                    new X()
                );
            }
            else if(function.InputUnit == Unit.wavenumbers)
            {
                function.function.InputFilter = new Division(
                    new Scalar(1e7),
                    new X()
                );

            } else {
                throw new ConversionException(this, function);

            }

            // Must run before InputUnit is replaced, since it reads the old input unit as the
            // source of the range conversion.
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
            return -9;
        }

        /// <inheritdoc />
        public override string Description()
        {
            return "Wavelength";
        }

    }
}
