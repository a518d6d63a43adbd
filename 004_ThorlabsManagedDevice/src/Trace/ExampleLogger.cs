/*
 * An ILogger that prints each enabled entry to the console with a timestamp, level and name. It
 * can also forward each entry to a DeviceLogger in a temp subfolder. Scopes are not supported,
 * since BeginScope returns null.
 */
namespace Thorlabs.ManagedDevice.Trace
{
    using System;
    using System.IO;
    using Microsoft.Extensions.Logging;

    public class ExampleLogger : ILogger
    {
        private readonly string _name;
        private readonly LogLevel _minLevel;
        private readonly DeviceLogger? _fileLogger;

        public ExampleLogger(string name, LogLevel minLevel, bool withFileOutput, string? tempSubfolder = null)
        {
            _name = name;
            _minLevel = minLevel;
            if (withFileOutput)
            {
                // The folder is the temp path plus fixed subfolders; an empty tempSubfolder adds
                // nothing because Path.Combine skips empty parts. The timestamp is taken at
                // construction.
                _fileLogger = new DeviceLogger(
                    Path.Combine(Path.GetTempPath(), @"Thorlabs", @"CCT_SDK",
                                 string.IsNullOrEmpty(tempSubfolder) ? string.Empty : tempSubfolder),
                    $"{DateTime.Now:yyyyMMdd-HHmmss}", minLevel);
            }
            else
                _fileLogger = null;
        }

        public IDisposable? BeginScope<TState>(TState state) => null;
        /// <summary>
        /// Levels at or above the minimum pass; for example, Warning accepts Warning, Error and
        /// Critical.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => logLevel >= _minLevel;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
        {
            if (!IsEnabled(logLevel)) return;

            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{logLevel}] {_name}: {formatter(state, exception)}");
            // Only entries that passed the check above reach the file logger, which is also given
            // the same minimum level.
            _fileLogger?.Log(logLevel, eventId, state, exception, formatter);
        }
    }
}
