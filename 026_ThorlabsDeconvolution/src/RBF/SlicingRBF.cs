/*
 * Piecewise 1D interpolation that fits one RBF over a sliding window of SliceSize samples around
 * every sample. Each coordinate is then evaluated by blending the window fits of its two
 * neighbouring samples. WindowFit1D must run first, and WindowApplyFit1D indexes its per-sample
 * fits by the integer part of each coordinate; both share GetWindowStartIndex. Data no longer than
 * SliceSize collapses to one fit over the whole signal.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Thorlabs.Deconvolution.RBF
{
  public class SlicingRBF<T> : IInterpolate<T>
  {
    readonly IInterpolateRBF<T> _interp;
    readonly ILogger _logger;

    public Int32 SliceSize => _interp.CentersAmount;
    /// <summary>
    /// Clamps a centred window start so that the window stays inside the data. With 10 samples,
    /// SliceSize 5, sliceCenter 2 and freeWindow 7, indices 0 to 2 give 0, index 3 gives 1, and
    /// indices 7 to 9 give 5.
    /// </summary>
    public static readonly Func<Int32, Int32, Int32, Int32> GetWindowStartIndex = (i, freeWindow, sliceCenter) =>
      i > freeWindow ? freeWindow - sliceCenter : i > sliceCenter ? i - sliceCenter : 0;

    public Boolean IsUsingNNLS { get; private set; }
    public SlicingRBF(IInterpolateRBF<T> interpPortion, ILogger logger)
    {
      _logger = logger;
      _interp = interpPortion;
      IsUsingNNLS = interpPortion.IsUsingNNLS;
    }

    public Boolean Interpolate1D(ReadOnlyMemory<T> data,
                                 ReadOnlyMemory<Double> coord,
                                 out Double[] processed,
                                 Double nnlsOffset = 0)
    {
      int l = data.Length;
      try
      {
        if (!WindowFit1D(data, out double[][] fits, nnlsOffset))
          return InterpolateGauss<T>.NoResult(l, out processed);

        if (!WindowApplyFit1D(fits, coord, out processed, nnlsOffset))
          return InterpolateGauss<T>.NoResult(l, out processed);

        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot resample Spectrum in Interpolate1D");
        return InterpolateGauss<T>.NoResult(l, out processed);
      }
    }


    public Boolean WindowApplyFit1D(double[][] fits,
                                    ReadOnlyMemory<double> coord,
                                    out double[] processed,
                                    double nnlsOffset = 0)
    {
      int l = fits[0].Length;
      int sliceCenter = l / 2;
      int c = coord.Length;
      // fits holds one entry per original sample, so its length sets the valid coordinate range
      // [0, radiusAmount); l is the coefficient count of a fit.
      int radiusAmount = fits.Length;
      int freeWindow = radiusAmount - l + sliceCenter;

      processed = new double[c];
      try
      {
        // A single fit comes from WindowFit1D's short-data path and spans the whole signal, so
        // coordinates go to it directly, skipping the range check below.
        if (radiusAmount == 1)
          return _interp.ApplyFit1D(fits[0], coord, out processed, nnlsOffset);

        var coordSpan = coord.Span;
        for (int i = 0; i < c; i++)
        {
          double x = coordSpan[i];
          if (x < 0 || x >= radiusAmount)
          {
            processed[i] = 0.0;
            continue;
          }
          int low = (int)x;
          int winFirst = GetWindowStartIndex(low, freeWindow, sliceCenter);
          int winSecond = winFirst + 1;
          double high = x - low;
          double low1 = 1 - high;
          // coordInRange is x relative to the window of sample low; the window of low + 1 starts
          // one sample later, hence coordInRange - 1 for the right fit.
          double coordInRange = x - winFirst;

          if (!_interp.ApplyFit1D(fits[low], coordInRange, out double leftVal, nnlsOffset))
          {
            _logger?.LogError($"Error at base {winFirst}, coordinate {x} calculating interpolation in {nameof(WindowApplyFit1D)}");
            return InterpolateGauss<T>.NoResult(c, out processed);
          }
          double rightVal;
          if (x > sliceCenter && low < freeWindow) //to keep sliceSizes constant no interpolation for boundaries
          {
            if (!_interp.ApplyFit1D(fits[low + 1], coordInRange - 1, out rightVal, nnlsOffset))
            {
              _logger?.LogError($"Error at base {winSecond}, coordinate {x} calculating interpolation in {nameof(WindowApplyFit1D)}");
              return InterpolateGauss<T>.NoResult(c, out processed);
            }
          }
          else //(x <= sliceCenter || low >= freeWindow)
          {
            rightVal = 0.0;
            low1 = 1;
            high = 0;
          }

          // Example with 10 samples and SliceSize 5: x 4.25 evaluates fits[4] at 2.25 and fits[5]
          // at 1.25, then returns 0.75 * left + 0.25 * right. At x 1.5 or 7.5, only the left fit
          // is used.
          processed[i] = leftVal * low1 + rightVal * high;
        }
        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, $"Cannot calculate interpolation in {nameof(WindowApplyFit1D)}");
        return InterpolateGauss<T>.NoResult(c, out processed);
      }
    }

    public Boolean WindowFit1D(ReadOnlyMemory<T> data, out double[][] fits, double nnlsOffset = 0)
    {
      int sliceSize = SliceSize;
      int sliceCenter = SliceSize / 2;
      int dataLength = data.Length;
      int freeWindow = dataLength - sliceSize + sliceCenter;

      fits = new double[dataLength][];
      try
      {
        // Short data is fitted once as a whole, and fits holds that single fit, which
        // WindowApplyFit1D detects by its length of 1.
        if (dataLength <= sliceSize)
        {
          bool fitted = _interp.Fit1D(data, out double[] fit, nnlsOffset);
          fits = new[] { fit };
          return fitted;
        }
        for (int i = 0; i < dataLength; i++)
        {
          int window = GetWindowStartIndex(i, freeWindow, sliceCenter);
          ReadOnlyMemory<T> segData = data.Slice(window, sliceSize);
          if (!_interp.Fit1D(segData, out double[] fit, nnlsOffset))
          {
            _logger?.LogError($"Error at index {i} calculating fitting coefficients in {nameof(WindowFit1D)}");
            return InterpolateGauss<T>.NoResult(dataLength, out fits);
          }
          fits[i] = fit;
        }
        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate fitting coefficients in " + nameof(WindowFit1D));
        return InterpolateGauss<T>.NoResult(dataLength, out fits);
      }
    }
  }
}
