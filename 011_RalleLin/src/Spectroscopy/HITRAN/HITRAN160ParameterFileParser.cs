/*
 * Parses one fixed-width HITRAN line record into a HITRANSpectrumLine by cutting fields at fixed
 * character offsets and parsing each with the invariant culture.
 */
using System;

using System.Globalization;

namespace RalleLin.Spectroscopy.HITRAN
{
    internal sealed class HITRAN160ParameterFileParser
    {
        private const NumberStyles NumberStyle = NumberStyles.Float;

        public static HITRANSpectrumLine ParseLine(string lineStr)
        {
            HITRANSpectrumLine resultLine = new HITRANSpectrumLine();
            // The invariant culture keeps '.' as the decimal separator under any locale.
            NumberFormatInfo numberFormat = CultureInfo.InvariantCulture.NumberFormat;

            // Field offsets: molecule 0-1, isotopologue 2, wavenumber 3-14, strength 15-24.
            // Characters 25-34 are skipped. Then come the half widths at 35 and 40, lower energy
            // at 45, coefficient at 55 and shift at 59-66, so a line shorter than 67 characters
            // throws ArgumentOutOfRangeException.
            string moleculeStr = lineStr.Substring(0, 2);
            string isoTopologueStr = lineStr.Substring(2, 1);
            string wavenumberStr = lineStr.Substring(3, 12);
            string lineStreangeStr = lineStr.Substring(3 + 12, 10);
            string airBroadendedHalfWidth = lineStr.Substring(3 + 12 + 10 + 10, 5);
            string selfBroadendedHalfWidth = lineStr.Substring(3 + 12 + 10 + 10 + 5, 5);
            string lowerEnergyLevelStateStr = lineStr.Substring(3 + 12 + 10 + 10 + 5 + 5, 10);
            string airBroadeningCoefficientStr = lineStr.Substring(3 + 12 + 10 + 10 + 5 + 5 + 10, 4);
            string airPressureShiftStr = lineStr.Substring(3 + 12 + 10 + 10 + 5 + 5 + 10 + 4, 8);

            // Float style allows padding spaces, a sign and an exponent, so " 1.5E-20" parses,
            // while a blank or malformed field throws FormatException.
            resultLine.MoleculeNumber = UInt32.Parse(moleculeStr, NumberStyle, numberFormat);
            resultLine.IsotopologueNumber = UInt32.Parse(isoTopologueStr, NumberStyle, numberFormat);
            resultLine.Wavenumber = Double.Parse(wavenumberStr, NumberStyle, numberFormat);
            resultLine.LineStrength = Double.Parse(lineStreangeStr, NumberStyle, numberFormat);
            resultLine.AirBroadenedHalfWidth = Double.Parse(airBroadendedHalfWidth, NumberStyle, numberFormat);
            resultLine.SelfBroadenedHalfWidth = Double.Parse(selfBroadendedHalfWidth, NumberStyle, numberFormat);
            resultLine.LowerEnergyLevel = Double.Parse(lowerEnergyLevelStateStr, NumberStyle, numberFormat);
            resultLine.AirBroadeningCoefficient = Double.Parse(airBroadeningCoefficientStr, NumberStyle, numberFormat);
            resultLine.AirBroadenedPressureShift = Double.Parse(airPressureShiftStr, NumberStyle, numberFormat);

            return resultLine;
        }
    }
}
