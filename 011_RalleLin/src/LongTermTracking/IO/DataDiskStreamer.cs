/*
 * Appends one monitor's samples to a text writer a few rows at a time, as new samples come in. The
 * shared RealTimeFileStream stores, per monitor, how many sample rows are already written. A count
 * of zero makes Write emit a two-line header first. The count also tells WriteData where to
 * resume, and WriteData raises it after writing, so repeated calls add only rows that were not
 * written before.
 */
namespace RalleLin.LongTermTracking.IO
{
    using System;
    using System.IO;

    public class DataDiskStreamer : LongTermTestIO
    {
        /// <summary>
        /// Per-monitor counts of written rows; they decide when the header is written and where
        /// data resumes.
        /// </summary>
        private RealTimeFileStream _stream;

        public DataDiskStreamer(RealTimeFileStream stream)
        {
            if (stream == null)
            {
                throw new ArgumentException("Passes a null stream to LongTermTest_DataDiskStreamer. This is an illegal argument!");
            }
            _stream = stream;
        }

        public void Write(TextWriter writer, IParameterMonitor updatedMonitor)
        {
            if (updatedMonitor == null)
            {
                throw new ArgumentException("Oups, a request was made to long the data of a null parameter monitor to disk!", "updatedMonitor");
            }
            if (writer == null)
            {
                throw new ArgumentException("Cannot stream long term data to disk using a null text writer!", "writer");
            }
            // A count of zero means no data rows have been recorded for this monitor, so the
            // header goes first.
            if (_stream.GetNumberOfLinesWrittenToFile(updatedMonitor) == 0)
            {
                WriteHeader(writer, updatedMonitor);
            }
            WriteData(writer, updatedMonitor);
        }

        #region Helper methods
        /// <summary>
        /// Writes the monitor's name line and the column-title line. The count is then set to zero
        /// so data starts at the first sample.
        /// </summary>
        private void WriteHeader(TextWriter writer, IParameterMonitor updatedMonitor)
        {
            writer.Write(updatedMonitor.ToString());
            writer.Write(this.FileOptions.NewLine);
            writer.Write(s_timeStamp + this.FileOptions.ColumnSeparator + s_time);
            WriteAllParameterNames(writer, GetParameterNames(updatedMonitor));
            writer.Write(this.FileOptions.NewLine);
            _stream.SetNumberOfLinesWritten(updatedMonitor, 0);
        }

        private void WriteData(TextWriter writer, IParameterMonitor updatedMonitor)
        {
            ITimeSeries[] series = updatedMonitor.GetTimeSeriesData();

            if (series == null || series.Length == 0)
            {
                return;
            }

            // Continues from the saved line count, and series[0] sets the number of rows. A series
            // that is shorter than series[0] gets empty cells for its missing rows.
            for (uint lineNumber = _stream.GetNumberOfLinesWrittenToFile(updatedMonitor); lineNumber < series[0].Length; ++lineNumber)
            {
                // Every row takes its timestamp and time offset from series[0].
                writer.Write(WriteTimeInfo(series[0], lineNumber));
                foreach (ITimeSeries timeSeries in series)
                {
                    // A zero-dimension series still takes one empty cell, so the columns match the
                    // header names.
                    if (timeSeries.GetMaximumDimension() == 0)
                    {
                        writer.Write(this.FileOptions.ColumnSeparator);
                    }
                    for (uint dim = 0; dim < timeSeries.GetMaximumDimension(); ++dim)
                    {
                        writer.Write(this.FileOptions.ColumnSeparator);
                        if (lineNumber < timeSeries.Length)
                        {
                            writer.Write(FormatValue(timeSeries.Value(dim, lineNumber), timeSeries.OriginalDataType()));
                        }
                    }
                }
                writer.Write(this.FileOptions.NewLine);
            }
            // Storing series[0].Length makes the next call resume after this one. For example, if
            // 5 rows are written now and the series grows to 8, the next call writes rows 5 to 7.
            _stream.SetNumberOfLinesWritten(updatedMonitor, series[0].Length);
        }
        #endregion
    }
}
