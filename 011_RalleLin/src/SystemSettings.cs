using System;
using Root = SelteTia;

namespace RalleLin
{
    /// <summary>
    /// Class for accessing the libraries system settings.
    /// </summary>
    public class SystemSettings : ISystemSettings
    {
        /// <summary>
        /// Each property access builds a new library settings object; no state is cached in this
        /// class, so values always come from the library.
        /// </summary>
        private static Root.ILibSettings GetSettings()
        {
            return new Root.LibSettings();
        }

        /// <summary>
        /// Gets or sets the operator name.
        /// </summary>
        public string OperatorName
        {
            get { return GetSettings().OperatorName; }
            set { GetSettings().OperatorName = value; }
        }

        /// <summary>
        /// Gets the name of the operator library.
        /// </summary>
        public string OperatorLibrary
        {
            // The summary says get only, but a setter is present and forwards to the library.
            get { return GetSettings().OperatorLibrary; }
            set { GetSettings().OperatorLibrary = value; }
        }

        /// <summary>
        /// Gets or sets the column separator character in all test files.
        /// </summary>
        public string TextFileColumnSeparator
        {
            get { return GetSettings().TextFileColumnSeparator; }
            set { GetSettings().TextFileColumnSeparator = value; }
        }

        /// <summary>
        /// Gets or sets the newline character in all text files.
        /// </summary>
        public string TextFileNewLine
        {
            get { return GetSettings().TextFileNewLine; }
            set { GetSettings().TextFileNewLine = value; }
        }

        /// <summary>
        /// Gets or sets the delay between last measurement and instrument sleep.
        /// </summary>
        public uint InstrumentSleepTimeMinutes
        {
            get { return GetSettings().InstrumentSleepTimeMinutes; }
            set { GetSettings().InstrumentSleepTimeMinutes = value; }
        }

        /// <summary>
        /// Toggles a flag for saving of the current logged native messages to the trace log.
        /// </summary>
        public Boolean LogTraceLogMessages
        {
            get { return GetSettings().LogTraceLogMessages; }
            set { GetSettings().LogTraceLogMessages = value; }
        }

        /// <summary>
        /// Setter function that accepts an unsigned integer as ID for the TraceLog file when saving the trace log.
        /// </summary>
        public uint TraceLogFileID
        {
            // Write-only; there is no getter for the trace log file ID.
            set { GetSettings().TraceLogFileID = value; }
        }

        /// <summary>
        /// Gets the loaded library's version.
        /// </summary>
        /// <returns></returns>
        public String GetLibVersion()
        {
            return GetSettings().GetLibVersion();
        }

        /// <summary>
        /// Gets or sets the software version.
        /// </summary>
        public String SoftwareVersion
        {
            get { return GetSettings().SoftwareVersion; }
            set { GetSettings().SoftwareVersion = value; }
        }

        /// <summary>
        /// Gets the maximum number of spectrometers allowed.
        /// </summary>
        /// <returns></returns>
        public int MaxNumberOfSpectrometers()
        {
            return GetSettings().MaxNumberOfSpectrometers();
        }

        /// <summary>
        /// Gets the maximum number of channels supported.
        /// </summary>
        /// <returns></returns>
        public int MaxNumberOfChannels()
        {
            return GetSettings().MaxNumberOfChannels();
		}

        /// <summary>
        /// Gets the latest entries of the current trace log.
        /// </summary>
        public String GetTraceLogTail()
        {
            // Polled by TraceLogRetriever in a loop to feed the trace log display.
            return GetSettings().GetTraceLogTail();
        }
    }
}
