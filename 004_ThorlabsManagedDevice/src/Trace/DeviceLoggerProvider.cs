/*
 * Hands out one DeviceLogger per category name and caches it in a concurrent dictionary, so
 * repeated CreateLogger calls with the same category return the same instance. Each new logger
 * writes under the provider's base destination plus the category. It also receives a timestamp
 * string taken when it is created and the minimum level shared by the whole provider.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.IO;

namespace Thorlabs.ManagedDevice.Trace
{
    public sealed class DeviceLoggerProvider : ILoggerProvider
    {
        public const string DefaultLogsDestination = "DeviceManager";

        private readonly LogLevel _defaultLevel;
        private readonly string _defaultLogsDestination;

        private bool _disposedValue;
        private readonly ConcurrentDictionary<string, DeviceLogger> _loggers
            = new ConcurrentDictionary<string, DeviceLogger>();

        public DeviceLoggerProvider(LogLevel level, string defaultLogsDestination)
        {
            _defaultLevel = level;
            // A null or empty destination falls back to DmCommon.LogData. That value is read once
            // here and stored, so later changes to the log folder do not reach this provider.
            if (string.IsNullOrEmpty(defaultLogsDestination)) defaultLogsDestination = DmCommon.LogData;
            _defaultLogsDestination = defaultLogsDestination;
        }

        public ILogger CreateLogger(string categoryName)
        {
            // Null or empty categories all share the single "DeviceManager" entry.
            if (string.IsNullOrEmpty(categoryName)) categoryName = DefaultLogsDestination;
            return _loggers.GetOrAdd(categoryName, e =>
            {
                // Beispielausgabe: 20230131-185534
                var first = Path.Combine(_defaultLogsDestination, e);
                // The timestamp is taken only when GetOrAdd runs the factory for a new category.
                // Under contention the factory may run more than once, but only one logger is
                // stored and returned.
                var second = $"{DateTime.Now:yyyyMMdd-HHmmss}";
                return new DeviceLogger(first, second, _defaultLevel);
            });
        }

        #region IDisposable
        private void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    // Only the cache is emptied. A second Dispose call is a no-op because of the
                    // flag.
                    _loggers.Clear();
                }

                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
