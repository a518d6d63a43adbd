/*
 * Lays out every monitor's samples from a list of monitor groups as one wide CSV table. Each
 * monitor gets its own block of columns: a timestamp, a time offset, then one column per parameter
 * dimension. WriteHeader writes two header rows, the monitor names and then the column titles.
 * WriteData then writes one row per sample index and keeps going while the previous row filled at
 * least one value cell. Both methods verify FileOptions first and walk the groups and their
 * monitors in list order, so call WriteHeader before WriteData on the same writer.
 */
namespace RalleLin.LongTermTracking.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using RalleLin.LongTermTracking;

    public class CSVFileWriter : LongTermTestIO
    {
        /// <summary>
        /// The list is held by reference, so groups added or changed after construction show up in
        /// later writes.
        /// </summary>
        private LinkedList<ParameterMonitorGroup> _monitorGroups;

        public CSVFileWriter(LinkedList<ParameterMonitorGroup> monitorGroups)
        {
            // A null list is rejected; an empty list is accepted and gives header rows that hold
            // only the line break.
            if (monitorGroups == null)
            {
                throw new ArgumentException("Passes a null data set to LongTermTest_CSVFileWriter. This is an illegal argument!");
            }

            _monitorGroups = monitorGroups;
        }

        #region Writer methods

        /// <summary>
        /// Row one puts the monitor's ToString at the start of its block and pads the rest with
        /// empty cells. Row two writes the column titles. For a monitor with two parameter names A
        /// and B, row one is "M;;;" and row two is "Timestamp;Time [s];A;B", so both are four cells
        /// wide and M sits above Timestamp.
        /// </summary>
        public void WriteHeader(TextWriter writer)
        {
            this.FileOptions.Verify();
            bool isFirstParameterMonitor = true;
            foreach (ParameterMonitorGroup monitorGroup in _monitorGroups)
            {
                foreach (IParameterMonitor monitor in monitorGroup.GetAllMonitors())
                {
                    // Monitors with no monitored parameters get no columns in either header row.
                    if (!ParameterMonitorHasNoParameters(monitor))
                    {
                        // The separator goes before every block except the first, so the row does
                        // not start with an empty cell.
                        if (!isFirstParameterMonitor)
                        {
                            writer.Write(this.FileOptions.ColumnSeparator);
                        }
                        isFirstParameterMonitor = false;
                        writer.Write(monitor);
                        // This separator plus one per parameter name pads row one to the same
                        // width as the block in row two.
                        writer.Write(this.FileOptions.ColumnSeparator);
                        
                        for(int j = 0; j < GetParameterNames(monitor).Count(); j++)
                        {
                            writer.Write(this.FileOptions.ColumnSeparator);
                        }
                    }
                }
            }

            writer.Write(this.FileOptions.NewLine);

            // Reset so that the second row also starts without a leading separator.
            isFirstParameterMonitor = true;
            foreach (ParameterMonitorGroup monitorGroup in _monitorGroups)
            {
                foreach (IParameterMonitor monitor in monitorGroup.GetAllMonitors())
                {
                    if (!ParameterMonitorHasNoParameters(monitor))
                    {
                        if (!isFirstParameterMonitor)
                        {
                            writer.Write(this.FileOptions.ColumnSeparator);
                        }
                        isFirstParameterMonitor = false;
                        writer.Write(s_timeStamp + this.FileOptions.ColumnSeparator + s_time);
                        WriteAllParameterNames(writer, GetParameterNames(monitor));
                    }
                }
            }

            writer.Write(this.FileOptions.NewLine);
        }

        public void WriteData(TextWriter writer)
        {
            this.FileOptions.Verify();
            bool isFirstParameterMonitor = true;
            // Starts true only so the loop runs at least once; each pass clears it and sets it
            // again when any series still has a sample at lineNumber.
            bool dataWritten = true;
            uint lineNumber = 0;
            while (dataWritten)
            {
                dataWritten = false;
                foreach (ITimeSeries[] series in GetTimeSeriesGroupsInList())
                {
                    if (!isFirstParameterMonitor)
                    {
                        writer.Write(this.FileOptions.ColumnSeparator);
                    }
                    isFirstParameterMonitor = false;
                    // The time cells come from the first series in the monitor's array that still
                    // has a sample at this row; if none has one, a single separator leaves both
                    // time cells empty.
                    bool timeInfoWritten = false;
                    foreach (ITimeSeries timeSeries in series)
                    {
                        if (timeSeries.Length > lineNumber)
                        {
                            writer.Write(WriteTimeInfo(timeSeries, lineNumber));
                            timeInfoWritten = true;
                            break;
                        }
                    }
                    if (!timeInfoWritten)
                    {
                        writer.Write(this.FileOptions.ColumnSeparator);
                    }

                    foreach (ITimeSeries timeSeries in series)
                    {
                        uint maximumDimension = timeSeries.GetMaximumDimension();
                        // A series reporting zero dimensions still takes one empty cell, matching
                        // the single name GetParameterNames gives it.
                        if (maximumDimension == 0)
                        {
                            writer.Write(this.FileOptions.ColumnSeparator);
                        }
                        else
                        {
                            for (uint dim = 0; dim < maximumDimension; ++dim)
                            {
                                writer.Write(this.FileOptions.ColumnSeparator);
                                // Series shorter than this row leave their cells empty, but the
                                // separators are still written so later columns stay aligned.
                                if (timeSeries.Length > lineNumber)
                                {
                                    dataWritten = true;
                                    // A NaN sample also leaves its cell empty instead of printing
                                    // "NaN".
                                    if (!Double.IsNaN(timeSeries.Value(dim, lineNumber)))
                                    {
                                        writer.Write(FormatValue(timeSeries.Value(dim, lineNumber), timeSeries.OriginalDataType()));
                                    }
                                }
                            }
                        }
                    }
                }

                writer.Write(this.FileOptions.NewLine);
                // Reset so the first block of the next row again starts without a separator.
                isFirstParameterMonitor = true;
                lineNumber++;
            }
        }

        /// <summary>
        /// Monitors whose series array is null or empty are left out, so they get no data columns.
        /// </summary>
        private LinkedList<ITimeSeries[]> GetTimeSeriesGroupsInList()
        {
            LinkedList<ITimeSeries[]> result = new LinkedList<ITimeSeries[]>();
            foreach (ParameterMonitorGroup monitorGroup in _monitorGroups)
            {
                foreach (IParameterMonitor monitor in monitorGroup.GetAllMonitors())
                {
                    ITimeSeries[] series = monitor.GetTimeSeriesData();
                    if (series != null && series.Length != 0)
                    {
                        result.AddLast(series);
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
