/*
 * Interpolates y values through basis points with a cubic Hermite curve whose knot tangents are
 * shaped by tension, bias and continuity. UpdateData, or the BasisPoints setter, sorts the points,
 * pads two extrapolated knots at each end and sets the x limits; the shape setters recompute four
 * tangent weights. GetValueAt brackets x with GetInterval, which caches the last interval, turns x
 * into a fraction t of that segment and evaluates it in GetValueAtIndex. GetParameters and
 * SetParameters exchange the padded arrays and shape values as a flat dictionary, which the base
 * class turns into XML.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DortaTo
{
  public class CubicHermiteSpline : StandardParametricFunction, IInterpolationFunction, IModifiableFunction
  {
    /// <summary>
    /// Sorted knots plus two extrapolated entries at each end; m_length counts the padded entries,
    /// so it is the number of basis points plus 4, or 0 before any data.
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
    /// <summary>
    /// -1 in both fields means no cached interval; UpdateData and SetParameters reset them because
    /// old indices would point into replaced arrays.
    /// </summary>
    private int m_lastHiIndex;

    // cache the supplied basis points, so that the desired resolution can be updated after initial construction
    private BasisPoint[] m_basisPoints;
    private double[] m_shapeParam;

    /// <summary>
    /// Arrays are copied element by element, so the copy's knots can change independently, but the
    /// new BasisPoint array holds the same BasisPoint objects.
    /// </summary>
    public CubicHermiteSpline(CubicHermiteSpline source)
    {
      if (source == null)
        return;
      m_basisPoints = source.m_basisPoints == null ? null : new BasisPoint[source.m_basisPoints.Length];
      source.m_basisPoints?.CopyTo(m_basisPoints, 0);
      m_x = source.m_x == null ? null : new double[source.m_x.Length];
      m_y = source.m_y == null ? null : new double[source.m_y.Length];
      source.m_x?.CopyTo(m_x, 0);
      source.m_y?.CopyTo(m_y, 0);
      m_length = source.m_length;
      m_shapeParam = new double[4];
      source.m_shapeParam.CopyTo(m_shapeParam, 0);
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

    /// <summary>
    /// With all three shape values at 0, each weight is 0.5, so a tangent averages the two
    /// neighbouring differences; m_length 0 makes GetValueAt return 0 until data arrives.
    /// </summary>
    public CubicHermiteSpline()
    {
      m_shapeParam = new double[4];
      m_tension = 0.0;
      m_bias = 0.0;
      m_continuity = 0.0;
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
      // t is the fraction of the way across the bracketing knots, e.g. knots 2 and 4 with x 3 give
      // t 0.5.
      var t = (x - m_x[loIndex]) / (m_x[hiIndex] - m_x[loIndex]);
      // Subtracting 2 gives a basis-point index, and GetValueAtIndex adds the 2 back; below 2 the
      // uint wraps and the addition wraps back, so the range check still sees the padded index.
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

      // Both arrays need at least two entries because the end padding reads x[1] and x[count - 2];
      // shorter input throws IndexOutOfRangeException.
      if (null == x || null == y)
      {
        throw new ArgumentException("Input array to CubicHermiteSpline was null.");
      }

      var numBasisPoints = x.Length;
      if (numBasisPoints != y.Length)
      {
        throw new ArgumentException(string.Format("The length of the input arrays to CubicHermiteSpline were of different length (length of X={0:D}, length of Y={1:D}).", numBasisPoints, y.Length));
      }

      var count = (uint)numBasisPoints;
      // Sorts the caller's arrays in place, so the caller sees them reordered; the basis points
      // below are taken after sorting.
      SortData(x, y);

      m_basisPoints = new BasisPoint[x.Length];

      for (var index = 0; index < x.Length; ++index)
      {
        m_basisPoints[index] = new BasisPoint(x[index], y[index]);
      }

      // The end spacing is continued linearly for two knots at each end so that the first and last
      // real segments have tangent neighbours, e.g. x {1,2,4} becomes {-1,0,1,2,4,6,8}.
      m_x = new double[count + 4U];

      for (var index = 0U; index < count; ++index)
      {
        m_x[(int)index + 2] = x[(int)index];
      }

      m_x[1] = x[0] * 2.0 - x[1];
      m_x[0] = m_x[1] * 2.0 - x[0];
      m_x[(int)count + 2] = x[(int)count - 1] * 2.0 - x[(int)count - 2];

      m_x[(int)count + 3] = m_x[(int)count + 2] * 2.0 - x[(int)count - 1];

      m_y = new double[count + 4U];

      for (var index = 0U; index < count; ++index)
      {
        m_y[(int)index + 2] = y[(int)index];
      }

      // The same rule pads y, e.g. y {0,1,4} becomes {-2,-1,0,1,4,7,10}.
      m_y[1] = y[0] * 2.0 - y[1];
      m_y[0] = m_y[1] * 2.0 - y[0];
      m_y[(int)count + 2] = y[(int)count - 1] * 2.0 - y[(int)count - 2];

      m_y[(int)count + 3] = m_y[(int)count + 2] * 2.0 - y[(int)count - 1];

      xMin = x[0];
      xMax = x[(int)count - 1];
      m_length = count + 4U;
      m_lastLoIndex = -1;
      m_lastHiIndex = -1;
    }

    /// <summary>
    /// Returns the original data inputted at construction or when the BasisPoints property is set
    /// </summary>
    public virtual BasisPoint[] BasisPoints
    {
      // The getter returns the internal array itself; the setter splits the points into new
      // arrays, so sorting does not reorder the caller's array.
      get => this.m_basisPoints;
      set
      {
        double[] x = new double[value.Length];
        double[] y = new double[value.Length];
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

      // Length is the padded length, and the keyed x and y entries list the padded arrays, so 3
      // basis points give 7 of each; SetParameters expects this layout.
      dictionary.Add("Length", m_length);
      dictionary.Add("Tension", m_tension);
      dictionary.Add("Bias", m_bias);
      dictionary.Add("Continuity", m_continuity);

      for (var key = 0U; key < m_length; ++key)
      {
        dictionary.Add(string.Format("m_x ({0:D})", key), m_x[(int)key]);
        dictionary.Add(string.Format("m_y ({0:D})", key), m_y[(int)key]);
      }
      GC.KeepAlive(this);
      return dictionary;
    }

    public override void SetParameters(Dictionary<string, double> parameters)
    {
      // Every key and weight is checked and collected into local arrays before any field is
      // assigned, so a failure throws without changing the spline.
      if (!parameters.TryGetValue("Length", out var numBasisPoints))
      {
        throw new ArgumentException("Failed to find the Length in CubicHermiteSpline::SetParameters.");
      }

      if (!parameters.TryGetValue("Tension", out var tension))
      {
        throw new ArgumentException("Failed to find the Tension in CubicHermiteSpline::SetParameters.");
      }

      if (!IsValidTensionBiasOrContinuityValue(tension))
      {
        throw new ArgumentException("Tension specified in input to CubicHermiteSpline::SetParameters is larger than 1.0.");
      }

      if (!parameters.TryGetValue("Bias", out var bias))
      {
        throw new ArgumentException("Failed to find the Bias in CubicHermiteSpline::SetParameters.");
      }

      if (!IsValidTensionBiasOrContinuityValue(bias))
      {
        throw new ArgumentException("Bias specified in input to CubicHermiteSpline::SetParameters is larger than 1.0.");
      }

      if (!parameters.TryGetValue("Continuity", out var continuity))
      {
        throw new ArgumentException("Failed to find the Continuity in CubicHermiteSpline::SetParameters.");
      }

      if (!IsValidTensionBiasOrContinuityValue(continuity))
      {
        throw new ArgumentException("Continuity specified in input to CubicHermiteSpline::SetParameters is larger than 1.0.");
      }

      var length = (uint)numBasisPoints;
      var xValues = new double[(int)length];
      var yValues = new double[(int)length];

      for (var index = 0U; index < length; ++index)
      {
        var xKey = string.Format("m_x ({0:D})", index);
        if (!parameters.TryGetValue(xKey, out xValues[(int)index]))
        {
          throw new ArgumentException("Failed to find the " + xKey + " in CubicHermiteSpline::SetParameters.");
        }

        var yKey = string.Format("m_y ({0:D})", index);
        if (parameters.TryGetValue(yKey, out yValues[(int)index]))
        {
          continue;
        }

        throw new ArgumentException("Failed to find the " + yKey + " in CubicHermiteSpline::SetParameters.");
      }

      m_length = length;
      m_tension = tension;
      m_bias = bias;
      m_continuity = continuity;
      m_x = xValues;
      m_y = yValues;
      // Basis points and x limits are rebuilt only when more than the four padding entries are
      // present, by dropping two at each end; e.g. Length 7 gives 3 points, with xMin at index 2
      // and xMax at index 4.
      if (length > 4U)
      {
        m_basisPoints = new BasisPoint[(int)length - 4];
        for (var index = 0; index < (int)length - 4; ++index)
        {
          m_basisPoints[index] = new BasisPoint(xValues[index + 2], yValues[index + 2]);
        }
        xMin = xValues[2];
        xMax = xValues[(int)length - 3];
      }
      m_lastLoIndex = -1;
      m_lastHiIndex = -1;
      UpdateShapeParameters();
    }

    /// <summary>
    /// Weights 0 and 1 multiply the differences before and after a segment's start knot, and
    /// weights 2 and 3 those around its end knot; tension 1 makes all four 0, which gives flat
    /// tangents.
    /// </summary>
    private void UpdateShapeParameters()
    {
      m_shapeParam[0] = (1d - m_tension) * 0.5 * (m_bias + 1d) * (m_continuity + 1d);
      m_shapeParam[1] = (1d - m_tension) * 0.5 * (1d - m_bias) * (1d - m_continuity);
      m_shapeParam[2] = (1d - m_tension) * 0.5 * (m_bias + 1d) * (1d - m_continuity);
      m_shapeParam[3] = (1d - m_tension) * 0.5 * (1d - m_bias) * (m_continuity + 1d);
    }

    /// <summary>
    /// Evaluates the segment from padded knot idx to idx + 1, after the shift, at t from 0 to 1,
    /// returning the start y at t 0 and the end y at t 1; tangents are in y units per segment and
    /// are not divided by knot spacing.
    /// </summary>
    private double GetValueAtIndex(uint idx, double t)
    {
      idx += 2U;
      // Only segments starting between padded index 2 and m_length - 3 are evaluated; any other
      // index returns 0.
      if (idx <= 1U || idx >= m_length - 2U)
      {
        return 0.0;
      }

      var tSquared = t * t;
      var tCubed = tSquared * t;
      var mY = m_y;

      var startValue = mY[(int)idx];
      var endValue = mY[(int)idx + 1];
      var delta = endValue - startValue;

      var mShapeParam = this.m_shapeParam;
      // With all weights at 0.5, y values 0, 1 and 4 at idx - 1, idx and idx + 1 give a start
      // tangent of 0.5*1 + 0.5*3 = 2.
      var startTangent = (startValue - mY[(int)idx - 1]) * mShapeParam[0] + mShapeParam[1] * delta;
      var t0 = tCubed * 2.0;
      var t1 = tSquared * 3.0;

      // These are the Hermite basis terms: 2t³-3t²+1 and -2t³+3t² weight the end values, and
      // t³-2t²+t and t³-t² weight the tangents.
      var startTangentTerm = startTangent * (tCubed - tSquared * 2.0 + t);
      var startValueTerm = (t0 - t1 + 1.0) * startValue;
      var endTangentTerm = ((mY[(int)idx + 2] - endValue) * mShapeParam[3] + mShapeParam[2] * delta) * (tCubed - tSquared);
      var endValueTerm = (t1 - t0) * endValue;
      return startTangentTerm + startValueTerm + endTangentTerm + endValueTerm;
    }

    /// <summary>
    /// Finds neighbouring padded indices around x by a binary search over the whole padded array,
    /// after first reusing the last interval when x still falls in it; over {-1,0,1,2,4,6,8}, x 3
    /// gives lo 3 and hi 4.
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
      // A zero-width interval would make t a division by zero, so this throws instead and leaves
      // the cache unchanged.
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
    /// A bubble sort that swaps x and y together so that pairs stay matched; equal x values are
    /// never swapped and keep their input order.
    /// </summary>
    private void SortData(double[] x, double[] y)
    {
      bool swapped;
      do
      {
        swapped = false;
        for (var index = 1; index < x.Length; ++index)
        {
          var previousIndex = index - 1;
          if (x[index] < x[previousIndex])
          {
            var previousX = x[previousIndex];
            var previousY = y[previousIndex];
            x[previousIndex] = x[index];
            y[previousIndex] = y[index];
            x[index] = previousX;
            y[index] = previousY;
            swapped = true;
          }
        }
      }
      while (swapped);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static bool IsValidTensionBiasOrContinuityValue(double value)
    {
      // NaN is rejected, and both ends, -1 and +1, are allowed.
      return Math.Abs(value) <= 1.0 && !double.IsNaN(value);
    }
  }
}
