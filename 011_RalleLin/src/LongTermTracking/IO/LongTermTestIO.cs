/*
 * Base class for the CSV writers. It holds the file options and the formatting shared by header
 * names, time cells and values. Subclasses use ParameterMonitorHasNoParameters and
 * GetParameterNames to build headers, and WriteTimeInfo and FormatValue for each data row. This
 * gives both writers the same cell formats.
 */
namespace RalleLin.LongTermTracking.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using RalleLin.Formatting;
    using RalleLin.LongTermTracking.Parameters;

    public abstract class LongTermTestIO
    {
        /// <summary>
        /// A public mutable field filled with defaults by the constructor; CSVFileWriter calls
        /// Verify on it before each write.
        /// </summary>
        public TextFileOptions FileOptions;
        public static readonly string s_time = "Time [s]";
        public static readonly string s_timeStamp = "Timestamp";
        protected static readonly string s_space = " ";

        protected LongTermTestIO()
        {
            this.FileOptions = TextFileOptions.Default();
        }

        protected static Boolean ParameterMonitorHasNoParameters(IParameterMonitor monitor)
        {
            ParameterIdentifyer[] monitoredParameters = monitor.GetMonitoredParameters();
            return monitoredParameters == null || monitoredParameters.Length == 0;
        }

        protected void WriteAllParameterNames(TextWriter writer, IEnumerable<String> parameterNames)
        {
            foreach (string dataSet in parameterNames)
            {
                writer.Write(this.FileOptions.ColumnSeparator + dataSet);
            }
        }

        /// <summary>
        /// Returns two cells joined by the column separator: the timestamp in round-trip "o"
        /// format, then the offset in seconds in exponential form with nine decimals. For example,
        /// 1.5 s is written as 1.500000000E+000, using the current culture.
        /// </summary>
        protected string WriteTimeInfo(ITimeSeries timeSeries, uint lineNumber)
        {
            return String.Format("{0:o}{1:S}{2:E9}", timeSeries.TimeStamp(lineNumber), this.FileOptions.ColumnSeparator, timeSeries.TimeOffset(lineNumber));
        }

        /// <summary>
        /// Integer and boolean sources are printed with no decimals, so a stored 3.0 becomes "3"
        /// and 2.6 rounds to "3". All other types use the nine-decimal exponential form.
        /// </summary>
        protected String FormatValue(Double value, Type originalDataType)
        {
            if (TypeInformation.IsIntegerType(originalDataType) || TypeInformation.IsBooleanType(originalDataType))
                return String.Format("{0:F0}", value);
            return String.Format("{0:E9}", value);
        }

        /// <summary>
        /// Yields one name per parameter, or one per dimension when its series has more than one,
        /// each followed by the formatted unit. A parameter shown as "P" with a 3-dimension series
        /// gives P(0), P(1) and P(2). Assumes the series array lines up index for index with the
        /// parameter array and is at least as long. Being an iterator, it does its work only when
        /// enumerated.
        /// </summary>
        protected IEnumerable<String> GetParameterNames(IParameterMonitor monitor)
        {
            ITimeSeries[] timeSeries = monitor.GetTimeSeriesData();
            ParameterIdentifyer[] parameters = monitor.GetMonitoredParameters();
            for (int curIdx = 0; curIdx < parameters.Length; ++curIdx)
            {
                ParameterIdentifyer parameter = parameters[curIdx];
                ITimeSeries timeserie = timeSeries[curIdx];
                uint curParameterMaximumDimension = timeSeries[curIdx].GetMaximumDimension();
                if (curParameterMaximumDimension <= 1)
                {
                    yield return parameter?.ToString() + NumberFormat.FormatUnit(timeserie.Unit);
                }
                else
                {
                    for (int curParameterIdx = 0; curParameterIdx < curParameterMaximumDimension; ++curParameterIdx)
                    {
                        yield return parameter?.ToString() + "(" + curParameterIdx.ToString() + ")" + NumberFormat.FormatUnit(timeserie.Unit);
                    }
                }
            }
        }
    }
}
