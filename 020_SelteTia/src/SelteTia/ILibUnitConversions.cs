/*
 * Converts spectra and single values between spectroscopic units. Whole-spectrum conversions take
 * a SpectrumStruct and return a result code. Scalar conversions map wavenumber to and from vacuum
 * nanometres, air nanometres, terahertz, electronvolts and Raman shift, each returning a double.
 */
using System;
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface ILibUnitConversions
    {
        /// <summary>
        /// Each of these eight takes a normalize flag marshalled as one byte; the two power
        /// conversions below take no flag.
        /// </summary>
        OperationResult ConvertSpectrumTomW(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumTodBm(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumToWaveNumber(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumToNanometerVac(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumToNanometerAirPeckAndReeder(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumToTeraHertz(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumToElectronVolts(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumToRamanWaveNumber(SpectrumStruct spectrum, [MarshalAs(UnmanagedType.U1)] bool normalize);
        OperationResult ConvertSpectrumToAbsolutePower(SpectrumStruct spectrum);
        OperationResult ConvertSpectrumToPowerDensity(SpectrumStruct spectrum);

        /// <summary>
        /// The Peck and Reeder air conversions need only the value, while Ciddor also takes
        /// pressure, temperature and humidity.
        /// </summary>
        double ConvertWaveNumberToNanometerVac(double value);
        double ConvertWaveNumberToNanometerAirPeckAndReeder(double value);
        double ConvertWaveNumberToNanometerAirCiddor(double value, double pressure, double temperature, double humidity);
        double ConvertWaveNumberToTeraHertz(double value);
        double ConvertWaveNumberToElectronVolt(double value);
        /// <summary>
        /// Raman conversions take an excitationWavelength, because a Raman shift is measured from
        /// the excitation line.
        /// </summary>
        double ConvertWaveNumberToRamanWaveNumber(double value, double excitationWavelength);

        double ConvertNanometerVacToWaveNumber(double value);
        double ConvertNanometerVacToTeraHertz(double value);
        double ConvertNanometerVacToElectronVolt(double value);
        double ConvertNanometerVacToRamanWaveNumber(double value, double excitationWavelength);

        double ConvertNanometerAirPeckAndReederToWaveNumber(double value);
        double ConvertNanometerAirCiddorToWaveNumber(double value, double pressure, double temperature, double humidity);
        double ConvertNanometerAirPeckAndReederToTeraHertz(double value);
        double ConvertNanometerAirPeckAndReederToElectronVolt(double value);
        /// <summary>
        /// Using this member compiles with a warning that points to the Peck and Reeder method,
        /// which takes no pressure, temperature or humidity arguments.
        /// </summary>
        [Obsolete("Use ConvertNanometerAirPeckAndReederToWaveNumber instead")]
        double ConvertNanometerAirToWaveNumber(double value, double pressure, double temperature, double humidity);

        double ConvertTeraHertzToWaveNumber(double value);
        double ConvertElectronVoltToWaveNumber(double value);
        double ConvertRamanWaveNumberToWaveNumber(double value, double excitationWavelength);
        double ConvertRamanWaveNumberToNanometerVac(double value, double excitationWavelength);
    }
}
