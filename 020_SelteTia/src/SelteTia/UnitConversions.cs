namespace SelteTia;

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Provides methods for changing the representation of spectrum data.
/// </summary>
/// <remarks>
/// In all other places, the wavelengths and units of the spectrum are assumed to have been converted to vacuum wavelength.
/// Although providing refraction corrections for air wavelengths, no other functions exist which would change the assumption
/// that all computations are for the vacuum.
/// </remarks>
public class UnitConversions : ILibUnitConversions
{
    #region ILibUnitConversions Members

    /// <summary>
    /// Converts the spectrum units to Milliwatts from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to Watts else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumTomW(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        // The native status code is wrapped as is and nothing here checks it, so callers must
        // inspect the returned result. normalize is forwarded unchanged.
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_mW(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the spectrum units to dBm from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to Watts else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumTodBm(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        // For scale, 1 mW is 0 dBm and 10 mW is 10 dBm. The dBm scale is logarithmic, so zero
        // power has no finite dBm value.
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_dBm(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the spectrum units to wave number from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to Wave Number else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumToWaveNumber(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        // Wavenumber is in 1/cm, the unit the single-value conversions below use.
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_WaveNumber(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the spectrum units to NanoMeters Vacuum from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to NanoMeter else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumToNanometerVac(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        // Use this to bring a spectrum back to the vacuum representation the rest of the library
        // expects after an air conversion.
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_nm_vac(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the air wavelength according to Peck and Reeder. This is only approximate and not NIST-compliant!.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    public virtual unsafe OperationResult ConvertSpectrumToNanometerAirPeckAndReeder(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        // Peck and Reeder takes no ambient conditions. For pressure, temperature and humidity, use
        // the Ciddor single-value conversions.
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_nm_air(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the spectrum units to THz from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to THz else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumToTeraHertz(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_THz(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the spectrum units to eV from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to eV else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumToElectronVolts(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_eV(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the spectrum units to RamanWaveNumber from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <param name="normalize">Is true if the normalization needs to be performed after conversion else false.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to RamanWaveNumber else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumToRamanWaveNumber(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize)
    {
        // No excitation wavelength is passed here, unlike the single-value Raman conversions.
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_Raman_WaveNumber(spectrum.Contents(), normalize));
    }

    /// <summary>
    /// Converts the spectrum units to absolute power from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to absolute power else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumToAbsolutePower(SpectrumStruct spectrum)
    {
        // Takes no normalize flag, unlike the axis conversions above. As elsewhere, failure is
        // reported only through the returned result.
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_AbsolutePower(spectrum.Contents()));
    }

    /// <summary>
    /// Converts the spectrum units to power density from the existing unit.
    /// </summary>
    /// <param name="spectrum">Spectrum to be converted.</param>
    /// <returns>
    /// Returns <see cref="l:OperationResult.SUCCESS" /> if the unit is successfully converted to power density else <see cref="l:OperationResult.FAILURE" />.
    /// </returns>
    public virtual unsafe OperationResult ConvertSpectrumToPowerDensity(SpectrumStruct spectrum)
    {
        return new OperationResult(Module1.FTS_ConvertSpectrum_To_PowerDensity(spectrum.Contents()));
    }

    /// <summary>
    /// Converts Wave Number to NanoMeter Vacuum.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in NanoMeter Vacuum for corresponding value in Wave Number.</returns>
    public virtual double ConvertWaveNumberToNanometerVac(double value)
    {
        // In vacuum, wavelength in nm corresponds to 10^7 divided by wavenumber in 1/cm, so 10000
        // 1/cm gives 1000 nm.
        double result = Module1.FTS_Convert_WaveNumber_To_nm_vac(value);
        // Keeps this instance reachable until the native call has returned, so it is not collected
        // or finalized while the call runs.
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts the air wavelength for a given wavenumber according to Peck and Reeder. This is only approximate and not NIST-compliant!.
    /// </summary>
    /// <param name="value">Wavenumber in units of 1/cm.</param>
    /// <returns>Returns the wavelength in nm for a given wavenumber in units of 1/cm. </returns>
    public virtual double ConvertWaveNumberToNanometerAirPeckAndReeder(double value)
    {
        // Air wavelengths are shorter than vacuum ones by the refractive index of air, roughly
        // 1.0003, so 1000 nm in vacuum is near 999.7 nm in air.
        double result = Module1.FTS_Convert_WaveNumber_To_nm_air_PeckAndReeder(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts the air wavelength for a given wavenumber according to Ciddor.
    /// </summary>
    /// <param name="value">Wave number, i.e., the reciprocal of the wavelength in units of 1/cm.</param>
    /// <param name="pressure">The atmospheric pressure for which the refractive index is calculated in Pa.</param>
    /// <param name="temperature">Temperature for which the refractive index is calculated in K.</param>
    /// <param name="humidity">The relative humidity for which the refractive index is calculated in %.</param>
    /// <returns>The refraction corrected air wavelength in nm for the given wavenumber in 1/cm
    /// at pressure in Pa, Temperature in K, and relative humidity in % </returns>
    public virtual double ConvertWaveNumberToNanometerAirCiddor(double value, double pressure, double temperature, double humidity)
    {
        // Pressure is in Pa, temperature in K and humidity in percent. Air at 20 °C, standard
        // pressure and 50 % humidity is passed as 101325, 293.15 and 50, not 0.5.
        double result = Module1.FTS_Convert_WaveNumber_To_nm_air(value, pressure, temperature, humidity);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts Wave Number to Tera Hertz.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Tera Hertz for corresponding value in Wave Number.</returns>
    public virtual double ConvertWaveNumberToTeraHertz(double value)
    {
        double result = Module1.FTS_Convert_WaveNumber_To_THz(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts Wave Number to Electron Volt.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Electron Volt for corresponding value in Wave Number.</returns>
    public virtual double ConvertWaveNumberToElectronVolt(double value)
    {
        double result = Module1.FTS_Convert_WaveNumber_To_eV(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts Wave Number to Raman Wave Number.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <param name="excitationWavelength">Excitation Wavelength.</param>
    /// <returns>Returns value in Raman Wave Number for corresponding value in Wave Number.</returns>
    public virtual double ConvertWaveNumberToRamanWaveNumber(double value, double excitationWavelength)
    {
        // Goes through vacuum wavelength using two virtual calls, so overriding either one changes
        // this result too. The callees keep the instance alive, so no KeepAlive is needed here.
        double wavelengthVac = ConvertWaveNumberToNanometerVac(value);
        return ConvertNanometerVacToRamanWaveNumber(wavelengthVac, excitationWavelength);
    }

    /// <summary>
    /// Converts NanoMeter Vacuum to Wave Number
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Wave Number for corresponding value in NanoMeter Vacuum.</returns>
    public virtual double ConvertNanometerVacToWaveNumber(double value)
    {
        // Inverse of ConvertWaveNumberToNanometerVac, the same reciprocal relation, so 1000 nm
        // gives 10000 1/cm.
        double result = Module1.FTS_Convert_nm_vac_To_WaveNumber(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter Vacuum to Tera Hertz.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Tera Hertz for corresponding value in NanoMeter Vacuum.</returns>
    public virtual double ConvertNanometerVacToTeraHertz(double value)
    {
        // 1550 nm in vacuum corresponds to about 193.4 THz.
        double result = Module1.FTS_Convert_nm_vac_To_THz(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter Vacuum to Electron Volt.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Electron Volt for corresponding value in NanoMeter Vacuum.</returns>
    public virtual double ConvertNanometerVacToElectronVolt(double value)
    {
        // 1550 nm corresponds to about 0.80 eV, from 1239.8 / 1550.
        double result = Module1.FTS_Convert_nm_vac_To_eV(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter Vacuum to Raman Wave Number.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <param name="excitationWavelength">Excitation Wavelength.</param>
    /// <returns>Returns value in Raman Wave Number for corresponding value in NanoMeter Vacuum.</returns>
    public virtual double ConvertNanometerVacToRamanWaveNumber(double value, double excitationWavelength)
    {
        // The excitation wavelength is passed straight to the native call without any check here.
        double result = Module1.FTS_Convert_nm_vac_To_RamanWaveNumber(value, excitationWavelength);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter Air according to Peck and Reeder to Wave Number
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Wave Number for corresponding value in NanoMeter Air.</returns>
    public virtual double ConvertNanometerAirPeckAndReederToWaveNumber(double value)
    {
        // Inverse direction of ConvertWaveNumberToNanometerAirPeckAndReeder, again with no ambient
        // conditions.
        double result = Module1.FTS_Convert_nm_air_PeckAndReeder_To_WaveNumber(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter Air according to Ciddor to Wave Number
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <param name="pressure">The atmospheric pressure for which the refractive index is calculated in Pa.</param>
    /// <param name="temperature">Temperature for which the refractive index is calculated in K.</param>
    /// <param name="humidity">The relative humidity for which the refractive index is calculated in %.</param>
    /// <returns>
    /// Returns value in Wave Number for corresponding value in NanoMeter Air.
    /// </returns>
    public virtual double ConvertNanometerAirCiddorToWaveNumber(double value, double pressure, double temperature, double humidity)
    {
        // Same units as the Ciddor conversion in the other direction: Pa, K and percent relative
        // humidity.
        double result = Module1.FTS_Convert_nm_air_To_WaveNumber(value, pressure, temperature, humidity);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter According to Peck and Reeder Air to Tera Hertz.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Tera Hertz for corresponding value in NanoMeter Air.</returns>
    public virtual double ConvertNanometerAirPeckAndReederToTeraHertz(double value)
    {
        double result = Module1.FTS_Convert_nm_air_PeckAndReeder_To_THz(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter Air to Electron Volt.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <returns>Returns value in Electron Volt for corresponding value in NanoMeter Air.</returns>
    public virtual double ConvertNanometerAirPeckAndReederToElectronVolt(double value)
    {
        double result = Module1.FTS_Convert_nm_air_PeckAndReeder_To_eV(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts NanoMeter Air to Wave Number
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <param name="pressure">The atmospheric pressure for which the refractive index is calculated in Pa.</param>
    /// <param name="temperature">Temperature for which the refractive index is calculated in K.</param>
    /// <param name="humidity">The relative humidity for which the refractive index is calculated in %.</param>
    /// <returns>Returns value in Wave Number for corresponding value in NanoMeter Air.</returns>
    public virtual double ConvertNanometerAirToWaveNumber(double value, double pressure, double temperature, double humidity)
    {
        return ConvertNanometerAirCiddorToWaveNumber(value, pressure, temperature, humidity);
    }

    /// <summary>
    /// Converts Tera Hertz to Wave Number.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    public virtual double ConvertTeraHertzToWaveNumber(double value)
    {
        // 1 THz corresponds to about 33.36 1/cm.
        double result = Module1.FTS_Convert_THz_To_WaveNumber(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts Electron Volt to Wave Number.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    public virtual double ConvertElectronVoltToWaveNumber(double value)
    {
        // 1 eV corresponds to about 8065.5 1/cm.
        double result = Module1.FTS_Convert_eV_To_WaveNumber(value);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Converts Raman Wave Number to Wave Number.
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <param name="excitationWavelength">Excitation Wavelength.</param>
    /// <returns>Returns value in Wave Number for corresponding value in Raman Wave Number.</returns>
    public virtual double ConvertRamanWaveNumberToWaveNumber(double value, double excitationWavelength)
    {
        // Inverse path of ConvertWaveNumberToRamanWaveNumber, again via vacuum wavelength through
        // virtual calls, so overrides of either callee affect it.
        double wavelengthVac = ConvertRamanWaveNumberToNanometerVac(value, excitationWavelength);
        return ConvertNanometerVacToWaveNumber(wavelengthVac);
    }

    /// <summary>
    /// Converts Raman Wave Number to NanoMeter Vacuum
    /// </summary>
    /// <param name="value">Maximum value of the range.</param>
    /// <param name="excitationWavelength">Excitation Wavelength.</param>
    /// <returns>Returns value in NanoMeter Vacuum for corresponding value in Raman Wave Number.</returns>
    public virtual double ConvertRamanWaveNumberToNanometerVac(double value, double excitationWavelength)
    {
        double result = Module1.FTS_Convert_RamanWaveNumber_To_nm_vac(value, excitationWavelength);
        GC.KeepAlive(this);
        return result;
    }

    #endregion
}
