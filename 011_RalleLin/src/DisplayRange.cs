using System;
using RalleLin.Data;

namespace RalleLin
{
  /// <summary>
  /// Represents an x axis range with a low value, a high value and a Unit
  /// </summary>
  public struct DisplayRange
  {
    private XAxisRange _xRange, _yRange;

    /// <summary>
    /// Constructor for a display range
    /// </summary>
    /// <param name="minXValue">The low value on the x axis</param>
    /// <param name="maxXValue">The high value on the x axis</param>
    public DisplayRange(Double minXValue, Double maxXValue, Double minYValue, Double maxYValue)
    {
      // This overload sets both axes to Unit.noUnit.
      _xRange = new XAxisRange(minXValue, maxXValue, Unit.noUnit);
      _yRange = new XAxisRange(minYValue, maxYValue, Unit.noUnit);
    }

    /// <summary>
    /// Constructor for a display range
    /// </summary>
    /// <param name="minXValue">The low value on the x axis</param>
    /// <param name="maxXValue">The high value on the x axis</param>
    /// <param name="xAxisUnit">The Unit associated with the x axis values</param>
    public DisplayRange(Double minXValue, Double maxXValue, Unit xAxisUnit,
      Double minYValue, Double maxYValue, Unit yAxisUnit)
    {
      _xRange = new XAxisRange(minXValue, maxXValue, xAxisUnit);
      _yRange = new XAxisRange(minYValue, maxYValue, yAxisUnit);
    }

    /// <summary>
    /// The X axis low value
    /// </summary>
    public double XMin
    {
      get { return _xRange.Low; }
    }

    /// <summary>
    /// The X axis high value
    /// </summary>
    public double XMax
    {
      get { return _xRange.High; }
    }

    /// <summary>
    /// The X axis unit
    /// </summary>
    public Unit XAxisUnit
    {
      get { return _xRange.Unit; }
    }

    /// <summary>
    /// The Y axis low value
    /// </summary>
    public double YMin
    {
      get { return _yRange.Low; }
    }

    /// <summary>
    /// The Y axis high value
    /// </summary>
    public double YMax
    {
      get { return _yRange.High; }
    }

    /// <summary>
    /// The Y axis unit
    /// </summary>
    public Unit YAxisUnit
    {
      get { return _yRange.Unit; }
    }

    public override Int32 GetHashCode()
    {
      return _xRange.GetHashCode() * 23 + _yRange.GetHashCode();
    }

    /// <summary>
    /// Not an override of Object.Equals; axis equality here depends on the excitation wavelength.
    /// </summary>
    public Boolean Equals(Object obj, Double excitationWavelength)
    {
      if (!(obj is DisplayRange))
      {
        return false;
      }

      DisplayRange range = (DisplayRange)obj;

      // Both axes must match; the range comparison receives the excitation wavelength.
      return range._xRange.Equals(_xRange, excitationWavelength) && range._yRange.Equals(_yRange, excitationWavelength);
    }

    public Boolean Equals(DisplayRange other, Double excitationWavelength)
    {
      return other._xRange.Equals(_xRange, excitationWavelength) && other._yRange.Equals(_yRange, excitationWavelength);
    }

    public override String ToString()
    {
      String[,] xRange = Formatting.NumberFormat.FormatValuesSeparateUnit(new double[2] { _xRange.Low, _xRange.High }, _xRange.Unit);
      String[,] yRange = Formatting.NumberFormat.FormatValuesSeparateUnit(new double[2] { _yRange.Low, _yRange.High }, _yRange.Unit);
      // The two axes go on separate lines joined by "\r\n".
      return "X: " + xRange[0, 0] + " to " + xRange[1, 0] + "\r\n" + "Y: " + yRange[0, 0] + " to " + yRange[1, 0];
    }
  }
}
