/*
 * Builds a trend line from one time series in one of two ways. A polynomial fit, the default with
 * Parameter 1, is returned as a function over the series' time span. A moving average is returned
 * as a new series with the original timestamps. Type selects the kind and Parameter is its
 * setting. For a polynomial, Parameter is the order; for a moving average, it is passed to
 * SmoothData. GetTrendLine chooses the path and copies the source's name and comment onto the
 * result.
 */
using System;
using SelteTia;
using RalleLin.Data;
using RalleLin.MathFunctions;
using DortaTo;

namespace RalleLin.LongTermTracking
{
    /// <summary>
    /// Encapsulates properties and behaviors of trend lines that can
    /// be generated from a time series of monitored data.
    /// </summary>
    internal sealed class TimeSeriesTrendLine
    {
        private ITimeSeries _data;

        public TimeSeriesTrendLine(ITimeSeries data)
        {
            _data = data;
            Type = TrendLineType.Polynomial;
            Parameter = 1;
        }

        public TrendLineType Type { get; set; }
        public int Parameter { get; set; }

        public TraceDataTrendLine GetTrendLine()
        {
            // Fitting, smoothing and SetProperties all need at least one sample; SetProperties
            // reads index Length - 1.
            if (_data == null || _data.Length == 0)
                throw new InvalidOperationException("Cannot generate a trend from an empty time series");

            TraceDataTrendLine result = null;
            // Every type except MovingAverage takes the function path.
            if (OutputIsFunction())
                result = new TraceDataTrendLine(GenerateFunction());
            else
                result = new TraceDataTrendLine(GenerateTimeSeries());

            if (result != null)
            {
                result.Name = _data.Name;
                result.Comment = _data.Comment;
            }
            return result;
        }

        private bool OutputIsFunction()
        {
            return Type != TrendLineType.MovingAverage;
        }

        private TraceDataFunction GenerateFunction()
        {
            if (Type == TrendLineType.Polynomial)
            {
                LibraryMath lib = new LibraryMath();
                // Time offsets are the x values and the samples the y values. Parameter is cast to
                // uint as the polynomial order, so the default 1 fits a straight line.
                double[] coefficients = lib.FitPolynomial(_data.TimeOffsets(), _data.Values(), (uint)Parameter);
                IFunction function = new Function(new Polynomial { order = (uint)Parameter, coefficients = coefficients });

                SetProperties(function);

                return new TraceDataFunction(function);
            }
            return null;
        }
        private TraceDataTimeSeries GenerateTimeSeries()
        {
            if (Type == TrendLineType.MovingAverage)
            {
                // Only one-dimensional series are smoothed, since the copy below reads Value(i)
                // with no dimension index.
                if (_data.Dimension() > 1u)
                {
                    throw new InvalidOperationException("Cannot generate a trend line for a multi dimensional data set.");
                }
                LibraryMath lib = new LibraryMath();

                double[] sourceData = new double[_data.Length];
                System.DateTime[] timestamps = new System.DateTime[_data.Length];
                for (uint i = 0; i < _data.Length; i++)
                {
                    sourceData[i] = _data.Value(i);
                    timestamps[i] = _data.TimeStamp(i);
                }

                double[] smoothedData = lib.SmoothData(sourceData, (int)SmoothType.MovingAverage, Parameter, 1);

                // The smoothed values keep the source timestamps and unit.
                return new TraceDataTimeSeries(new OfflineTimeSeries(timestamps, smoothedData) { Unit = _data.Unit });
            }
            return null;
        }

        private void SetProperties(IFunction f)
        {
            // The function's domain runs from the first to the last time offset, so offsets from 0
            // s to 120 s give XMin 0 and XMax 120, with seconds as the input unit.
            f.XMin = _data.TimeOffset(0);
            f.XMax = _data.TimeOffset(_data.Length - 1);
            f.OutputUnit = _data.Unit;
            f.InputUnit = new Second();
        }
    }
}
