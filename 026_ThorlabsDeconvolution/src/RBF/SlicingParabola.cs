/*
 * Two-stage sliding-window interpolation for 1D data. TwoStageFit1D first fits the window of
 * SliceSize values around every sample. It then fits how each coefficient index varies across
 * SliceSize consecutive window fits, giving a [coefficient][sample] grid of second-stage fits.
 * CombinedApplyFit1D, which Interpolate1D pairs with it, rebuilds window coefficients at a
 * fractional coordinate and evaluates them. TwoStageApplyFit1D is a separate evaluation path over
 * the same grid. The fit must run before either evaluation, and every step shares
 * GetWindowStartIndex so that the windows line up.
 */
using System;
using Microsoft.Extensions.Logging;
using Thorlabs.Deconvolution.Resampling;

namespace Thorlabs.Deconvolution.RBF
{
  public class SlicingParabola<T> : IInterpolate<T>
  {
    readonly IInterpolateRBF<T> _interp;
    /// <summary>
    /// _interpCoef builds second-stage fits only in TwoStageFit1D; every evaluation in this class,
    /// including evaluation of second-stage fits, goes through _interp.
    /// </summary>
    readonly IInterpolateRBF<double> _interpCoef;
    readonly ILogger _logger;

    public Int32 SliceSize => _interp.CentersAmount;
    /// <summary>
    /// Clamps a centred window start so that the window stays inside the data. With 10 samples and
    /// SliceSize 5 (sliceCenter 2, freeWindow 7), indices 0 to 2 start at 0, index 3 starts at 1,
    /// and indices 7 to 9 start at 5, so the window ends exactly at sample 10.
    /// </summary>
    public static readonly Func<Int32, Int32, Int32, Int32> GetWindowStartIndex = (i, freeWindow, sliceCenter) =>
      i > freeWindow ? freeWindow - sliceCenter : i > sliceCenter ? i - sliceCenter : 0;

    public Boolean IsUsingNNLS { get; private set; }
    public SlicingParabola(IInterpolateRBF<T> interpPortion, IInterpolateRBF<double> interpCoef, ILogger logger)
    {
      _logger = logger;
      _interp = interpPortion;
      _interpCoef = interpCoef;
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
        if (!TwoStageFit1D(data, out double[][][] twoStage, nnlsOffset))
          return ResamplingExtensions.NoResult(l, out processed);
        // The side values from CombinedApplyFit1D are dropped here; a failure at either stage
        // reports NoResult sized by the data length.
        if (!CombinedApplyFit1D(twoStage, coord, out processed, out double[][] sides, nnlsOffset))
          return ResamplingExtensions.NoResult(l, out processed);

        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot resample Spectrum in Interpolate1D");
        return ResamplingExtensions.NoResult(l, out processed);
      }
    }


