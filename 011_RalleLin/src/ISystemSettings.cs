/*
 * Settable global settings: operator name and library, text-file column separator and newline,
 * instrument sleep minutes, a trace-logging flag and the software version.
 */
using System;

namespace RalleLin
{
    public interface ISystemSettings
    {
        String OperatorName { get; set; }
        String OperatorLibrary { get; set; }
        String TextFileColumnSeparator { get; set; }
        String TextFileNewLine { get; set; }
        uint InstrumentSleepTimeMinutes { get; set; }

        bool LogTraceLogMessages { get; set; }

        String SoftwareVersion { get; set; }
    }
}
