/*
 * Holds library-wide settings: operator details, text file separators, instrument sleep time,
 * trace logging and the software version, plus read-only queries for library version, limits and
 * the trace log tail.
 */
using System;
using System.Runtime.InteropServices;

namespace SelteTia
{
    public interface ILibSettings
    {
        String OperatorName { get; set; }
        String OperatorLibrary { get; set; }
        String TextFileColumnSeparator { get; set; }
        String TextFileNewLine { get; set; }
        uint InstrumentSleepTimeMinutes { get; set; }
        bool LogTraceLogMessages { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// Has no getter, so the value can only be assigned.
        /// </summary>
        uint TraceLogFileID { set; }

        string SoftwareVersion { get; set; }

        string GetLibVersion();
        int MaxNumberOfSpectrometers();
        int MaxNumberOfChannels();
        String GetTraceLogTail();
    }
}