    /// <summary>
    /// Expects fits from TwoStageFit1D: fits.Length is SliceSize (one entry per coefficient index),
    /// and fits[0].Length is the original sample count, which bounds the valid coordinates. sides
    /// receives the left and right window values before blending.
    /// </summary>
    public Boolean CombinedApplyFit1D(double[][][] fits, 
                                      ReadOnlyMemory<double> coord,
                                      out double[] processed,
                                      out double[][] sides,
                                      double nnlsOffset = 0)
    {
      int l = fits.Length;
      int sliceCenter = l / 2;
      int xMax = fits[0].Length;
      int freeWindow = xMax - l + sliceCenter;
      int c = coord.Length;
      processed = new double[c];
      sides = new[] { new double[c], new double[c] };
      try
      {

        var coordSpan = coord.Span;
        for (int i = 0; i < c; i++)
        {
          double x = coordSpan[i];
          if (x < 0 || x >= xMax)
          {
            processed[i] = 0.0;
            continue;
          }
          // Example with 10 samples and SliceSize 5: x 4.25 gives low 4, winFirst 2, coordInRange
          // 2.25 and high 0.25.
          int low = (int)x;
          int winFirst = GetWindowStartIndex(low, freeWindow, sliceCenter);
          double high = x - low;
          double low1 = 1 - high;
          double coordInRange = x - winFirst;
          double coordSectionRight = sliceCenter;

          // A right side exists only when low and low + 1 both have interior windows one sample
          // apart; with 10 samples and SliceSize 5, that is x from 3 up to, but not including, 6.
          bool canRightSide = x >= sliceCenter + 1 && low < freeWindow - 1;
          // Between sliceCenter and sliceCenter + 1 there is no right side, so the sample switches
          // to the window of low + 1. For example, x 2.5 moves from low 2 to low 3, and
          // coordInRange drops from 2.5 to 1.5, its position in the window starting at 1.
          if (x > sliceCenter && x < sliceCenter + 1)
          {
            low++;
            coordInRange--;
          }

          double[] leftCoefs = new double[l];
          double[] rightCoefs = new double[l];
          // fits[g][low] fits coefficient g across the window fits starting at winFirst.
          // Evaluating it at coordInRange therefore yields coefficient g of a window fit placed at
          // x. For x 4.25, fits[g][4] at 2.25 and fits[g][5] at 1.25 both target position 4.25.
          if (canRightSide)
          {
            for (int g = 0; g < l; g++)
            {
              if (!_interp.ApplyFit1D(fits[g][low], coordInRange, out double coefLeft, nnlsOffset))
              {
                _logger?.LogError($"Error at base {coordInRange}, coordinate {x} calculating coefficient of order {g} in {nameof(CombinedApplyFit1D)}");
                return ResamplingExtensions.NoResult(c, out processed); 
              }
              leftCoefs[g] = coefLeft;
              if (canRightSide) //to keep sliceSizes constant no interpolation for boundaries
              {
                if (!_interp.ApplyFit1D(fits[g][low + 1], coordInRange - 1, out double coefRight, nnlsOffset))
                {
                  _logger?.LogError($"Error at base {coordInRange-1}, coordinate {x} calculating coefficient of order {g} in {nameof(CombinedApplyFit1D)}");
                  return ResamplingExtensions.NoResult(c, out processed);
                }
                rightCoefs[g] = coefRight;
              }
            }
          }
          else
          {  //calculate coef on virtual data from input points
            // Near the edges, the coefficients come from the fit at sliceCenter, which is one real
            // window, and x is later evaluated at its local position coordInRange. For example, x
            // 1.3 uses the window starting at 0 at 1.3, and x 9.5 uses the window starting at 5 at
            // 4.5.
            for (int g = 0; g < l; g++)
            {
              if (!_interp.ApplyFit1D(fits[g][low], sliceCenter, out double coefLeft, nnlsOffset))
              {
                _logger?.LogError($"Error at base {sliceCenter}, coordinate {x} calculating coefficient of order {g} in {nameof(CombinedApplyFit1D)}");
                return ResamplingExtensions.NoResult(c, out processed);
              }
              leftCoefs[g] = coefLeft;
            }
            coordSectionRight = coordInRange;
          }

          // In the interior, the rebuilt window fit is evaluated at sliceCenter, the position an
          // interior sample holds inside its own window.
          if (!_interp.ApplyFit1D(leftCoefs, coordSectionRight, out double leftVal, nnlsOffset))
          {
            _logger?.LogError($"Error at base {coordSectionRight}, coordinate {x} calculating interpolation in {nameof(CombinedApplyFit1D)}");
            return ResamplingExtensions.NoResult(c, out processed);
          }

          double rightVal;
          if (canRightSide)
          {
            if (!_interp.ApplyFit1D(rightCoefs, coordSectionRight, out rightVal, nnlsOffset))
            {
              _logger?.LogError($"Error at base {coordSectionRight}, coordinate {x} calculating interpolation in {nameof(CombinedApplyFit1D)}");
              return ResamplingExtensions.NoResult(c, out processed);
            }
          }
          else
          {
            // With no right side, the weights become 1 and 0, so the left value passes through
            // unchanged.
            rightVal = 0;
            low1 = 1;
            high = 0;
          }

          sides[0][i] = leftVal;
          sides[1][i] = rightVal;
          // Linear blend by the fractional part: x 4.25 gives 0.75 * leftVal + 0.25 * rightVal.
          processed[i] = leftVal * low1 + rightVal * high;
        }

        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate interpolation in " + nameof(CombinedApplyFit1D));
        return ResamplingExtensions.NoResult(c, out processed);
      }
    }

