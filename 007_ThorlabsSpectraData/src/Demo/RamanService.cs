/*
 * Demo helpers for Raman samples. GetDemoDataset names the sample spectra for a single-laser,
 * two-laser or unspecified setup. ReadSpectrumCSV parses a semicolon-separated file into nullable
 * (int, double) pairs, and Map2Dpoints turns those pairs into a KeyValuePair array of the same
 * length.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Thorlabs.SpectraData.Demo
{
    // example for Raman spectrometers
    public static class RamanService
    {
        /// <summary>
        /// null, true and false each select a fixed list, and the default false gives the
        /// single-laser list; a new list is returned on every call.
        /// </summary>
        public static List<string> GetDemoDataset(bool? isTwoLaser = false)
        {
            if (isTwoLaser == null)
                return new List<String>() { "Acetaminophen", "Aspirin", "TitaniumOxide", "Caffeine", "Polystyrene" };
            else if (isTwoLaser == true)
                return new List<String>() { "PolystyreneDouble", "PolystyreneDoubleLib", "PolystyreneDoubleDifference", "PolystyreneDoubleLib" };
            else
                return new List<String>() { "Measurement", "Mixture", "Difference", "Acetaminophen", "Aspirin", "TitaniumOxide", "Caffeine" };
        }

        public static List<Tuple<int?, double?>> ReadSpectrumCSV(string filename)
        {
            string[] lines;

            List<Tuple<int?, double?>> result = new List<Tuple<int?, double?>>();

            // An IOException, including a missing file, is treated as one empty line, so the
            // method returns an empty list instead of throwing.
            try
            {
                lines = File.ReadAllLines(filename);
            }
            catch (IOException)
            {
                lines = new string[] { string.Empty };
            }

            foreach (string line in lines)
            {
                string[] splitT = line.Split(';');
                // Only lines with exactly two fields are kept. For example, "532;1.25" gives (532,
                // 1.25) under the invariant culture, where the decimal separator is a dot, while a
                // two-field line that does not parse throws FormatException.
                if (splitT != null && splitT.Length == 2)
                {
                    result.Add(
                    new Tuple<int?, double?>(int.Parse(splitT[0], System.Globalization.CultureInfo.InvariantCulture),
                    double.Parse(splitT[1], System.Globalization.CultureInfo.InvariantCulture))
                    );
                }
            }

            return result;
        }

        public static KeyValuePair<int, double>[] Map2Dpoints(List<Tuple<int?, double?>> spectrum)
        {
            // The result has one slot per input entry, and slots whose int or double is null keep
            // the default (0, 0.0).
            KeyValuePair<int, double>[] result = new KeyValuePair<int, double>[spectrum.Count];
            for (int i = 0; i < spectrum.Count; i++)
            {
                if (spectrum[i].Item1 != null){
                    if (spectrum[i].Item2 != null)
                        result[i] = new KeyValuePair<int, double>(spectrum[i].Item1.Value, spectrum[i].Item2.Value);
                }
                           
            }

            return result;
        }
    }
}
