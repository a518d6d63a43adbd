using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DortaTo
{
  /// <summary>
  /// Interpolating spline whose curve shape is set by tension, bias and continuity, each kept in
  /// -1.0 to 1.0.
  /// </summary>
  public class CubicHermiteSpline : StandardParametricFunction, IInterpolationFunction, IModifiableFunction
  {
    /// <summary>
    /// Padded copies of the sorted input: two extrapolated points before and two after, so m_length
    /// is the point count plus 4.
    /// </summary>
    private double[] m_x;
    private double[] m_y;
    private uint m_length;

    // control the shape of the curve
    private double m_tension;
    private double m_bias;
    private double m_continuity;

    // cached values for efficiency
    private int m_lastLoIndex;
    private int m_lastHiIndex;

    // cache the supplied basis points, so that the desired resolution can be updated after initial construction
    private BasisPoint[] m_basisPoints;
    /// <summary>
    /// Four tangent weights derived from tension, bias and continuity; must be recomputed whenever
    /// any of those three changes.
    /// </summary>
    private double[] m_shapeParam;

    public CubicHermiteSpline(CubicHermiteSpline source)
    {
      if (source == null)
        return;
      // Deep-copies the arrays so the copy and the source never share storage; the BasisPoint
      // objects themselves are shared.
      var arrayCopy = source.m_basisPoints == null ? null : new BasisPoint[source.m_basisPoints.Length];
      m_basisPoints = arrayCopy;
      source.m_basisPoints?.CopyTo(arrayCopy, 0);
      var doubleArray1 = source.m_x == null ? null : new double[source.m_x.Length];
      m_x = doubleArray1;
      var doubleArray2 = source.m_y == null ? null : new double[source.m_y.Length];
      m_y = doubleArray2;
      source.m_x?.CopyTo(doubleArray1, 0);
      source.m_y?.CopyTo(doubleArray2, 0);
      var length = source.m_length;
      m_length = length;
      var doubleArray3 = new double[4];
      m_shapeParam = doubleArray3;
      source.m_shapeParam.CopyTo(doubleArray3, 0);
      m_bias = source.m_bias;
      m_continuity = source.m_continuity;
      m_tension = source.m_tension;
      m_lastLoIndex = source.m_lastLoIndex;
      m_lastHiIndex = source.m_lastHiIndex;
      m_xMin = source.m_xMin;
      m_xMax = source.m_xMax;
      Resolution_wnr = source.Resolution_wnr;
      GC.KeepAlive(this);
    }

    public CubicHermiteSpline()
    {
      m_shapeParam = new double[4];
      m_tension = 0.0;
      m_bias = 0.0;
      m_continuity = 0.0;
      // With all three shape values at zero each weight is 0.5.
      UpdateShapeParameters();
      m_lastLoIndex = -1;
      m_lastHiIndex = -1;
    }

    public override MathFunction Clone()
    {
      var cubicHermiteSpline = new CubicHermiteSpline(this);
      cubicHermiteSpline.m_xMin = m_xMin;
      cubicHermiteSpline.m_xMax = m_xMax;
      cubicHermiteSpline.Resolution_wnr = Resolution_wnr;
      GC.KeepAlive(this);
      return cubicHermiteSpline;
    }

    public override string ToString()
    {
      return "Cubic Hermite Spline Interpolation";
    }

    public override string Name()
    {
      return "Cubic Hermite Spline Interpolation";
    }

    public override void DeSerialize(XElement element)
    {
    }

    /// <summary>
    /// Interpolates between the two basis points that bracket x; outside the x range it returns 0.
    /// </summary>
    public override double GetValueAt(double x)
    {
      if (m_length == 0 || !Contained(x))
      {
        return 0.0;
      }
      x = GetX(x);
      int loIndex = 0;
      int hiIndex = 0;
      GetInterval(x, ref loIndex, ref hiIndex);
      var t = (x - m_x[loIndex]) / (m_x[hiIndex] - m_x[loIndex]);
      return GetValueAtIndex((uint)(loIndex - 2), t);
    }

    /// <summary>
    /// Adjust the 'tightness' of the curve about the connection points.
    /// Lower values of tension will make the spline flatter
    /// and more rounded at the knots; while higher values (up to one)
    /// will make it tauter.
    /// This value is constrained to be between -1.0 and 1.0.
    /// </summary>
    /// <param name="tension"></param>
    public virtual void SetTension(double tension)
    {
      if (!IsValidTensionBiasOrContinuityValue(tension))
      {
        throw new ArgumentException(string.Format("Parameter passed to CubicHermiteSpline.SetTension was {0:N}, allowed range is -1.0 to +1.0.", tension));
      }
      m_tension = tension;
      UpdateShapeParameters();
    }

    /// <summary>
    /// Biases the curvature either towards the preceding segment or
    /// towards the following segment.
    /// This value is constrained to be between -1.0 and 1.0.
    /// </summary>
    /// <param name="bias"></param>
    public virtual void SetBias(double bias)
    {
      if (!IsValidTensionBiasOrContinuityValue(bias))
      {
        throw new ArgumentException(string.Format("Parameter passed to CubicHermiteSpline.SetBias was {0:N}, allowed range is -1.0 to +1.0.", bias));
      }
      m_bias = bias;
      UpdateShapeParameters();
    }

    /// <summary>
    /// Provides the option to break the continuity of the curve at the knot points
    /// e.g. a square corner.  This value is constrained to be between -1.0 and 1.0.
    /// </summary>
    /// <param name="continuity"></param>
    public virtual void SetContinuity(double continuity)
    {
      if (!IsValidTensionBiasOrContinuityValue(continuity))
      {
        throw new ArgumentException(string.Format("Parameter passed to CubicHermiteSpline.SetContinuity was {0:N}, allowed range is -1.0 to +1.0.", continuity));
      }
      m_continuity = continuity;
      UpdateShapeParameters();
    }

    /// <summary>
    /// Function that creates the hermite spline
    /// </summary>
    public virtual void UpdateData(double[] x, double[] y)
    {

      if (null == x || null == y)
      {
        throw new ArgumentException("Input array to CubicHermiteSpline was null.");
      }

      var numBasisPoints = x.Length;
      if (numBasisPoints != y.Length)
      {
        throw new ArgumentException(string.Format("The length of the input arrays to CubicHermiteSpline were of different length (length of X={0:D}, length of Y={1:D}).", numBasisPoints, y.Length));
      }

      // Fewer than two points makes the end extrapolation below index out of range.
      var num = (uint)numBasisPoints;
      // Sorts the caller's arrays in place, so the caller sees them reordered.
      SortData(x, y);

      m_basisPoints = new BasisPoint[x.Length];

      for (var index = 0; index < x.Length; ++index)
      {
        m_basisPoints[index] = new BasisPoint(x[index], y[index]);
      }

      m_x = new double[num + 4U];

      for (var index = 0U; index < num; ++index)
      {
        m_x[(int)index + 2] = x[(int)index];
      }

      // Pads by linear extrapolation. Example: x = {1, 3, 4} gives m_x = {-3, -1, 1, 3, 4, 5, 6}.
      m_x[1] = x[0] * 2.0 - x[1];
      m_x[0] = m_x[1] * 2.0 - x[0];
      m_x[(int)num + 2] = x[(int)num - 1] * 2.0 - x[(int)num - 2];

      var mX = m_x;
      var index1 = num + 3U;
      mX[(int)index1] = mX[(int)num + 2] * 2.0 - x[(int)num - 1];

      m_y = new double[num + 4U];

      for (var index = 0U; index < num; ++index)
      {
        m_y[(int)index + 2] = y[(int)index];
      }

      m_y[1] = y[0] * 2.0 - y[1];
      m_y[0] = m_y[1] * 2.0 - y[0];
      m_y[(int)num + 2] = y[(int)num - 1] * 2.0 - y[(int)num - 2];

      var mY = m_y;
      var index2 = num + 3U;
      mY[(int)index2] = mY[(int)num + 2] * 2.0 - y[(int)num - 1];

      xMin = x[0];
      xMax = x[(int)num - 1];
      m_length = num + 4U;
      // Clearing the cached interval is needed because the old indices refer to the previous data.
      m_lastLoIndex = -1;
      m_lastHiIndex = -1;
    }

    /// <summary>
    /// Returns the original data inputted at construction or when the BasisPoints property is set
    /// </summary>
    public virtual BasisPoint[] BasisPoints
    {
      get => this.m_basisPoints;
      set
      {
        // A null value throws here; the data is copied, so later edits to the array do not reach
        // the spline.
        var num = value.Length;
        double[] x = new double[num];
        double[] y = new double[num];
        for (int index = 0; index < value.Length; ++index)
        {
          x[index] = value[index].X;
          y[index] = value[index].Y;
        }
        UpdateData(x, y);
      }
    }

    public override Dictionary<string, double> GetParameters()
    {
      var dictionary = new Dictionary<string, double>();

      dictionary.Add("Length", m_length);
      dictionary.Add("Tension", m_tension);
      dictionary.Add("Bias", m_bias);
      dictionary.Add("Continuity", m_continuity);

      // Stores the padded arrays, so Length is the point count plus 4, not the input count.
      for (var key = 0U; key < m_length; ++key)
      {
        double value1 = m_x[(int)key];
        dictionary.Add(string.Format("m_x ({0:D})", key), value1);
        double value2 = m_y[(int)key];
        dictionary.Add(string.Format("m_y ({0:D})", key), value2);
      }
      GC.KeepAlive(this);
      return dictionary;
    }

    public override void SetParameters(Dictionary<string, double> parameters)
    {
      if (!parameters.TryGetValue("Length", out var numBasisPoints))
      {
        throw new ArgumentException("Failed to find the Length in CubicHermiteSpline::SetParameters.");
      }

      if (!parameters.TryGetValue("Tension", out var num1))
      {
        throw new ArgumentException("Failed to find the Tension in CubicHermiteSpline::SetParameters.");
      }

      if (!IsValidTensionBiasOrContinuityValue(num1))
      {
        throw new ArgumentException("Tension specified in input to CubicHermiteSpline::SetParameters is larger than 1.0.");
      }

      if (!parameters.TryGetValue("Bias", out var num2))
      {
        throw new ArgumentException("Failed to find the Bias in CubicHermiteSpline::SetParameters.");
      }

      if (!IsValidTensionBiasOrContinuityValue(num2))
      {
        throw new ArgumentException("Bias specified in input to CubicHermiteSpline::SetParameters is larger than 1.0.");
      }

      if (!parameters.TryGetValue("Continuity", out var num3))
      {
        throw new ArgumentException("Failed to find the Continuity in CubicHermiteSpline::SetParameters.");
      }

      if (!IsValidTensionBiasOrContinuityValue(num3))
      {
        throw new ArgumentException("Continuity specified in input to CubicHermiteSpline::SetParameters is larger than 1.0.");
      }

      // Length is cast without checks; a fractional value is truncated.
      var length = (uint)numBasisPoints;
      var numArray1 = new double[(int)length];
      var numArray2 = new double[(int)length];

      for (var index = 0U; index < length; ++index)
      {
        var key1 = string.Format("m_x ({0:D})", index);
        if (!parameters.TryGetValue(key1, out numArray1[(int)index]))
        {
          var str = " in CubicHermiteSpline::SetParameters.";
          throw new ArgumentException("Failed to find the " + key1 + str);
        }

        var key2 = string.Format("m_y ({0:D})", index);
        if (parameters.TryGetValue(key2, out numArray2[(int)index]))
        {
          continue;
        }

        var str1 = " in CubicHermiteSpline::SetParameters.";
        throw new ArgumentException("Failed to find the " + key2 + str1);
      }

      // Fields are only assigned after every key was found, so a failed call leaves the spline
      // unchanged.
      m_length = length;
      m_tension = num1;
      m_bias = num2;
      m_continuity = num3;
      m_x = numArray1;
      m_y = numArray2;
      if (length > 4U)
      {
        m_basisPoints = new BasisPoint[(int)length - 4];
        for (var index = 0; index < (int)length - 4; ++index)
        {
          m_basisPoints[index] = new BasisPoint(numArray1[index + 2], numArray2[index + 2]);
        }
        xMin = numArray1[2];
        xMax = numArray1[(int)length - 3];
      }
      m_lastLoIndex = -1;
      m_lastHiIndex = -1;
      UpdateShapeParameters();
    }

    private void UpdateShapeParameters()
    {
      // Example: tension 0, bias 0, continuity 0 gives 0.5 for all four weights, the Catmull-Rom
      // case.
      m_shapeParam[0] = (1d - m_tension) * 0.5 * (m_bias + 1d) * (m_continuity + 1d);
      m_shapeParam[1] = (1d - m_tension) * 0.5 * (1d - m_bias) * (1d - m_continuity);
      m_shapeParam[2] = (1d - m_tension) * 0.5 * (m_bias + 1d) * (1d - m_continuity);
      m_shapeParam[3] = (1d - m_tension) * 0.5 * (1d - m_bias) * (m_continuity + 1d);
    }

    /// <summary>
    /// idx is a segment index over the original points and t runs 0 to 1 within that segment;
    /// outside the real segments the result is 0.
    /// </summary>
    private double GetValueAtIndex(uint idx, double t)
    {
      idx += 2U;
      if (idx <= 1U || idx >= m_length - 2U)
      {
        return 0.0;
      }

      var dm = t * t;
      var num1 = dm;
      var num2 = dm * t;
      var mY = m_y;

      var local1 = mY[(int)idx];
      var local2 = mY[(int)idx + 1];
      var delta = local2 - local1;

      var mShapeParam = this.m_shapeParam;
      // Tangent at the segment start, from the preceding and current differences weighted by the
      // shape parameters.
      var delta_0 = (local1 - mY[(int)idx - 1]) * mShapeParam[0] + mShapeParam[1] * delta;
      var t0 = num2 * 2.0;
      var t1 = num1 * 3.0;

      // Hermite basis sum: h10 times start tangent, h00 times start value, h11 times end tangent,
      // h01 times end value.
      var num3 = delta_0 * (num2 - num1 * 2.0 + t);
      var delta_1 = (t0 - t1 + 1.0) * local1;
      var num4 = ((mY[(int)idx + 2] - local2) * mShapeParam[3] + mShapeParam[2] * delta) * (num2 - num1);
      var num5 = (t1 - t0) * local2;
      return num3 + delta_1 + num4 + num5;
    }

    /// <summary>
    /// Finds the pair of neighbouring m_x entries that bracket xValue by binary search, reusing the
    /// previous bracket when it still holds.
    /// </summary>
    private void GetInterval(double xValue, ref int loIndex, ref int hiIndex)
    {
      int lowIndex = 0;
      int highIndex = (int)m_length - 1;
      int middleIndex;
      var idx = m_lastLoIndex;
      if (idx >= 0)
      {
        var mX = this.m_x;
        // The cached bracket is half-open: it includes its low end but not its high end.
        if (xValue >= mX[idx] && xValue < mX[m_lastHiIndex])
        {
          loIndex = idx;
          hiIndex = m_lastHiIndex;
          return;
        }
      }

      if (highIndex > 1)
      {
        var mX = this.m_x;
        do
        {
          middleIndex = (highIndex + lowIndex) / 2;
          if (mX[middleIndex] > xValue)
            highIndex = middleIndex;
          else
            lowIndex = middleIndex;
        }
        while (highIndex - lowIndex > 1);
      }
      var mX1 = m_x;
      // Equal neighbouring x values would make the interval width zero, so duplicates are rejected
      // here.
      if (mX1[highIndex] - mX1[lowIndex] == 0.0)
      {
        throw new ArgumentException("Illegal parameter to CubicHermiteSpline::GetInterval. ");
      }

      loIndex = lowIndex;
      hiIndex = highIndex;
      m_lastLoIndex = lowIndex;
      m_lastHiIndex = highIndex;
    }

    private void ResetIntervalHistory()
    {
      m_lastLoIndex = -1;
      m_lastHiIndex = -1;
    }

    /// <summary>
    /// Bubble sort that swaps y with x so the pairs stay together; repeats until a full pass makes
    /// no swap.
    /// </summary>
    private void SortData(double[] x, double[] y)
    {
      bool flag;
      do
      {
        flag = false;
        for (var index1 = 1; index1 < x.Length; ++index1)
        {
          var index2 = index1 - 1;
          if (x[index1] < (double)x[index2])
          {
            var local1 = x[index2];
            var local2 = y[index2];
            x[index2] = x[index1];
            y[index2] = y[index1];
            x[index1] = local1;
            y[index1] = local2;
            flag = true;
          }
        }
      }
      while (flag);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsValidTensionBiasOrContinuityValue(double value)
    {
      // NaN fails the comparison already; the explicit check keeps the intent visible.
      return Math.Abs(value) <= 1.0 && !double.IsNaN(value);
    }
  }
}