    /// <summary>
    /// For each coefficient index, CoefficientStageApplyFit1D interpolates that coefficient at
    /// every coordinate; SecondStageApplyFit1D then evaluates the gathered coefficients for each
    /// coordinate.
    /// </summary>
    public Boolean TwoStageApplyFit1D(double[][][] fits,
                                      ReadOnlyMemory<double> coord,
                                      out double[] processed,
                                      double nnlsOffset = 0)
    {
      int l = fits.Length;
      int sliceCenter = l / 2;
      int c = coord.Length;
      try
      {
        var step2Fit = new double[l][];
        for (int i = 0; i < l; i++)
        {
          if (!CoefficientStageApplyFit1D(fits[i], coord, out step2Fit[i], nnlsOffset))
          {
            _logger?.LogError($"Error at order {i} calculating interpolated coefficients in {nameof(TwoStageApplyFit1D)}");
            return ResamplingExtensions.NoResult(c, out processed); }
        }
        
        return SecondStageApplyFit1D(step2Fit, coord, out processed, nnlsOffset);
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate interpolation in " + nameof(TwoStageApplyFit1D));
        return ResamplingExtensions.NoResult(c, out processed);
      }
    }

    /// <summary>
    /// Takes one coefficient row of the second-stage grid, one fit per sample, and blends
    /// neighbouring sample fits in the same way as SlicingRBF.WindowApplyFit1D. Coordinates outside
    /// [0, sample count) give 0.
    /// </summary>
    public Boolean CoefficientStageApplyFit1D(double[][] fits,
                                              ReadOnlyMemory<double> coord,
                                              out double[] processed,
                                              double nnlsOffset = 0)
    {
      int l = fits[0].Length;
      int sliceCenter = l / 2;
      int c = coord.Length;
      int yMax = fits.Length;
      int freeWindow = yMax - l + sliceCenter;
      processed = new double[c];
      try
      {
        var coordSpan = coord.Span;
        for (int i = 0; i < c; i++)
        {
          double x = coordSpan[i];
          if (x < 0 || x >= yMax)
          {
            processed[i] = 0.0;   
            continue;
          }
          int low = (int)x;
          int winFirst = GetWindowStartIndex(low, freeWindow, sliceCenter);
          int winSecond = winFirst + 1;
          double high = x - low;
          double low1 = 1 - high;

          if (!_interp.ApplyFit1D(fits[low], x - winFirst, out double leftVal, nnlsOffset))
          {
            _logger?.LogError($"Error at base {winFirst}, coordinate {x} calculating interpolation in {nameof(CoefficientStageApplyFit1D)}");
            return ResamplingExtensions.NoResult(c, out processed);
          }
          double rightVal;
          // The right fit is used only for x past sliceCenter with low below freeWindow, where the
          // window of low + 1 starts at winFirst + 1.
          if (x > sliceCenter && low < freeWindow) //to keep sliceSizes constant no interpolation for boundaries
          {
            if (!_interp.ApplyFit1D(fits[low + 1], x - winSecond, out  rightVal, nnlsOffset))
            {
              _logger?.LogError($"Error at base {winSecond}, coordinate {x} calculating interpolation in {nameof(CoefficientStageApplyFit1D)}");
              return ResamplingExtensions.NoResult(c, out processed);
            }
          }
          else
          {
            rightVal = 0.0;
            low1 = 1;
            high = 0;
          }

          processed[i] = leftVal * low1 + rightVal * high;
        }
        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate interpolation in " + nameof(CoefficientStageApplyFit1D));
        return ResamplingExtensions.NoResult(c, out processed);
      }
    }

