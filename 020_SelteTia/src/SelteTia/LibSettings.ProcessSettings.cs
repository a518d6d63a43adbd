/*
 * Process-wide library settings are exposed as virtual properties that read and write static state
 * on Module1, so every LibSettings instance sees and changes the same values. Setters turn null
 * into an empty string or, for the separator and new line, turn null or empty into a default. The
 * trace log tail is read under a lock on the log collection.
 */
using System;
using System.Linq;

namespace SelteTia
{
    /// <summary>
    /// Settings that the library keeps for the whole process.
    /// </summary>
    public partial class LibSettings
    {
        public virtual string OperatorName
        {
            get { return Module1.OperatorName; }
            // Null becomes an empty string, so this setter never stores null.
            set { Module1.OperatorName = value ?? string.Empty; }
        }

        public virtual string OperatorLibrary
        {
            get { return Module1.OperatorLibrary; }
            set { Module1.OperatorLibrary = value ?? string.Empty; }
        }

        public virtual string TextFileColumnSeparator
        {
            get { return Module1.TextFileColumnSeparator; }
            // A null or empty separator falls back to a comma rather than being stored.
            set { Module1.TextFileColumnSeparator = string.IsNullOrEmpty(value) ? "," : value; }
        }

        public virtual string TextFileNewLine
        {
            get { return Module1.TextFileNewLine; }
            // A null or empty value falls back to the platform's Environment.NewLine.
            set { Module1.TextFileNewLine = string.IsNullOrEmpty(value) ? Environment.NewLine : value; }
        }

        public virtual uint InstrumentSleepTimeMinutes
        {
            get { return Module1.InstrumentSleepTimeMinutes; }
            set { Module1.InstrumentSleepTimeMinutes = value; }
        }

        public virtual bool LogTraceLogMessages
        {
            get { return Module1.LogTraceLogMessages; }
            set { Module1.LogTraceLogMessages = value; }
        }

        public virtual string SoftwareVersion
        {
            get { return Module1.SoftwareVersion; }
            set { Module1.SoftwareVersion = value ?? string.Empty; }
        }

        /// <summary>
        /// The last lines of the library's trace log.
        /// </summary>
        public virtual string GetTraceLogTail()
        {
            // Locking the collection keeps Count and the enumeration consistent with any code that
            // locks the same object.
            lock (Module1.TraceLog)
            {
                // Skips all but the last 100 entries. With 30 entries, Count - 100 is -70,
                // Math.Max turns that into 0, and all 30 are joined.
                return string.Join(Environment.NewLine, Module1.TraceLog.Skip(Math.Max(0, Module1.TraceLog.Count - 100)).ToArray());
            }
        }
    }
}
