/*
 * Scores how well two equal-length spectra match in shape. Each spectrum is centred on its mean,
 * and three dot products give the squared Pearson correlation r², which is returned as 1 − r². A
 * score of 0 means a perfect linear match, rising or falling, and 1 means no linear relation. The
 * class holds no state, so calls can be made in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.Spectroscopy;
using SelteTia;

namespace FTSUserInterface.Dialogs.Spectroscopy.LineSearch
{
    static class LineSearchModel
    {
        /// <summary>
        /// The arguments are interchangeable, because the formula is symmetric. Example: [1,2,3]
        /// and [2,4,6] centre to [-1,0,1] and [-2,0,2], giving dotAB=4, dotaA=2 and dotbB=8, so the
        /// result is 1 − 16/16 = 0.
        /// </summary>
        public static double CorrelationSearch(SpectrumBase librarySpectrum, SpectrumBase unknownSpectrum)
        {
            // Dot compares counts again, but this check fails earlier with a message about spectra
            // rather than vectors.
            if (librarySpectrum.Length != unknownSpectrum.Length)
            {
                throw new ArgumentException("Cannot calculate the correlation between two spectra with different lengths.");
            }

            var a = SubtractMean(librarySpectrum);
            var b = SubtractMean(unknownSpectrum);
            double dotAB = Dot(a, b);
            double dotaA = Dot(a, a);
            double dotbB = Dot(b, b);
            // If either spectrum is flat, its centred dot product is 0 and the double division
            // gives NaN rather than throwing.
            var result = 1 - dotAB * dotAB / (dotaA * dotbB);
            return result;
        }

        private static double Dot(IList<double> a, IList<double> b)
        {
            if (a.Count != b.Count)
            {
                throw new ArgumentException("Cannot calculate the dot product between two vectors of different sizes.");
            }

            double sum = 0.0;

            for (int i = 0; i < a.Count; i++)
            {
                sum += a[i] * b[i];
            }

            return sum;
        }

        private static IList<double> SubtractMean(SpectrumBase spectrum)
        {
            double mean = CalculateMean(spectrum);

            // Length is cast to int, and each float sample is widened to double before the mean is
            // subtracted.
            int count = (int)spectrum.Length;
            List<double> result = new List<double>(count);
            IList<float> spectrumData = spectrum.Value;

            for (int i = 0; i < count; i++)
            {
                result.Add(spectrumData[i] - mean);
            }

            return result;
        }

        private static double CalculateMean(ISpectrum spectrum)
        {
            return new LibraryMath().CalculateMean(spectrum.Value);
        }
    }
}
