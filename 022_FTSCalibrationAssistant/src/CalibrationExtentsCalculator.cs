/*
 * Computes axis ranges for a calibration plot and writes them into the range arrays of the plot
 * properties; rows 0 and 1 are the vertical axes, row 2 the horizontal one, column 0 the lower
 * limit and column 1 the upper. SetPlotProperties must be called before any extent method. Each
 * vertical pass scans the data into the range and checks it. Only when the range is usable does it
 * add margins and round the range to grid divisions.
 */
using System;
using System.Diagnostics.Contracts;
using System.Dynamic;

using LinePlot;
using DortaTo;
using DataPlot;

namespace FTSCalibrationAssistant
{
  class CalibrationExtentsCalculator : IExtentsCalculator
  {
    protected PlotProperties m_plotProperties;
    protected PlotScaleCalculator m_plotScaler;
    protected WorkSet m_workSet;

    public CalibrationExtentsCalculator()
    {
      m_plotProperties = null;
      m_workSet = null;
      m_plotScaler = new PlotScaleCalculator();
    }
    
    public virtual void SetPlotScaleCalculator(PlotScaleCalculator scaleCalculator)
    {
    }

    public virtual void SetPlotProperties(PlotProperties p)
    {
      m_plotProperties = p;
    }

    public virtual void SetData(WorkSet workSet)
    {
      m_workSet = workSet;
    }

    public virtual void GetFullVerticalExtent()
    {
      if (null != m_workSet)
      {
        // GetViewRange hands back the live array, so the scan below fills currentRange itself.
        double[,] currentRange = this.GetViewRange(true);
        GetDataSetExtentsH(0, true);
        // False means the scanned range is usable; it is then widened, snapped and checked again.
        if (!AssertRangeIsAcceptable(currentRange, 0))
        {
          AddMarginSpaceH(currentRange, 0);
          SetReasonableDivisionSpacing(currentRange, 0);
          AssertRangeIsAcceptable(currentRange, 0);
          GetDataSetExtentsH(1, true);
          if (!AssertRangeIsAcceptable(currentRange, 1))
          {
            AddMarginSpaceH(currentRange, 1);
            SetReasonableDivisionSpacing(currentRange, 1);
            AssertRangeIsAcceptable(currentRange, 1);
          }
        }
      }
    }

    /// <summary>
    /// Without data the horizontal axis falls back to 0..10.
    /// </summary>
    public virtual void GetFullHorizontalExtent()
    {
      WorkSet workSet = m_workSet;
      if (null == workSet)
      {
        m_plotProperties.fullPlotRange[2, 0] = 0;
        m_plotProperties.fullPlotRange[2, 1] = 10;
      }
      else
      {
        m_plotProperties.fullPlotRange[2, 0] = workSet.XMin;
        m_plotProperties.fullPlotRange[2, 1] = m_workSet.XMax;
      }
    }

    /// <summary>
    /// Works on the zoom range; the enum value is used directly as the row index.
    /// </summary>
    public virtual void GetCurrentVerticalExtent(VerticalAxis axis)
    {
      var currentRange = GetViewRange(false);
      GetDataSetExtentsH((int)axis, false);
      if (!AssertRangeIsAcceptable(currentRange, (int)axis))
      {
        AddMarginSpaceH(currentRange, (int)axis);
        SetReasonableDivisionSpacing(currentRange, (int)axis);
        AssertRangeIsAcceptable(currentRange, (int)axis);
      }
    }

    public virtual void CalculateXIndexRange(DataSet xAxisData, uint channelIndex, bool checkXaxisMinAndMaxValue)
    {
    }

    /// <summary>
    /// Limits start at +1e9 and -1e9 so any value replaces them; with no values they stay inverted,
    /// and AssertRangeIsAcceptable then resets them to 0..10.
    /// </summary>
    protected void GetDataSetExtentsH(int axis, bool useFullRange)
    {
      var workingRange = GetViewRange(useFullRange);
      double lowerXLimit = workingRange[2, 0];
      double upperXLimit = workingRange[2, 1];
      workingRange[axis, 0] = 1000000000;
      workingRange[axis, 1] = -1000000000;
      if (axis == 0)
      {
        int step = 0;
        double span = upperXLimit - lowerXLimit;
        double value;
        do
        {
          // Takes 100 samples including both ends: step 0 hits lowerXLimit and step 99 hits
          // upperXLimit, so limits 0 and 99 give 0, 1, ..., 99.
          value = m_workSet.m_interpolation.GetValueAt(step * span / 99 + lowerXLimit);
          workingRange[0, 0] = Math.Min(workingRange[0, 0], value);
          workingRange[0, 1] = Math.Max(workingRange[0, 1], value);
          step++;
        }
        while (step < 100);
      }
      else
      {
        for (int index = 0; index < m_workSet.m_derivativeX.Length; index++)
        {
          double value = m_workSet.m_derivativeY[index];
          workingRange[axis, 0] = Math.Min(workingRange[axis, 0], value);
          workingRange[axis, 1] = Math.Max(workingRange[axis, 1], value);
        }
      }
      // A span under 0.1 is padded by 0.05 per side, so a span of 0.02 becomes 0.12.
      if (workingRange[axis, 1] - workingRange[axis, 0] < 0.1)
      {
        workingRange[axis, 0] = workingRange[axis, 0] - 0.05;
        workingRange[axis, 1] = workingRange[axis, 1] + 0.05;
      }
    }

    /// <summary>
    /// Margins are fractions of the span: 0..10 with marginSpaceY values 0.1 and 0.05 becomes
    /// -1..10.5.
    /// </summary>
    protected void AddMarginSpaceH(double[,] plotRange, int axis)
    {
      double range = plotRange[axis, 1] - plotRange[axis, 0];
      double margin = m_plotProperties.marginSpaceY[0] * range;
      plotRange[axis, 0] = plotRange[axis, 0] - margin;
      margin = m_plotProperties.marginSpaceY[1] * range;
      plotRange[axis, 1] = plotRange[axis, 1] + margin;
    }

    protected void SetReasonableDivisionSpacing(double[,] plotRange, int axis)
    {
      m_plotScaler.MakeReasonableDivisionSpacing(plotRange, axis, m_plotProperties.m_GridDensity);
    }

    /// <summary>
    /// Returns true only when it changed the range: a zero-width range is widened by about 0.1 per
    /// side, and an inverted one is reset to 0..10.
    /// </summary>
    protected static bool AssertRangeIsAcceptable(double[,] plotRange, int axis)
    {
      if (Math.Abs(plotRange[axis, 1] - plotRange[axis, 0]) < double.Epsilon)
      {
        plotRange[axis, 0] = plotRange[axis, 0] - 0.10000000149011612;
        plotRange[axis, 1] = plotRange[axis, 1] + 0.10000000149011612;
        return true;
      }
      if (plotRange[axis, 1] < plotRange[axis, 0])
      {
        plotRange[axis, 1] = 10;
        plotRange[axis, 0] = 0;
        return true;
      }
      return false;
    }

    protected double[,] GetViewRange(bool fullRange)
    {
      if (fullRange)
      {
        return m_plotProperties.fullPlotRange;
      }
      return m_plotProperties.zoomRange;
    }
  }
}
