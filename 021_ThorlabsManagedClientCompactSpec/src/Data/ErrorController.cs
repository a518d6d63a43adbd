/*
 * Keeps the error list for one spectrometer: two permanent entries for saturation and connection,
 * switched on and off by flag, plus transient entries for spectrometer and plugin messages.
 * ExtractErrorMessages is the refresh step: it sets both permanent flags, drops the transient
 * entries, then adds one Spectrometer entry per non-empty error string unless the device is
 * offline. ExtractErrorMessagesToDisplay reads the outcome, showing the connection entry alone
 * while it is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Data
{
    internal class ErrorController : IDisposable
    {
        #region Fields (3) 

        /// <summary>
        /// Holds the two permanent entries from construction onward plus any transient entries;
        /// entries with Circulate false stay in the list but are not reported.
        /// </summary>
        private readonly List<ErrorCompactSpectrometer> _register;

        private readonly ErrorCompactSpectrometer _saturationItem;

        private readonly ErrorCompactSpectrometer _connectionItem;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Both permanent entries start with Circulate false, so a new controller reports no
        /// errors.
        /// </summary>
        public ErrorController(string deviceId)
        {
            _deviceId = deviceId;
            _saturationItem = new ErrorCompactSpectrometer(ErrorCompactSpectrometer.StateError.Saturation, "Saturated Sensor of Spectrometer " + deviceId);
            _connectionItem = new ErrorCompactSpectrometer(ErrorCompactSpectrometer.StateError.Connection, "Spectrometer " + deviceId + " is disconnected");
            _register = new List<ErrorCompactSpectrometer>() { _saturationItem , _connectionItem };
        }

        #endregion Constructors 

        #region Methods (10) 
        private readonly string _deviceId;

        public bool HasErrorMessages()
        {
            return _register.Any(e => e.Circulate);
        }

        public void SetSaturationState(bool isSaturated)
        {
            _saturationItem.Circulate = isSaturated;
        }

        public void SetConnectionState(bool isOffline, bool forcedDisable)
        {
            _connectionItem.Circulate = isOffline;
            // The connection entry is reused for forced disable by switching its kind; ClearErrors
            // keeps it because the filter below keeps both Connection and ForcedDisable.
            _connectionItem.Kind = forcedDisable ? ErrorCompactSpectrometer.StateError.ForcedDisable : ErrorCompactSpectrometer.StateError.Connection;
            _connectionItem.Message = "Spectrometer " + _deviceId + " is " 
                + (forcedDisable ? "disabled. Enable the device via Instrument → Devices → Ethernet/USB Connection." : "disconnected.");
        }

        /// <summary>
        /// Updates both permanent entries first, then removes every other entry, so the list is
        /// back to the permanent pair with fresh flags.
        /// </summary>
        public void ClearErrors(bool isSaturated, bool isOffline, bool forcedDisable)
        {
            SetConnectionState(isOffline, forcedDisable);
            SetSaturationState(isSaturated);
            ClearErrors();
        }

        private void ClearErrors()
        {
            try
            {
                // Removes every transient entry; only entries whose kind is Saturation,
                // Connection or ForcedDisable survive.
                _register.RemoveAll(r => r.Kind != ErrorCompactSpectrometer.StateError.Saturation 
                                      && r.Kind != ErrorCompactSpectrometer.StateError.Connection
                                      && r.Kind != ErrorCompactSpectrometer.StateError.ForcedDisable);
            }
            catch
            { }
        }

        public void RegisterErrorMessage(string message)
        {
            // A plugin message is dropped while any Spectrometer entry is registered, so
            // device-reported errors take precedence until the next clear; an empty message is
            // stored as the fallback text.
            if (_register.Any(s => s.Kind == ErrorCompactSpectrometer.StateError.Spectrometer))
            {
                return;
            }

            if (string.IsNullOrEmpty(message))
            {
                message = "No additional information available.";
            }

            var plugin = new ErrorCompactSpectrometer(ErrorCompactSpectrometer.StateError.Plugin, message)
            {
                Circulate = true
            };
            _register.Add(plugin);
        }

        /// <summary>
        /// Example: online and unsaturated with errors ["E1", "", "E2"], the list ends as the two
        /// permanent entries plus Spectrometer entries for E1 and E2; the empty string is skipped.
        /// When offline, the errors are ignored after the clear.
        /// </summary>
        public void ExtractErrorMessages(IEnumerable<string> errors, bool isSaturated, bool isOffline, bool forcedDisable)
        {
            ClearErrors(isSaturated, isOffline, forcedDisable);

            if (isOffline)
            {
                return;
            }

            if (errors == null || !errors.Any())
            {
                return;
            }
            // An exception while enumerating errors is swallowed, and entries added before it stay
            // in the list.
            try
            {
                foreach (var err in errors)
                {
                    if (string.IsNullOrEmpty(err))
                    {
                        continue;
                    }
                    var status = new ErrorCompactSpectrometer(ErrorCompactSpectrometer.StateError.Spectrometer, err)
                    {
                        Circulate = true
                    };
                    _register.Add(status);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// While the connection entry circulates it is returned alone, hiding saturation and all
        /// transient entries; otherwise every circulating entry is returned in list order, so
        /// saturation comes first.
        /// </summary>
        public List<ErrorCompactSpectrometer> ExtractErrorMessagesToDisplay()
        {
            if(_connectionItem.Circulate)
            {
                return new List<ErrorCompactSpectrometer>(1) { _connectionItem };
            }

            try
            {
                return _register.Where(v => v.Circulate).ToList();
            }
            catch (Exception)
            {
                return new List<ErrorCompactSpectrometer>();
            }
        }

        private bool disposedValue;

        /// <summary>
        /// Only clears the list, whatever disposing is; disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                _register.Clear();
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Methods 
    }
}
