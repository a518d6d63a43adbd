/*
 * Statistics helpers for spectra: squared correlation, mean, median, population and sample
 * standard deviation, mean subtraction, z-score normalisation and its inverse, deviation
 * filtering, unit-length scaling and a Gaussian kernel. Optional average or sigma arguments treat
 * 0 as "compute it", so a real mean or sigma of exactly 0 is recomputed. Several methods return
 * lazy LINQ sequences that are re-evaluated on every enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static System.Math;

namespace Thorlabs.CodedAperture.Helpers
{
  public static class StatsUtilities
  {
    /// <summary>
    /// Returns the squared uncentred correlation, with no mean subtraction, in the range 0 to 1.
    /// For x=[1,2] and y=[2,4]: XY=10, X2=5 and Y2=20, giving 100/100=1. An all-zero vector gives
    /// 0/0, which is NaN.
    /// </summary>
    public static double CorrelationCoefficient(double[] measuredSampleSpectra, double[] trainingSpectrum)
    {
      if (measuredSampleSpectra == null || trainingSpectrum == null || measuredSampleSpectra.Length != trainingSpectrum.Length || measuredSampleSpectra.Length == 0) {
        throw new ArgumentException("Null or non-matching vestors provided for Correlation Analysis");
      }

      double sum_XY = 0.0;
      double sum_X_2 = 0.0;
      double sum_Y_2 = 0.0;

      for (int i = 0; i < trainingSpectrum.Length; i++) {
        sum_XY += (measuredSampleSpectra[i] * trainingSpectrum[i]);
        sum_X_2 += (measuredSampleSpectra[i] * measuredSampleSpectra[i]);
        sum_Y_2 += (trainingSpectrum[i] * trainingSpectrum[i]);
      }

      return ((sum_XY * sum_XY) / (sum_X_2 * sum_Y_2));
    }
    public static double Average<T>(IEnumerable<T> series) where T : struct
    {
      double sum = 0.0;
      int n = 0;
      foreach (T value in series) {
        sum += Convert.ToDouble(value);
        n++;
      }
      if (n == 0) {
        throw new ArgumentOutOfRangeException("Attempt to calculate Mean value of an empty sequence");
      }
      return (sum / n);
    }
    /// <summary>
    /// Sorts a clone, so the caller's array keeps its order.
    /// </summary>
    public static double Median<T>(T[] series) where T : struct
    {
      if (series == null) {
        throw new ArgumentNullException("series");
      }
      int length = series.Length;
      switch (length) {
        case 0: {
          throw new ArgumentOutOfRangeException("series");
        }
        case 1: {
          return Convert.ToDouble(series[0]);
        }
        case 2: {
          return Average(series);
        }
        default: {
          T[] sortedSeries = (series.Clone() as T[]);
          Array.Sort(sortedSeries);

          // For an even length the two middle values are averaged: sorted [1,3,5,9] gives
          // (3+5)/2=4.
          if ((length % 2) == 0) {
            int median1 = length / 2 - 1;
            int median2 = length / 2;
            return ((Convert.ToDouble(sortedSeries[median1]) + Convert.ToDouble(sortedSeries[median2])) / 2.0);
          }
          else {
            // For an odd length this is the middle index, for example 2 when the length is 5.
            int median = (int)Math.Floor((double)length / 2);
            return Convert.ToDouble(sortedSeries[median]);
          }
        }
      }
    }
    /// <summary>
    /// Population deviation, dividing by n. Without an average the series is enumerated twice. For
    /// [2,4]: the mean is 3, the squared sum is 2, and sqrt(2/2)=1.
    /// </summary>
    public static double StandardDeviation<T>(this IEnumerable<T> series, double average = 0) where T : struct
    {
      if (average == 0) {
        average = Average(series);
      }
      double sum = 0.0;
      int n = 0;
      foreach (T value in series) {
        double sqr = Convert.ToDouble(value) - average;
        sum += sqr * sqr;
        n += 1;
      }
      if (n == 0) {
        throw new ArgumentOutOfRangeException("Attempt to calculate Standard Deviation value of an empty sequence");
      }
      return Math.Sqrt(sum / n);
    }
    /// <summary>
    /// Sample deviation, dividing by n-1, so it needs at least two values. For [2,4] it returns
    /// sqrt(2)≈1.414.
    /// </summary>
    public static double StandardDeviation_Mean<T>(IEnumerable<T> series, double average = 0) where T : struct
    {
      if (average == 0) {
        average = Average(series);
      }

      double sum = 0.0;
      int n = 0;
      foreach (T value in series) {
        double sqr = Convert.ToDouble(value) - average;
        sum += sqr * sqr;
        n += 1;
      }
      if (n <= 1) {
        throw new ArgumentOutOfRangeException($"Attempt to calculate Standard Deviation value of an empty sequence of length {n}");
      }
      return Math.Sqrt(sum / (n - 1));
    }
    public static IEnumerable<double> MeanSubtraction(IEnumerable<double> data, double average = 0)
    {
      if (data == null) {
        return null;
      }

      if (average == 0) average = Average(data);
      // A zero mean returns the input sequence itself rather than a projection.
      if (average == 0) return data;

      return data.Select(x => (x - average));
    }
    /// <summary>
    /// Z-score: (x-average)/sigma, written as x/sigma-average/sigma. For [2,4]: average 3 and sigma
    /// 1 give [-1,1]. Constant data has sigma 0 and falls back to plain mean subtraction.
    /// </summary>
    public static IEnumerable<double> NormalizeWeighted(this IEnumerable<double> data, double average = 0, double sigma = 0)
    {
      if (data == null) {
        return null;
      }
      if (average == 0) average = Average(data);
      if (sigma == 0) sigma = StandardDeviation(data, average);

      if (sigma == 0) return MeanSubtraction(data, average);
      double averageNorm = average / sigma;

      return data.Select(x => (x / sigma - averageNorm));
    }
    /// <summary>
    /// Inverse of NormalizeWeighted when given the same average and sigma.
    /// </summary>
    public static IEnumerable<double> RestoreNormalization(this IEnumerable<double> normalized, double average, double sigma)
    {
      return normalized.Select(x => (x * sigma + average));
    }
    /// <summary>
    /// Keeps values strictly closer to the mean than deviation*sigma and reports the mean of the
    /// kept values. For [1,2,3,10] with deviation 1: the mean is 4, sigma≈3.54, 10 is dropped, and
    /// the average is 2. If nothing is kept, the sequence is empty and the original mean is
    /// reported.
    /// </summary>
    public static IEnumerable<double> FilterDeviation(IEnumerable<double> data, out double average, double deviation, out double sigma)
    {
      double averageAssessment = Average(data);
      sigma = StandardDeviation(data, averageAssessment);
      double threshold = deviation * sigma;
      var filteredData = data.Where(x => (Math.Abs(x - averageAssessment) < threshold));

      if (filteredData.Any()) {
        average = filteredData.Average(x => x);
        return filteredData;
      }

      average = averageAssessment;
      return filteredData;
    }
    /// <summary>
    /// Subtracts the mean, then divides by the Euclidean norm, giving zero mean and unit length.
    /// [1,3] becomes [-1,1]/√2. Constant input has norm 0 and yields NaN entries. ToArray makes a
    /// new array, so the input is not modified.
    /// </summary>
    public static double[] NormalizeTotalIntensity(double[] data)
    {
      double totalSum = 0.0;
      double result = double.MaxValue;

      double[] meanSusbstractedData = MeanSubtraction(data).ToArray();
      foreach (var value in meanSusbstractedData) {
        totalSum += Math.Pow(value, (double)2.0f);
      }
      result = Math.Sqrt(totalSum);

      double[] resultData = meanSusbstractedData;
      for (int i = 0; i < data.Length; i++) {
        resultData[i] /= result;
      }

      return resultData;
    }
    /// <summary>
    /// Builds scale samples centred at (scale-1)/2, each weighted exp(-d²/(2σ²)) and normalised to
    /// sum 1. For scale 7 the squared distances are 9,4,1,0,1,4,9. The sign of sigma does not
    /// matter, because it is squared.
    /// </summary>
    public static IEnumerable<double> KernelGauss(int scale, double sigma)
    {
      if (sigma == 0) {
        throw new ArgumentException("Cannot be zero sigma");
      }

      const int minScale = 7;
      if (scale < minScale) {
        throw new ArgumentException("Too small value scale");
      }

      double[] positions = new double[scale];
      double mid = (scale - 1) / 2.0;
      for (int i = 0; i < scale; i++) {
        positions[i] = Math.Pow(i - mid, 2);
      }

      var result = positions.Select(x => Exp(-1 * x / 2 / sigma / sigma));

      // Sum enumerates the lazy sequence, and the returned sequence recomputes the exponentials
      // each time it is read.
      double norma = result.Sum();
      if (norma != 0) {
        result = result.Select(k => k / norma);
      }

      return result;
    }
  }
}
