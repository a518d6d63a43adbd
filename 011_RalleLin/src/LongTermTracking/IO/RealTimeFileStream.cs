/*
 * Keeps the options for real-time output and, for each monitor, how many sample rows have already
 * been written. DataDiskStreamer reads the count to decide whether to write a header and where to
 * resume. Unknown monitors read as zero, and the counts live only as long as this instance.
 */
namespace RalleLin.LongTermTracking.IO
{
    using System;
    using System.Collections.Generic;
    using RalleLin.FileIO;

    public class RealTimeFileStream
    {
        #region Private Members
        LongTermFileStreamOptions _options;

        /// <summary>
        /// Keyed by the monitor object itself, so each monitor instance has its own count.
        /// </summary>
        Dictionary<IParameterMonitor, uint> _numberOfLinesWritten;
        #endregion

        #region Public Methods
        /// <summary>
        /// Defaults are a semicolon column separator, Windows line breaks and an empty directory.
        /// </summary>
        public RealTimeFileStream()
            : this(new LongTermFileStreamOptions() 
                    { ColumnSeparator = ";",
                      NewLine = FileSystem.NewLineWindows, 
                      Directory = String.Empty })
        {
        }

        public RealTimeFileStream(LongTermFileStreamOptions options)
        {
            _numberOfLinesWritten = new Dictionary<IParameterMonitor, uint>();
            _options = options;
        }
        #endregion

        #region Public Properties
        public LongTermFileStreamOptions Options
        {
            get
            {
                return _options;
            }
        }

        /// <summary>
        /// Null monitors are ignored; a new value replaces any earlier count.
        /// </summary>
        public void SetNumberOfLinesWritten(IParameterMonitor monitor, uint value)
        {
            if (monitor != null)
            {
                _numberOfLinesWritten[monitor] = value;
            }
        }

        /// <summary>
        /// Null or unknown monitors return zero, which DataDiskStreamer takes as "header not yet
        /// written".
        /// </summary>
        public uint GetNumberOfLinesWrittenToFile(IParameterMonitor monitor)
        {
            if (monitor != null && _numberOfLinesWritten.ContainsKey(monitor))
            {
                return _numberOfLinesWritten[monitor];
            }
            return 0;
        }
        #endregion
    }
}
