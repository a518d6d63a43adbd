/*
 * Drives one serial device as a line-oriented byte link. It opens the port named by the device ID
 * at 115200 baud, reads it in the background, splits incoming bytes into lines on one terminator
 * byte, and matches those lines to pending requests. Open or OpenAsync marks the port as in use
 * and starts a one-shot 1 ms timer. Each tick checks the port, replaces a failed handle, and posts
 * one BeginRead into a 64 KiB ring buffer; the read callback parses lines and restarts the timer.
 * Each line goes to ParsedTextFromBuffer and TextReceived, and, when a request has armed a line
 * read, once to ParsedFirstLineFromBuffer, which the request methods await after writing their
 * command. Close, ControlOnlineModeAsync and Dispose clear the in-use flag, which ends the read
 * loop, and release the handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice;
using Thorlabs.ManagedDevice.SerialPortDriver;
using Thorlabs.ManagedDevice.SerialPortDriver.Connect;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.SharedUtils.SyncContext;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
    /// <summary>
    ///  Implements Serial Port device driver for NextGen serial port devices raw communication
    /// </summary>
    public sealed class SerialPortTr : ISerialPortDriver
    {
        /// <summary>
        /// Interval of the listening timer. AutoReset is off, so each finished or failed read
        /// restarts it, and the next read is posted about this long after the previous one ends.
        /// </summary>
        private const int LatencySerialPortRead_ms = 1;  // milliseconds
        /// <summary>
        /// Upper clamp for the retry count in OpenSerialPort(int, out Exception); counts below 1
        /// are raised to 1.
        /// </summary>
        private const int MaxAttemptsAccessDenied = 10; // try max 10 times
        /// <summary>
        /// Pause between access-denied retries, and also after every successful close in
        /// CloseSerialPort(bool).
        /// </summary>
        private const uint PauseAccessDenied_ms = 300; // wait before retry 300 ms
        #region Variables and Properties

        /// <summary>
        /// Lifetime state. IsOpen treats every value except Created as open, and Open() proceeds
        /// only from Created.
        /// </summary>
        private enum States : int
        {
            Created,
            Open,
            Sending,
            Reading,
            Waiting
        }

        /// <summary>
        /// Outcome of an open or close, raised through Opened and Closed. The async wrappers give
        /// Error precedence, then Cancelled, then Result.
        /// </summary>
        private class OpenCloseEventArgs : EventArgs
        {
            public bool Result;
            public Exception Error;
            public bool Cancelled;
        }

        public string DeviceId { get { return _deviceId; } }
        public string VendorIdCommand { get { return _vendorIdCommand; } }
        public SupportedMode Mode { get; private set; }
        /// <summary>
        /// True from a successful open until CloseSerialPort resets the state to Created, even if
        /// the OS handle has failed in the meantime.
        /// </summary>
        public bool IsOpen { get { return _state != States.Created; } }
        /// <summary>
        /// True when no SerialPort object exists or its handle reports closed; the inverse of
        /// SystemHandleIsOpen.
        /// </summary>
        public bool IsOffline { get { return !(_serialPort?.IsOpen ?? false); } }
        public bool SystemHandleIsOpen { get { return _serialPort != null && _serialPort.IsOpen; } }
        /// <summary>
        /// True only when a SerialPort object still exists but its handle reports closed.
        /// CheckSerialPort tears down and reopens in exactly this case.
        /// </summary>
        public bool SystemHandleFailState { get { return _serialPort != null && !_serialPort.IsOpen; } }

        /// <summary>
        /// Event fired on device End-Of-Line character found interpreting incoming buffer
        /// as complete string until delimiter.
        /// <para>(object sender, string reply)</para>
        /// </summary>
        public event EventHandler<string> TextReceived;

        /// <summary>
        /// Event fired on device End-Of-Line character found interpreting incoming buffer
        /// as complete string until delimiter.
        /// <para>(object sender, <seealso cref="ReadLineEventArgs"/> data)</para>
        /// </summary>
        internal event EventHandler<ReadLineEventArgs> ParsedTextFromBuffer;
        /// <summary>
        /// Event fired on device End-Of-Line character found interpreting incoming buffer
        /// as complete string until delimiter.
        /// <para>(object sender, <seealso cref="ReadLineEventArgs"/> data)</para>
        /// Fired only once after <see cref="ReadLineEap"/> is called
        /// </summary>
        private event EventHandler<ReadLineEventArgs> ParsedFirstLineFromBuffer;

        /// <summary>
        /// Raised by Open and by a failed OpenSerialPort, so a failed open can raise it twice;
        /// OpenAsync's task keeps the first result.
        /// </summary>
        private event EventHandler<OpenCloseEventArgs> Opened;
        private event EventHandler<OpenCloseEventArgs> Closed;
        public event EventHandler<EventArgs> Attached; // expected to be connected
        protected void InvokeAttached() { Attached?.Invoke(this, EventArgs.Empty); }
        public event EventHandler<EventArgs> Detached; // unexpectedly disconnected
        protected void InvokeDetached() { Detached?.Invoke(this, EventArgs.Empty); }
        /// <summary>
        /// Updated each time CloseSerialPort closes a handle; initialised to construction time.
        /// </summary>
        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;
        /// <summary>
        /// Set on each successful open of the OS handle; MinValue until the first one.
        /// </summary>
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;
        public string LogDirectoryPath { get; set; } = string.Empty;
        private string _vendorIdCommand = string.Empty;
        #endregion
        #region Construction

        // lock for opening port, mostly for separating open/close operations between threads
        private object _lockSerialPort = new object();

        /// <summary>
        /// Single terminator byte used to split reads and appended to written lines; set by
        /// SetOperationMode, '\n' by default.
        /// </summary>
        private byte _lineSplit;
        private readonly string _deviceId;
        private SerialPort _serialPort; // device is connected only when not null
        /// <summary>
        /// Checked by the listening timer and by the innermost OpenSerialPort. Cleared on Close,
        /// when going offline, and when an open finally fails.
        /// </summary>
        private bool _serialPortInUse; // device is required to be connected until it is closed

        // device lifetime state
        private States _state;
        /// <summary>
        /// Retry count passed to the retry loop on every open, giving up to three tries when access
        /// is denied.
        /// </summary>
        private readonly int _attemptsOnSerialPortAccessDenied = 3;

        private readonly DevicesCommon _common;
        private readonly ILogger _logger;
        /// <summary>
        /// Size of both the driver's ReadBufferSize and the ring buffer, 65536 bytes.
        /// </summary>
        private static readonly int _bufferLength = 65536;
        private static readonly int _streamBufferLength = _bufferLength;
        // loop for starting reader callback when serial port is inUse and disconnected
        private readonly System.Timers.Timer _timerPortListeningLoop;

        // Timer controls response timeout for EAP commands
        private System.Threading.Timer _timerCommandResponseTimeout;
        // flag requesting the first complete line to be reported once
        private bool _readLineRequested;
        // text the requested line must contain
        private string _readLinePattern;

        // to ensure there is only one pending operation per device
        private readonly object _lockStreamBuffer = new object();

        // to ensure there is only one pending operation per device
        private bool _streamBufferLocked;
        /// <summary>
        /// Ring buffer filled by BeginRead. Bytes from _streamBufferLine up to _streamBufferStart,
        /// wrapping past the end, have been received but not yet split into lines.
        /// </summary>
        private readonly byte[] _streamBuffer = new byte[_streamBufferLength];
        /// <summary>
        /// Write position: where the next read stores bytes. It wraps to 0 when it reaches the
        /// buffer length.
        /// </summary>
        private int _streamBufferStart;
        /// <summary>
        /// Read position: start of the oldest incomplete line. It moves one byte past each
        /// terminator found.
        /// </summary>
        private int _streamBufferLine;

        /// <summary>
        /// Creates and initialize <see cref="SerialPortTr"/> instance using unique serial port identifier:
        /// <para>@clientType</para><remarks> cypress.generic.serial_port@</remarks>
        /// <para>@ClassGuid</para><remarks> {com_id}@</remarks>
        /// <para>@DeviceInstanceId</para><remarks> {vendor_id}-{product_id}-{serial_number}@</remarks>
        /// <para>@DeviceId</para><remarks> \\?\{client_type}#{plug_and_play_com_id}#{device_instance_id}#{class_guid}</remarks>
        /// Serial number is endowed by the device manufacturer and hard coded inside it.
        /// The class also takes care about device handles destruction
        /// in SerialPortTr.Dispose() method.
        /// </summary>
        /// <param name="common"></param>
        /// <param name="serialPortId"></param>
        /// <param name="logger"></param>
        public SerialPortTr(DevicesCommon common, string serialPortId, ILogger logger)
        {
            // The ID is the port name passed to SerialPort, so it must be present before anything
            // else is set up.
            if (string.IsNullOrEmpty(serialPortId))
            {
                throw new SerialPortDriverTracedException(logger, "Cannot instantiate Serial Port device with empty ID");
            }
            _deviceId = serialPortId;

            _common = common;
            _logger = logger;
            // Defaults are the newline terminator and this vendor command; SetOperationMode can
            // change both later.
            SetOperationMode(SupportedMode.Default, '\n', "*y0");
            _state = States.Created;

            // Created disarmed. ReadLineEap arms it as a one-shot for each request, and every
            // parsed line disarms it.
            _timerCommandResponseTimeout = new System.Threading.Timer(TimerResponseTimeout, this, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            System.ComponentModel.ISynchronizeInvoke syncContextTimerElapsed = new DispatcherTimerElapsed();
            // One-shot timer that starts a read each time it fires. Open, ControlOnlineModeAsync,
            // the read callback and the failure paths restart it, and its Elapsed handler runs
            // through the synchronizing object.
            _timerPortListeningLoop = new System.Timers.Timer(LatencySerialPortRead_ms)
            {
                AutoReset = false,
                SynchronizingObject = syncContextTimerElapsed
            };
            _timerPortListeningLoop.Elapsed += TimerKickSerialPortListening;
        }

        /// <summary>
        /// Forwards an attach notice as Attached only when the port name equals this device's ID.
        /// </summary>
        private void DeviceManager_SerialPortAttached(object sender, string serialPort)
        {
            if (serialPort == _deviceId)
            {
                InvokeAttached();
            }
        }

        /// <summary>
        /// Same filter as the attach handler, raising Detached.
        /// </summary>
        private void DeviceManager_SerialPortDetached(object sender, string serialPort)
        {
            if (serialPort == _deviceId)
            {
                InvokeDetached();
            }
        }


        /// <summary>
        /// Builds a short label for logs and exceptions. For an ID with at least three
        /// '#'-separated parts the second part is used, e.g. "a#COM5#b" gives "COM5"; otherwise the
        /// whole ID is used.
        /// </summary>
        public override string ToString()
        {
            string shortId = "unknown";
            if (!string.IsNullOrEmpty(_deviceId))
            {
                var parts = _deviceId.Split('#');
                if (parts.Length >= 3)
                {
                    shortId = parts[1];
                }
                else
                {
                    shortId = _deviceId;
                }
            }
            return $"{"SerialPortTr"} [id: {shortId}; State: {_state}; Mode: {Mode}]";
        }

        /// <summary>
        /// Stores the terminator as one byte (a char above 255 keeps only its low 8 bits) and the
        /// vendor command, and returns the mode unchanged. A new terminator affects parsing from
        /// then on, but an already open SerialPort keeps the NewLine it was created with.
        /// </summary>
        public SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand)
        {
            _lineSplit = (byte)lineSplit;
            _vendorIdCommand = vendorCommand;
            Mode = mode;
            return mode;
        }
        #endregion

        #region Serial Port Detection

        /// <summary>
        /// Timer tick of the listening loop. Once the port is no longer in use, no read is posted
        /// and the timer is not restarted, so the loop stays stopped until something calls Start
        /// again.
        /// </summary>
        private void TimerKickSerialPortListening(object sender, ElapsedEventArgs e)
        {
            if (!_serialPortInUse)
            {
                return;
            }
            ReadBeginNewa();
        }
        #endregion
        #region Communication

        /// <summary>
        /// Runs when the armed response timer expires. It reports a TimeoutException with a null
        /// reply to ParsedTextFromBuffer subscribers and cancels the armed line request.
        /// ParsedFirstLineFromBuffer is not raised because the reply is null, so RequestLineAsync
        /// relies on its own timeout.
        /// </summary>
        private void TimerResponseTimeout(object state)
        {
            InvokeParsedTextFromBuffer(null, null, new TimeoutException("TimerResponseTimeout"));
            _readLineRequested = false;
        }

        /// <summary>
        /// Raises Opened synchronously with the outcome; this event is how OpenAsync learns the
        /// result.
        /// </summary>
        private void InvokeOpened(bool result, Exception error = null, bool cancelled = false)
        {
            var args = new OpenCloseEventArgs
            {
                Result = result,
                Error = error,
                Cancelled = cancelled
            };
            Opened?.Invoke(this, args);
        }
        public async Task<bool> OpenAsync(string[] args)
        {
            string strOpen = ToString() + ".OpenAsync";
            _common?.WriteDeviceLog("OpenAsync", $"Device State: {_state}", ToString());
            var tcs = new TaskCompletionSource<bool>();
            // Maps the first Opened event to the task; TrySet calls ignore any later event for the
            // same open.
            EventHandler<OpenCloseEventArgs> completion = (o, e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(e.Result);
                }
            };
            // Subscribed before Open runs, because Open raises Opened synchronously on every path
            // and the result would otherwise be lost.
            Opened += completion;
            Open(args);
            var result = await tcs.Task;
            Opened -= completion;
            return result;
        }

        /// <summary>
        /// Synchronous open. Every branch raises Opened, and the return value is true only when a
        /// new handle was opened here. Opening is refused while the state is not Created or while a
        /// SerialPort object still exists.
        /// </summary>
        public bool Open(string[] args)
        {
            string strOpen = ToString() + ".Open";
            _common?.WriteDeviceLog("Open", $"Device State: {_state}", ToString());
            bool opened = false;
            if (string.IsNullOrEmpty(_deviceId))
            {
                InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Serial Port ID is null or empty"));
            }
            else
            {
                if (_state == States.Created)
                {
                    if (_serialPort == null)
                    {
                        // Must be set before OpenSerialPort, whose innermost overload opens only a
                        // port marked in use.
                        _serialPortInUse = true;   // device is required
                        if (OpenSerialPort())
                        {
                            opened = true;

                            _common?.WriteDeviceLog("Connected Serial Port", $"ID from Operating System: {_serialPort.ToString()}", ToString());
                            // Starts the listening loop; its first tick posts the first read.
                            _timerPortListeningLoop.Enabled = true;
                            InvokeOpened(true);
                        }
                        else    // close handle and mark InUse as false
                        {
                            // Cleared so the listening timer and later checks do not retry;
                            // CloseSerialPort then drops any leftover handle.
                            _serialPortInUse = false;
                            CloseSerialPort(false);
                            InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Unable to open Serial Port"));
                        }
                    }
                    else
                    {
                        InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Serial Port is invalid"));
                    }
                }
                else
                {
                    InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Serial Port is busy"));
                }
            }
            return opened;
        }

        /// <summary>
        /// Called before every read. It closes the SerialPort only if its handle has failed, then
        /// opens a new one only if none is left and the port is still in use. A healthy port is
        /// left as it is.
        /// </summary>
        private void CheckSerialPort()
        {
            CloseSerialPort(true);
            OpenSerialPort();
        }

        /// <summary>
        /// Runs the retry loop and turns its outcome into log entries. On an exception it also
        /// raises Opened with a traced exception, and Open follows that with its own failure event.
        /// </summary>
        private bool OpenSerialPort()
        {
            Exception exception;
            var opened = OpenSerialPort(_attemptsOnSerialPortAccessDenied, out exception);
            if (opened)
            {
                _common?.WriteDeviceLog("Opened Serial Port OS handle", $"ID from Operating System: {_serialPort?.ToString()}", ToString());
            }
            else if (exception != null)
            {
                var errorMessage = "Cannot connect Serial Port";
                if (exception is UnauthorizedAccessException)
                {
                    errorMessage = "Cannot access Serial Port: check that no other application keep it open";
                }
                // UnauthorizedAccessException and IOException are unrelated types, so at most one
                // specific message replaces the generic one.
                if (exception is IOException)
                {
                    errorMessage = "Cannot establish I/O with Serial Port";
                }
                var ex = exception;
                _common?.WriteDeviceExceptionLog(errorMessage, ex, ToString());
                InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), errorMessage, ex));
            }
            else
            {
                // No exception and no open means the innermost overload skipped the attempt. This
                // branch logs only the case where a leftover object with a closed handle blocked
                // it.
                if ((_serialPortInUse && SystemHandleFailState) && (!string.IsNullOrEmpty(_deviceId) && exception == null))
                {
                    _common?.WriteDeviceLog("Unable to open Serial Port OS handle", $"ID from Operating System: {_serialPort?.ToString()}", ToString());
                }
            }
            return opened;
        }

        /// <summary>
        /// Retry loop that retries only UnauthorizedAccessException. With the default 3, tries 1
        /// and 2 are denied, and each one decrements the count and pauses 300 ms. Try 3 is denied
        /// with the count at 1, so the loop stops after about 600 ms of pauses. Any other exception
        /// stops it at once.
        /// </summary>
        private bool OpenSerialPort(int attempts, out Exception exception)
        {
            if (attempts > MaxAttemptsAccessDenied) // don't allow more than 10 attempts
            {
                attempts = MaxAttemptsAccessDenied;
            }
            if (attempts < 1) // wrongly set to zero or negative
            {
                attempts = 1;
            }
            bool opened;
            // let retry for different reasons
            do
            {
                opened = OpenSerialPort(false, out exception);
                if (exception != null)
                {
                    // Inside a do-while, continue jumps to the loop condition, which still holds
                    // because the count is at least 1 here.
                    if (attempts > 1 && exception is UnauthorizedAccessException)
                    {
                        attempts--;
                        _common?.WriteDeviceExceptionLog($"Cannot access Serial Port, probing another: {attempts:D} attempts", exception as UnauthorizedAccessException, ToString());
                        System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(PauseAccessDenied_ms));
                        continue;
                    }
                    attempts = 0; // no more attempts on error
                    if (exception is UnauthorizedAccessException)
                    {
                        _common?.WriteDeviceExceptionLog("Cannot access Serial Port: it is open by another application", exception as UnauthorizedAccessException, ToString());
                    }
                    // we denied to access, device is rendered DISCONNECTED
                    _serialPortInUse = false; // give a chance to another device instance to access the device
                    // Back to Created so a later Open call is accepted.
                    _state = States.Created;
                }
                else
                {
                    attempts = 0;
                }
            } while (attempts > 0);
            return opened;
        }

        /// <summary>
        /// Single try under the open/close lock. When no exception is set, false means the guard
        /// skipped the try. The retry loop passes false, so clearing the in-use flag on failure is
        /// left to the loop.
        /// </summary>
        private bool OpenSerialPort(bool singleAttempt, out Exception exception)
        {
            bool opened = false;
            exception = null;
            lock (_lockSerialPort)
            {
                if (_serialPortInUse && _serialPort == null && !string.IsNullOrEmpty(_deviceId))
                {
                    try
                    {
                        // NewLine mirrors the terminator for the SerialPort's own line methods;
                        // line splitting in this class uses _lineSplit directly.
                        var lineSplit = Encoding.ASCII.GetString(new byte[] { _lineSplit });
                        // set the ReadBufferSize to 65,536
                        var serialPort = new SerialPort(_deviceId)
                        {
                            BaudRate = 115200,
                            NewLine = lineSplit,
                            ReadBufferSize = _bufferLength,
                            DtrEnable = true
                        };

                        // The object is stored only after Open reports the handle open, so a
                        // failed Open leaves _serialPort null and a later attempt can try again.
                        serialPort.Open();
                        if (serialPort.IsOpen)
                        {
                            _serialPort = serialPort;
                            _state = States.Open;
                            HandshakingTimestamp = DateTime.UtcNow;
                            opened = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (singleAttempt)
                        {
                            _serialPortInUse = false; // give a chance to another device instance to access the device
                            _state = States.Created; // wait for "Open" to call OpenSerialPort
                        }
                        exception = ex;
                    }
                }
            }
            return opened;
        }

        /// <summary>
        /// Methods opens or closes Serial Port asynchronously when "offlineMode" parameter is
        /// specified as false of true respective.
        /// <para>Returns true when Serial Port connection handle is open/close</para>
        /// </summary>
        /// <param name="offlineMode">true to switch device to offline mode, false to switch device to online mode</param>
        /// <returns></returns>
        public async Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            bool resultOk;
            if (offlineMode)
            {
                // Cleared first, so the listening timer does not reopen the port while offline.
                _serialPortInUse = false;
                // No close is needed when already offline. Otherwise the close runs on the thread
                // pool, because CloseSerialPort sleeps 300 ms after closing.
                resultOk = IsOffline;
                if (!resultOk)
                {
                    await Task.Run(() => { CloseSerialPort(false); });
                    resultOk = IsOffline;
                }
            }
            else
            {
                resultOk = SystemHandleIsOpen;
                if (!resultOk)
                {
                    // Set first, since OpenSerialPort opens only a port marked in use.
                    // CheckSerialPort then replaces a failed handle or opens a missing one.
                    _serialPortInUse = true;
                    await Task.Run(() => { CheckSerialPort(); });
                    resultOk = SystemHandleIsOpen;
                    // The listening loop ends while the port is not in use, so it is started again.
                    if (resultOk)
                    {
                        _timerPortListeningLoop.Start();
                    }
                }
            }
            return resultOk;
        }

        /// <summary>
        /// Raises Closed; CloseAsync listens for it.
        /// </summary>
        private void InvokeClosed(bool result, Exception error = null, bool cancelled = false)
        {
            var args = new OpenCloseEventArgs
            {
                Result = result,
                Error = error,
                Cancelled = cancelled
            };
            Closed?.Invoke(this, args);
        }

        /// <summary>
        /// Works like OpenAsync. If closing throws, CloseSerialPort raises a failure first, so the
        /// task faults with that exception even though Close then reports success.
        /// </summary>
        public async Task<bool> CloseAsync()
        {
            string strClose = ToString() + ".CloseAsync";
            _common?.WriteDeviceLog("CloseAsync", $"Device State: {_state}", ToString());
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> completion = (o, e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(e.Result);
                }
            };
            Closed += completion;
            Close();
            var result = await tcs.Task;
            Closed -= completion;
            return result;
        }

        /// <summary>
        /// Clears the in-use flag before closing, so the listening loop ends at its next tick
        /// instead of reopening the port. Always returns true.
        /// </summary>
        public bool Close()
        {
            string strClose = ToString() + ".Close";
            _common?.WriteDeviceLog("Close", $"Device State: {_state}", ToString());
            _serialPortInUse = false;
            CloseSerialPort(false);
            InvokeClosed(true);
            return true;
        }

        /// <summary>
        /// Closes through the inner overload and pauses 300 ms after a successful close. Failures
        /// are logged and reported through Closed.
        /// </summary>
        private void CloseSerialPort(bool keepExistingOpen)
        {
            Exception exception;
            if (CloseSerialPort(keepExistingOpen, out exception))
            {
                _common?.WriteDeviceLog("Closed Serial Port OS handle", $"Configured ID: {_deviceId ?? "empty"}", ToString());
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(PauseAccessDenied_ms));
            }

            if (exception != null)
            {
                _common?.WriteDeviceExceptionLog("Cannot close Serial Port OS handle", exception, ToString());
                InvokeClosed(false, exception);
            }
        }

        /// <summary>
        /// With keepExistingOpen, a port whose handle is still open is kept, so only a failed
        /// handle is closed. Without it, any existing port is closed. The state is reset to Created
        /// even when Close throws.
        /// </summary>
        private bool CloseSerialPort(bool keepExistingOpen, out Exception exception)
        {
            bool closed = false;
            exception = null;
            lock (_lockSerialPort)
            {
                bool doClose = _serialPort != null;
                if (doClose)
                {
                    doClose &= keepExistingOpen ? !SystemHandleIsOpen : true;
                }
                if (doClose)
                {
                    _state = States.Created;
                    try
                    {
                        _serialPort?.Close();
                        // Nulling the field is what lets OpenSerialPort create a new port later.
                        _serialPort = null;
                        OfflineTimestamp = DateTime.UtcNow;
                        closed = true;
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                }
            }
            return closed;
        }

        /// <summary>
        /// Raised with a local timestamp and a message from RequestLineAsync's timeout callback.
        /// </summary>
        public event EventHandler<KeyValuePair<DateTime, string>> CommandSent;

        private void InvokeCommandSent(KeyValuePair<DateTime, string> data)
        {
            // Handler exceptions are swallowed so that a throwing handler cannot stop the timeout
            // callback from cancelling the request.
            try
            {
                CommandSent?.Invoke(this, data);
            }
            catch
            {
                // Ignore
            }
        }
        #endregion

        #region Write/Read

        /// <summary>
        /// Appends the terminator and encodes as ASCII, where characters outside ASCII become '?'.
        /// Cancellation is checked once, before writing. An empty command throws instead of
        /// returning false.
        /// </summary>
        public async Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(command))
            {
                throw new ArgumentNullException(nameof(command), "Cannot execute empty command for Serial Port device in WriteLineAsync");
            }
            byte[] commandBytes = Encoding.ASCII.GetBytes(command + ((char)_lineSplit));
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }
            return await WriteCommandAsync(commandBytes, command);
        }

        /// <summary>
        /// Sends the bytes as given, with no terminator appended. Null or empty input throws.
        /// </summary>
        public async Task<bool> WriteBytesAsync(byte[] commandBytes, CancellationToken cancellationToken)
        {
            if (commandBytes == null || commandBytes.Length < 1)
            {
                throw new ArgumentNullException(nameof(commandBytes), "Cannot execute empty command for Serial Port device in WriteBytesAsync");
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }
            return await WriteCommandAsync(commandBytes);
        }

        /// <summary>
        /// Logs every send failure and turns it into false. OperationCanceledException comes from
        /// the write timeout in SendBytesAsync.
        /// </summary>
        private async Task<bool> WriteCommandAsync(byte[] commandBytes, string originalCommand = null)
        {
            try
            {
                await SendBytesAsync(commandBytes).ConfigureAwait(false);
            }
            catch (OperationCanceledException oex)
            {
                _common?.WriteDeviceExceptionLog("Timeout writing into Serial Port", oex, ToString());
                return false;
            }
            catch (Exception ex)
            {
                _common?.WriteDeviceExceptionLog("Cannot write into Serial Port", ex, ToString());
                return false;
            }
            return true;
        }

        private async Task SendBytesAsync(byte[] buffer)
        {
            // Returns without writing when no port object exists.
            if (_serialPort == null)
            {
                return;
            }
            // Write timeout. The token cancels the BaseStream write and the registration logs the
            // expiry; disposing both ends the timer and the callback together with the write.
            using (var timeoutCancellation = new CancellationTokenSource(SerialPortQueue.DefaultWriteTimeout_ms))
            {
                using (var timeoutRegistration = timeoutCancellation.Token.Register(() =>
                {
                    _common?.WriteDeviceLog("Error Serial Port IO", $"Timeout expired when writing command into Serial Port: {ToString()} -  on command: {buffer}", ToString());
                }))
                {
                    await _serialPort.BaseStream.WriteAsync(buffer, 0, buffer.Length, timeoutCancellation.Token);
                }
            }
        }

        /// <summary>
        /// Hands every parsed line, and the response timeout, to ParsedTextFromBuffer and
        /// TextReceived. Only a non-blank line that contains the armed pattern, or any non-blank
        /// line when no pattern is set, completes the armed line request, and only once.
        /// </summary>
        private void InvokeParsedTextFromBuffer(byte[] buffer, string reply, Exception error = null, bool cancelled = false)
        {
            var e = new ReadLineEventArgs
            {
                Binary = buffer,
                Reply = reply,
                Error = error,
                Cancelled = cancelled
            };
            ParsedTextFromBuffer?.Invoke(this, e);
            TextReceived?.Invoke(this, reply);
            // Non-matching lines leave the request armed, so a later matching line can still
            // complete it.
            if (_readLineRequested && !string.IsNullOrEmpty(reply) && !string.IsNullOrWhiteSpace(reply))
            {
                if (!string.IsNullOrEmpty(_readLinePattern) && !reply.Contains(_readLinePattern))
                {
                    return;
                }
                // Cleared before raising, so later lines cannot complete the same request a second
                // time.
                _readLineRequested = false;
                ParsedFirstLineFromBuffer?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Arms a line request and a one-shot response timer; a period of -1 means it does not
        /// repeat. Any parsed line disarms the timer, and if none arrives in time
        /// TimerResponseTimeout reports the timeout.
        /// </summary>
        private void ReadLineEap(int timeout_ms)
        {
            _readLineRequested = true;
            _timerCommandResponseTimeout.Change(timeout_ms, -1);
        }

        /// <summary>
        /// Posts one asynchronous read. The flag taken under the lock allows a single pending read:
        /// a tick while one is pending returns at once, and the read callback releases the flag.
        /// </summary>
        private void ReadBeginNewa()
        {
            lock (_lockStreamBuffer)
            {
                if (_streamBufferLocked)
                {
                    return; // another request on same downlink is invalid - serialize them please
                }
                _streamBufferLocked = true;
            }
            // Serial Port will be checked on request, no Event based is necessary
            CheckSerialPort();

            try
            {
                if (SystemHandleIsOpen)
                {
                    int bufferCount = _streamBufferLength - _streamBufferStart;
                    if (_streamBufferLine > _streamBufferStart)
                    {
                        bufferCount = _streamBufferLine - _streamBufferStart;
                    }
                    _serialPort?.BaseStream.BeginRead(_streamBuffer, _streamBufferStart, bufferCount, ReadCallbackNewa, null);
                }
                else
                {
                    // No open handle: release the flag and keep polling. Each tick rechecks the
                    // port and may reopen it while it is in use.
                    lock (_lockStreamBuffer)
                    {
                        _streamBufferLocked = false;
                    }
                    _timerPortListeningLoop.Start();
                }
            }
            catch (Exception ex)
            {
                // A failed BeginRead drops the handle, so the next tick's CheckSerialPort opens a
                // new one.
                CloseSerialPort(false);
                _timerPortListeningLoop.Start();
                _common?.WriteDeviceExceptionLog("Cannot start new asynchronous read from Serial Port ReadBeginNewa", ex, ToString());
            }
        }

        /// <summary>
        /// Completion of the posted read. It collects the bytes, advances the write position and
        /// parses lines. In finally it releases the read flag and restarts the timer so the next
        /// read gets posted; this happens on every path, including the early return.
        /// </summary>
        private void ReadCallbackNewa(IAsyncResult ar)
        {
            try
            {
                lock (_lockStreamBuffer)
                {
                    if (!_streamBufferLocked)
                    {
                        return;
                    }
                }
                string callerName = ToString() + ".ReadCallbackNewa";

                int bytesRead = 0;
                bool proccessRead = false;
                try
                {
                    // A read error closes the port. bytesRead stays 0, so nothing is parsed, and
                    // the next tick reopens the port if it is still in use.
                    bytesRead = _serialPort.BaseStream.EndRead(ar);
                }
                catch (Exception ex)
                {
                    CloseSerialPort(false);
                    string errMessage = "Cannot read from Serial Port, error occurred";
                    if (ex is IOException)
                    {
                        errMessage = "I/O Error reading from Serial Port";
                    }
                    if (ex is System.InvalidOperationException)
                    {
                        errMessage = "Cannot read from Serial Port, Hardware is disconnected";
                    }
                    _common?.WriteDeviceExceptionLog(errMessage, ex, callerName);
                }
                finally
                {
                    if (bytesRead > 0)
                    {
                        proccessRead = true;
                    }
                }
                _streamBufferStart += bytesRead;
                // Reads never cross the buffer end, so reaching it exactly resets the write
                // position to 0.
                if (_streamBufferStart >= _streamBufferLength)
                {
                    _streamBufferStart = 0;
                }
                try
                {
                    if (proccessRead)
                    {
                        SearchLineNewa();
                    }
                }
                catch (Exception ex)
                {
                    _common?.WriteDeviceExceptionLog("Cannot parse information, which has been read from Serial Port", ex, callerName);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                lock (_lockStreamBuffer)
                {
                    _streamBufferLocked = false;
                }
                _timerPortListeningLoop.Start();
            }
        }

        /// <summary>
        /// Splits received bytes into lines; the terminator is not part of any reply, and every
        /// line found disarms the response timer. The first branch handles unwrapped data, where
        /// Line &lt; Start. Otherwise the data wraps: lines lying wholly in the tail are emitted
        /// first, then the tail's unfinished piece is joined with the head up to the first
        /// terminator before Start.
        /// </summary>
        private void SearchLineNewa()
        {
            if (_streamBufferLine < _streamBufferStart)
            {
                //case 1 - starts with a character in the middle of "firstBuffer" ends before _streamBufferStart 
                int stringTerminatorIndex = _streamBufferLine;
                while ((stringTerminatorIndex = Array.IndexOf(_streamBuffer, _lineSplit, stringTerminatorIndex)) >= 0 && stringTerminatorIndex < _streamBufferStart)
                {
                    var reply = Encoding.ASCII.GetString(_streamBuffer, _streamBufferLine, stringTerminatorIndex - _streamBufferLine);
                    _timerCommandResponseTimeout.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    InvokeParsedTextFromBuffer(Encoding.ASCII.GetBytes(reply), reply);
                    // Line moves past the terminator, so a partial line at the end waits for the
                    // next read.
                    _streamBufferLine = stringTerminatorIndex = stringTerminatorIndex + 1;
                }
            }
            else
            {
                //order of the checks cases is important: case 1 first then case 2 in order not to confuse the search algorithm
                string textToParse;
                // case 2: starts with a character in the middle of "firstBuffer" ends before "firstBuffer.Length"
                int stringTerminatorIndex = _streamBufferLine;
                // Tail scan from Line to the buffer end; all of that region was received before
                // the wrap.
                while ((stringTerminatorIndex = Array.IndexOf(_streamBuffer, _lineSplit, stringTerminatorIndex)) >= 0 && stringTerminatorIndex < _streamBufferLength)
                {
                    textToParse = Encoding.ASCII.GetString(_streamBuffer, _streamBufferLine, stringTerminatorIndex - _streamBufferLine);
                    _timerCommandResponseTimeout.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    InvokeParsedTextFromBuffer(Encoding.ASCII.GetBytes(textToParse), textToParse);
                    _streamBufferLine = stringTerminatorIndex = stringTerminatorIndex + 1;
                }
                // case 3: starts with a character in the middle of "firstBuffer" ends at end of "firstBuffer.Length"
                textToParse = Encoding.ASCII.GetString(_streamBuffer, _streamBufferLine, _streamBufferLength - _streamBufferLine);
                // The head scan restarts at index 0. textToParse holds the unfinished tail piece,
                // which is empty when the tail ended on a terminator.
                stringTerminatorIndex = 0;

                //case 4 starts with none and ends before "_streamBufferStart"
                while ((stringTerminatorIndex = Array.IndexOf(_streamBuffer, _lineSplit, stringTerminatorIndex)) >= 0 && stringTerminatorIndex < _streamBufferStart)
                {
                    // For the first head line, Line still points into the tail, so it moves to 0;
                    // later head lines start after the previous terminator.
                    if (_streamBufferLine >= _streamBufferStart)
                    {
                        _streamBufferLine = 0;
                    }
                    textToParse += Encoding.ASCII.GetString(_streamBuffer, _streamBufferLine, stringTerminatorIndex - _streamBufferLine);
                    _timerCommandResponseTimeout.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    InvokeParsedTextFromBuffer(Encoding.ASCII.GetBytes(textToParse), textToParse);
                    // Reset so that only the first head line carries the tail piece; concatenating
                    // onto null yields just the head text.
                    textToParse = null;
                    _streamBufferLine = stringTerminatorIndex = stringTerminatorIndex + 1;

                }
                stringTerminatorIndex = 0;
                //case 5 starts and ends with none
                if (_streamBufferLine == _streamBufferStart && (stringTerminatorIndex = Array.IndexOf(_streamBuffer, _lineSplit, stringTerminatorIndex)) < 0)
                {
                    textToParse += Encoding.ASCII.GetString(_streamBuffer, 0, _streamBufferLine);
                    _timerCommandResponseTimeout.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    InvokeParsedTextFromBuffer(Encoding.ASCII.GetBytes(textToParse), textToParse);
                    _streamBufferLine = _streamBufferStart;
                }
            }
        }

        #endregion

        #region Commands Exchange

        /// <summary>
        /// Request Serial Port data - EOL terminated string
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="pattern"></param>
        /// <param name="timeout_ms"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<string> RequestDesiredLineAsync(string cmd, string pattern, int timeout_ms, CancellationToken cancellationToken)
        {
            // Without a pattern this is a plain line request. With one, the pattern is stored in a
            // field the parser reads, so only a line containing it completes the request. It is
            // cleared in finally so later requests accept any line.
            if (string.IsNullOrEmpty(pattern))
            {
                return await RequestLineAsync(cmd, timeout_ms, cancellationToken);
            }
            _readLinePattern = pattern;
            try
            {
                return await RequestLineAsync(cmd, timeout_ms, cancellationToken);
            }
            catch
            {
                throw;
            }
            finally
            {
                _readLinePattern = null;
            }

        }

        /// <summary>
        /// Sends a line command and returns the first non-blank reply line, filtered by pattern if
        /// one is set, or null when the write fails. A timeout or error reaches the caller as
        /// SerialPortDriverTracedException wrapping the cause.
        /// </summary>
        public async Task<string> RequestLineAsync(string cmd, int timeout_ms, CancellationToken cancellationToken)
        {
            string reply = null;
            var tcs = new TaskCompletionSource<string>();
            // Own timeout, counted from here, before the command is written. It is needed because
            // the response timer's timeout never reaches ParsedFirstLineFromBuffer.
            var timeoutRegistration = new CancellationTokenSource(timeout_ms).Token.Register(() =>
            {
                // ! it is mandatory for this thread to issue 'command sent' event
                InvokeCommandSent(new KeyValuePair<DateTime, string>(DateTime.Now, "Timeout expired for waiting response on command: " + cmd));
                tcs.TrySetCanceled();
            });
            EventHandler<ReadLineEventArgs> completion = (o, e) =>
            {
                // Disposing the registration stops the timeout from cancelling a request that
                // already has its line.
                timeoutRegistration.Dispose();
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(e.Reply);
                }
            };
            // Subscribe and arm before writing, so a reply that arrives while the write is still
            // in progress is not missed.
            ParsedFirstLineFromBuffer += completion;
            ReadLineEap(timeout_ms);
            try
            {
                if (!(await WriteLineAsync(cmd, cancellationToken)))
                {
                    return reply;
                }
                reply = await tcs.Task;
            }
            catch (Exception ex)
            {
                // Wraps a timeout cancellation, an empty-command ArgumentNullException and any
                // reply error in the same way.
                throw new SerialPortDriverTracedException(_logger, ToString(), $"Error communicating with Serial Port:\nCannot receive response on Command:\n{cmd ?? "null"}", ex);
            }
            finally
            {
                ParsedFirstLineFromBuffer -= completion;
            }
            return reply;
        }

        /// <summary>
        /// Completes on the first non-blank line raised to ParsedTextFromBuffer after the request is
        /// armed, as a line request does, or on a timeout error. The result is that line's bytes,
        /// with 0 as the key.
        /// </summary>
        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryAsync(string cmd, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            // Subscribes to every parsed line, unlike RequestLineAsync, so the response timer's
            // TimeoutException does complete this task, and no pattern filter applies.
            var tcs = new TaskCompletionSource<byte[]>();
            EventHandler<ReadLineEventArgs> completion = (o, e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                }
                else if (!string.IsNullOrWhiteSpace(e.Reply))
                {
                    tcs.TrySetResult(e.Binary);
                }
            };
            ParsedTextFromBuffer += completion;
            ReadLineEap(timeout_ms);
            // Default result, key 0 with an empty array, returned when the write fails.
            var reply = new KeyValuePair<ulong, byte[]>(0, new byte[0]);
            try
            {
                if (!(await WriteLineAsync(cmd, cancellationToken)))
                {
                    return reply;
                }
                var data = await tcs.Task;
                reply = new KeyValuePair<ulong, byte[]>(0, data);
            }
            catch (Exception ex)
            {
                throw new SerialPortDriverTracedException(_logger, ToString(), $"Error communicating with Serial Port:\nCannot receive binary response on Command:\n{cmd ?? "null"}", ex);
            }
            finally
            {
                ParsedTextFromBuffer -= completion;
            }
            return reply;
        }

        /// <summary>
        /// Request Serial Port data - sending command followed by binary data
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="payload"></param>
        /// <param name="timeout_ms"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryWithPayloadAsync(string cmd, byte[] payload, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            // Same completion rules as RequestBinaryAsync. The command line is optional, and the
            // payload follows it without a terminator.
            var tcs = new TaskCompletionSource<byte[]>();
            EventHandler<ReadLineEventArgs> completion = (o, e) =>
            {
                if (e.Error != null)
                {
                    tcs.TrySetException(e.Error);
                }
                else if (e.Cancelled)
                {
                    tcs.TrySetCanceled();
                }
                else if (!string.IsNullOrWhiteSpace(e.Reply))
                {
                    tcs.TrySetResult(e.Binary);
                }
            };
            ParsedTextFromBuffer += completion;
            ReadLineEap(timeout_ms);
            var reply = new KeyValuePair<ulong, byte[]>(0, new byte[0]);
            try
            {
                if (!string.IsNullOrEmpty(cmd))
                {
                    if (!(await WriteLineAsync(cmd, cancellationToken)))
                    {
                        return reply;
                    }
                }
                // A null or empty payload throws inside the try and reaches the caller wrapped in
                // SerialPortDriverTracedException.
                if (!(await WriteBytesAsync(payload, cancellationToken)))
                {
                    return reply;
                }
                var data = await tcs.Task;
                reply = new KeyValuePair<ulong, byte[]>(0, data);
            }
            catch (Exception ex)
            {
                throw new SerialPortDriverTracedException(_logger, ToString(), $"Error communicating with Serial Port:\nCannot receive binary response on Command:\n{cmd ?? "null"}", ex);
            }
            finally
            {
                ParsedTextFromBuffer -= completion;
            }
            return reply;
        }
        #endregion

        #region IDispose Support

        /// <summary>Public implementation of Dispose pattern callable by consumers.</summary>
        public void Dispose()
        {
            // Each call closes again, which does nothing to the port when none exists, and then
            // stops the timer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Private implementation of Dispose pattern.</summary>
        /// <param name="bDisposing"></param>
        private void Dispose(bool bDisposing)
        {
            // Close clears the in-use flag first, so a timer tick that fires later returns without
            // reading; the timer is then stopped. Exceptions are logged, not rethrown.
            if (bDisposing)
            {
                try
                {
                    using (var doNoting = new ManualResetEvent(false))
                    {
                        Close(); // wait for Close completion
                        if (_timerPortListeningLoop != null && _timerPortListeningLoop.Enabled)
                        {
                            _timerPortListeningLoop.Stop();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _common?.WriteDeviceExceptionLog("Exception occurred at disposing of SerialPortTr", ex, _deviceId);
                }
            }
        }
        #endregion
    }

}