    /// <summary>
    /// coefs[g] must hold one value per coordinate, as CoefficientStageApplyFit1D returns. For
    /// coordinate i, the values across every g form one coefficient vector, which _interp evaluates
    /// at x as given.
    /// </summary>
    public Boolean SecondStageApplyFit1D(double[][] coefs,
                                         ReadOnlyMemory<double> coord,
                                         out double[] processed,
                                         double nnlsOffset = 0)
    {
      int l = coefs.Length;
      int sliceCenter = l / 2;
      var seg = coefs[0].Length;
      int c = coord.Length;
      processed = new double[c];
      try
      {
        var coordSpan = coord.Span;
        for (int i = 0; i < c; i++)
        {
          double x = coordSpan[i];
          double[] coefsSeg = new double[l];
          for (int g = 0; g < l; g++)
            coefsSeg[g] = coefs[g][i];

          if (!_interp.ApplyFit1D(coefsSeg , x, out double val, nnlsOffset))
          {
            _logger?.LogError($"Error at coordinate {x} calculating interpolation in {nameof(SecondStageApplyFit1D)}");
            return ResamplingExtensions.NoResult(c, out processed);
          }
          processed[i] = val;
        }
        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate interpolation in " + nameof(SecondStageApplyFit1D));
        return ResamplingExtensions.NoResult(c, out processed);
      }
    }
    /// <summary>
    /// Produces secondStage[i][j], the _interpCoef fit of coefficient i taken from the SliceSize
    /// first-stage fits that start at sample j's window. Coefficient i is read for every i below
    /// SliceSize, so each first-stage fit needs at least that many entries.
    /// </summary>
    public Boolean TwoStageFit1D(ReadOnlyMemory<T> data, out double[][][] secondStage, double nnlsOffset = 0)
    {
      int sliceSize = SliceSize;
      int sliceCenter = SliceSize / 2;
      int dataLength = data.Length;
      int freeWindow = dataLength - sliceSize + sliceCenter;
      try
      {
        // Data of SliceSize samples or fewer is rejected; no whole-signal fallback is attempted.
        if (dataLength <= sliceSize)
          return ResamplingExtensions.NoResult(dataLength, out secondStage);

        double[][] firstStage = new double[dataLength][];
        for (int i = 0; i < dataLength; i++)
        {
          int window = GetWindowStartIndex(i, freeWindow, sliceCenter);
          // GetWindowStartIndex keeps window + sliceSize within the data length, so Slice never runs past
          // the end.
          ReadOnlyMemory<T> segData = data.Slice(window, sliceSize);
          if (!_interp.Fit1D(segData, out double[] fit, nnlsOffset))
          {
            _logger?.LogError($"Error at index {i} calculating fitting coefficients in {nameof(TwoStageFit1D)}");
            return ResamplingExtensions.NoResult(dataLength, out secondStage);
          }
          firstStage[i] = fit;
        }

        secondStage = new double[sliceSize][][];
        for (int i = 0; i < sliceSize; i++)
        {
          secondStage[i] = new double[dataLength][];
          for (int j = 0; j < dataLength; j++)
          {
            int windowSeg = GetWindowStartIndex(j, freeWindow, sliceCenter);
            // Coefficient i is gathered from sliceSize consecutive first-stage fits starting at the window
            // of sample j.
            double[] coefords = new double[sliceSize];
            for (int k = 0; k < sliceSize; k++)
              coefords[k] = firstStage[windowSeg + k][i];

            if (!_interpCoef.Fit1D(coefords, out double[] sliceFit, nnlsOffset))
            {
              _logger?.LogError($"Error at index {j} calculating fitting coefficients in {nameof(TwoStageFit1D)}");
              return ResamplingExtensions.NoResult(dataLength, out secondStage);
            }
            secondStage[i][j] = sliceFit;
          }
        }
        return true;
      }
      catch (Exception ex)
      {
        _logger?.LogError(ex, "Cannot calculate fitting coefficients in " + nameof(TwoStageFit1D));
        return ResamplingExtensions.NoResult(dataLength, out secondStage);
      }
    }

  }
}
