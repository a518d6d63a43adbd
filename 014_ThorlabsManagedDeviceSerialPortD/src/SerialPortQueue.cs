/*
 * Drives one serial port as a queued, event-driven channel: opening creates a
 * System.IO.Ports.SerialPort, and a background read loop copies each received chunk into a
 * blocking queue. A parse task started in the constructor takes those chunks and, depending on two
 * mode flags, sends them to a line splitter that raises text events or to a binary message
 * assembler. Finished binary messages go to a second queue, which a circulation task drains.
 * Request methods write a command and then await the first matching line or binary message through
 * a temporary event handler, a TaskCompletionSource and a timeout token. Open, close and
 * reconnection share _lockSerialPort with the _state and _serialPortInUse fields, and every write
 * first runs a check that closes a failed OS handle and tries to reopen it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.ManagedDevice.SerialPortDriver.Connect;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
    /// <summary>
    /// Shared state: _serialPort and _state change under _lockSerialPort, _receiveHardwareCancel is
    /// swapped under _tokenSourceLock, and _currentRead is guarded by _currentReadLock. The mode
    /// flags and line-request fields are plain fields that the parse task reads without locks.
    /// </summary>
    public sealed class SerialPortQueue : ISerialPortDriver, IManagedDevice, IDisposable
    {
        /// <summary>
        /// Tracing option of the driver
        /// </summary>
        public const TraceOption Tracing = TraceOption.None;

        /// <summary>
        /// Serial Port I/O read timeout
        /// </summary>
        public const int LatencySerialPortIO_ms = 1000;

        /// <summary>
        /// Exchange mode for Serial Port communication
        /// </summary>
        public SupportedMode Mode { get; private set; }

        /// <summary>
        /// Size of the OS read buffer, of each ReadAsync chunk in the read loop and of
        /// _streamBuffer: 65536 bytes.
        /// </summary>
        private static readonly int _bufferLength = 65536;
        /// <summary>
        /// Bound on each write in SendBytesAsync; an expired write is logged and reported as false
        /// by WriteCommandAsync.
        /// </summary>
        public static readonly int DefaultWriteTimeout_ms = 200;
        public static readonly bool RuntimeIsBigEndian = !BitConverter.IsLittleEndian;

        /// <summary>
        /// Upper bound on open attempts after access-denied errors. ProcessTextFromBuffer also
        /// compares received bytes against this same value, 10, which matches the ASCII line feed.
        /// </summary>
        private const int MaxAttemptsAccessDenied = 10;

        /// <summary>
        /// Pause between access-denied retries in OpenSerialPort(int, out Exception).
        /// </summary>
        private const int PauseAccessDenied_ms = 30;

        private readonly DevicesCommon _common = null;
        private readonly Microsoft.Extensions.Logging.ILogger _logger;

        /// <summary>
        /// Single-byte terminator taken from the char given to SetOperationMode. It is appended to
        /// every WriteLineAsync command, used as SerialPort.NewLine and passed to each
        /// SerialBinaryMessage; a char above 255 keeps only its low byte through the cast.
        /// </summary>
        private byte _lineSplit;

        private readonly string _deviceId;
        private string _vendorIdCommand;

        /// <summary>
        /// Null whenever no OS handle is held; it is set only inside OpenSerialPort(bool, out
        /// Exception) after Open succeeds, and cleared in CloseSerialPort.
        /// </summary>
        private System.IO.Ports.SerialPort _serialPort = null;
        /// <summary>
        /// Marks that the caller wants the port open. OpenSerialPort(bool, out Exception) creates a
        /// handle only while this is true, so Close clearing it stops CheckSerialPort from
        /// reopening.
        /// </summary>
        private bool _serialPortInUse = false;
        private States _state;

        /// <summary>
        /// Set by RequestLineAsync and cleared when the next accepted line is delivered, so only
        /// one line completes a request.
        /// </summary>
        private bool _readLineRequested;
        /// <summary>
        /// Optional substring that a line must contain to complete a pending line request;
        /// RequestDesiredLineAsync sets and clears it.
        /// </summary>
        private string _readLinePattern;
        /// <summary>
        /// Set only after Dispose finishes without an exception, so a failed disposal can be
        /// retried.
        /// </summary>
        private bool _disposed;

        public string DeviceId => _deviceId;

        public string VendorIdCommand => _vendorIdCommand;

        /// <summary>
        /// Is software interface successfully open ?
        /// </summary>
        public bool IsOpen => _state != States.Created;

        /// <summary>
        /// Is Hardware connection closed ?
        /// </summary>
        public bool IsOffline => !(_serialPort?.IsOpen ?? false);

        /// <summary>
        /// Actual OS handle exists (Serial Port does not account for this)
        /// </summary>
        public bool SystemHandleIsOpen => _serialPort != null && _serialPort.IsOpen;

        /// <summary>
        /// Actual OS handle exists but the Serial Port is off-line
        /// </summary>
        public bool SystemHandleFailState => _serialPort != null && !_serialPort.IsOpen;

        /// <summary>
        /// Timestamp when Serial Port invalidated
        /// </summary>
        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;

        /// <summary>
        /// Timestamp for last handshaking, i.e. Serial Port successful build
        /// </summary>
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// An empty ID throws before any task starts. The parse task and the binary circulation
        /// task start here, both on _receiveBuffersCancel, and run for the object's lifetime; the
        /// hardware read task starts only when a handle opens.
        /// </summary>
        public SerialPortQueue(DevicesCommon common, string serialPortId, Microsoft.Extensions.Logging.ILogger logger)
        {
            if (string.IsNullOrEmpty(serialPortId))
                throw new SerialPortDriverTracedException(logger, "Cannot instantiate Serial Port device with empty ID");

            _deviceId = serialPortId;
            _common = common;
            _logger = logger;

            // Defaults are a newline terminator and the "*y0" vendor command string; callers can
            // replace both through SetOperationMode.
            SetOperationMode(SupportedMode.Default, '\n', "*y0");

            _receiveBuffersCancel = new CancellationTokenSource();
            var cancellationTokenQueue = _receiveBuffersCancel.Token;

            _queueParse = Task.Run(() => DequeueFromBuffer(cancellationTokenQueue), cancellationTokenQueue);
            _queueCirculateBinary = Task.Run(() => DequeueFromBufferParsedBinaryData(cancellationTokenQueue), cancellationTokenQueue);

            // Created keeps IsOpen false until Open succeeds.
            _state = States.Created;
        }

        /// <summary>
        /// When the ID splits on '#' into three or more parts, only the second part is shown, so
        /// "a#COM3#b" gives id COM3. Other IDs are shown whole, and an empty ID shows unknown.
        /// </summary>
        public override string ToString()
        {
            string id = "unknown";

            if (!string.IsNullOrEmpty(_deviceId)) {

                var parts = _deviceId.Split('#');
                if (parts.Length >= 3) {

                    id = parts[1];

                } else {

                    id = _deviceId;
                }
            }

            return $"{nameof(SerialPortQueue)} [id: {id}; State: {_state}; Mode: {Mode}]";
        }

        /// <summary>
        /// Only stores the values. An already open port keeps its NewLine until it is recreated,
        /// while WriteLineAsync and new binary messages use the new terminator at once.
        /// </summary>
        public SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand)
        {
            _lineSplit = (byte)lineSplit;
            _vendorIdCommand = vendorCommand;
            Mode = mode;

            return mode;
        }

        public event EventHandler<EventArgs> Attached;
        protected void InvokeAttached()
        {
            Attached?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises Attached only when the reported port name equals this instance's ID exactly, by
        /// case-sensitive string equality.
        /// </summary>
        private void DeviceManager_SerialPortAttached(object sender, string serialPort)
        {
            if (serialPort == _deviceId) {

                InvokeAttached();
            }
        }

        public event EventHandler<EventArgs> Detached;
        protected void InvokeDetached()
        {
            Detached?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Same ID filter as for Attached, raising Detached.
        /// </summary>
        private void DeviceManager_SerialPortDetached(object sender, string serialPort)
        {
            if (serialPort == _deviceId) {

                InvokeDetached();
            }
        }

        /// <summary>
        /// External mutex obtained after SerialPort object allocation
        /// </summary>
        private object _lockSerialPort = new object();

        /// <summary>
        /// Attempt at Serial Port open
        /// </summary>
        private class OpenCloseEventArgs : EventArgs
        {
            /// <summary>
            /// The OpenAsync and CloseAsync handlers turn these into an exception, a cancellation
            /// or a result, in that order of precedence.
            /// </summary>
            public bool Result;
            public Exception Error;
            public bool Cancelled;
        }

        /// <summary>
        /// Passed to the retrying OpenSerialPort overload: three tries with two 30 ms pauses when
        /// access is denied.
        /// </summary>
        private readonly int _attemptsOnSerialPortAccessDenied = 3;

        /// <summary>
        /// Open runs synchronously and raises Opened before it returns, so the handler must be
        /// attached first. Every failure path raises Opened with an exception, so a failed open
        /// faults the task rather than returning false. The handler detaches on its first call, so
        /// when OpenSerialPort and then Open both raise Opened, the first event's exception is the
        /// one seen.
        /// </summary>
        public async Task<bool> OpenAsync(string[] args)
        {
            var tcs = new TaskCompletionSource<bool>();

            // Temporary anonymous event handler
            void handler(object o, OpenCloseEventArgs e)
            {
                Opened -= handler;
                if (e.Error != null) {
                    tcs.TrySetException(e.Error);
                } else if (e.Cancelled) {
                    tcs.TrySetCanceled();
                } else {
                    tcs.TrySetResult(e.Result);
                }
            }

            Opened += handler;
            Open(args);
            return await tcs.Task;
        }

        private event EventHandler<OpenCloseEventArgs> Opened;
        private void InvokeOpened(bool result, Exception error = null, bool cancelled = false)
        {
            OpenCloseEventArgs eArgs = new OpenCloseEventArgs()
            {
                Result = result,
                Error = error,
                Cancelled = cancelled
            };
            Opened?.Invoke(this, eArgs);
        }

        /// <summary>
        /// Command Serial Port to take control
        /// </summary>
        public bool Open(string[] args)
        {
            // args is not read. Open proceeds only with a non-empty ID, state Created and no
            // existing handle; each refusal raises Opened with an exception and returns false.
            bool result = false;

            if (!string.IsNullOrEmpty(_deviceId)) {

                if (_state == States.Created) {

                    if (_serialPort == null) {

                        // Must be set before OpenSerialPort, because the inner overload creates a
                        // handle only while this flag is true.
                        _serialPortInUse = true;
                        var ret = OpenSerialPort();
                        if (ret) {

                            result = true;
                            _common?.WriteDeviceLog("Connected Serial Port", "ID from Operating System: " + (_serialPort?.ToString() ?? "null"), ToString());

                            InvokeOpened(true, null, false);

                        } else {

                            // ReconnectSerialPort(false) closes any handle left behind and never
                            // reopens, since its reopen step requires keepExistingOpen.
                            _serialPortInUse = false;
                            ReconnectSerialPort(false);

                            InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Unable to open Serial Port"), false);
                        }
                    } else {

                        InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Serial Port is invalid"), false);
                    }

                } else {

                    InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Serial Port is busy"), false);
                }

            } else {

                InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Serial Port ID is null or empty"), false);
            }

            return result;
        }

        /// <summary>
        /// Check Serial Port state and restore if unresponsive
        /// </summary>
        private void CheckSerialPort()
        {
            // Closes the handle only if it exists but reports not open, then tries to open again.
            // The reopen acts only while _serialPortInUse is true and no handle is held, so a
            // healthy port, or one the caller closed, is left as it is.
            ReconnectSerialPort(true);
            OpenSerialPort();
        }

        /// <summary>
        /// Check Serial Port access, lock if both available
        /// </summary>
        private bool OpenSerialPort()
        {
            // On failure with an exception, this logs a header chosen by exception type and raises
            // Opened with it, so callers other than Open, such as CheckSerialPort, also fire
            // Opened.
            bool ret = OpenSerialPort(_attemptsOnSerialPortAccessDenied, out var exception);

            if (ret) {
                _common?.WriteDeviceLog("Opened Serial Port OS handle", "ID from Operating System: " + (_serialPort?.ToString() ?? "null"), ToString());

            } else if (exception != null) {
                var header = "Cannot connect Serial Port";
                if (exception is UnauthorizedAccessException) {

                    header = "Cannot access Serial Port: check that no other application keep it open";
                }
                // UnauthorizedAccessException does not derive from IOException, so at most one of
                // the two header tests matches.
                if (exception is System.IO.IOException) {

                    header = "Cannot establish I/O with Serial Port";
                }
                _common?.WriteDeviceExceptionLog(header, exception, ToString());

                InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), header, exception), false);
            } else if (_serialPortInUse && SystemHandleFailState && !string.IsNullOrEmpty(_deviceId) && exception == null) {

                // SerialPort object issue -- instance already exists but its handle is unavailable
                _common?.WriteDeviceLog("Unable to open Serial Port OS handle", "ID from Operating System: " + (_serialPort?.ToString() ?? "null"), ToString());
            }
            return ret;
        }

        /// <summary>
        /// Attempt at opening Serial Port
        /// </summary>
        /// <param name="attempts">Number of attempts at checking Serial Port (> 1)</param>
        /// <param name="exception">Any exception specific to Serial Port opening</param>
        private bool OpenSerialPort(int attempts, out Exception exception)
        {
            // Clamps attempts to the range 1 to 10; for example, 0 becomes 1 and 25 becomes 10.
            if (attempts > MaxAttemptsAccessDenied)
                attempts = MaxAttemptsAccessDenied;

            if (attempts < 1)
                attempts = 1;

            bool result;

            // Trace with attempts at 3 and access denied every time: 3 becomes 2 after a 30 ms
            // pause, 2 becomes 1 after another pause, and the third failure takes the else branch.
            // That ends with _serialPortInUse false and state Created. Any other exception stops
            // after one try, and success, or no exception because there was nothing to open, ends
            // the loop.
            do {

                // Passing false leaves the state reset to this loop, so _serialPortInUse stays
                // true between retries and the inner overload keeps trying.
                result = OpenSerialPort(false, out exception);

                if (exception != null) {

                    if (attempts > 1 && exception is UnauthorizedAccessException xs) {

                        attempts--;
                        _common?.WriteDeviceExceptionLog($"Cannot access Serial Port, probing another: {attempts:D} attempts", xs, ToString());

                        // Cope with "Access Denied on COM port error"
                        Thread.Sleep(TimeSpan.FromMilliseconds(PauseAccessDenied_ms));

                    } else {

                        attempts = 0;

                        if (exception is UnauthorizedAccessException unauth) {

                            _common?.WriteDeviceExceptionLog("Cannot access Serial Port: it is open by another application", unauth, ToString());
                        }

                        _serialPortInUse = false;
                        _state = States.Created;
                    }
                } else {

                    attempts = 0;
                }

            } while (attempts > 0);

            return result;
        }

        /// <summary>
        /// Pause in ReconnectSerialPort after a handle is closed, before anything reopens the same
        /// port.
        /// </summary>
        const int PauseSoftwareReset_ms = 300;


        /// <summary>
        /// Attempt at opening Serial Port
        /// </summary>
        /// <param name="singleAttempt">Single attempt at checking Serial Port</param>
        /// <param name="exception">Any exception specific to Serial Port opening</param>
        private bool OpenSerialPort(bool singleAttempt, out Exception exception)
        {
            // Creates a handle only when the caller wants one, none exists and the ID is
            // non-empty; otherwise it returns false with no exception.
            bool result = false;

            exception = null;

            // The lock makes the null check and the assignment of _serialPort atomic with respect
            // to CloseSerialPort and other opens.
            lock (_lockSerialPort) {

                if (_serialPortInUse && _serialPort == null && !string.IsNullOrEmpty(_deviceId)) {
                    try {

                        // NewLine is a one-character string built from the line split byte; a byte
                        // above 127 is not valid ASCII and decodes as '?'.
                        string newLine = Encoding.ASCII.GetString(new byte[] { _lineSplit });

                        // Fixed settings are 115200 baud, a 64 KiB read buffer, a 1000 ms
                        // ReadTimeout and DTR asserted; other SerialPort settings keep their
                        // defaults.
                        var portRefit = new System.IO.Ports.SerialPort(_deviceId) {
                            BaudRate = 115200,
                            NewLine = newLine,
                            ReadBufferSize = _bufferLength,
                            ReadTimeout = LatencySerialPortIO_ms,
                            DtrEnable = true
                        };

                        portRefit.Open();

                        if (portRefit.IsOpen) {

                            _serialPort = portRefit;

                            StartReceive();

                            _state = States.Open;

                            // Records a successful open; both this and OfflineTimestamp are in
                            // UTC.
                            HandshakingTimestamp = DateTime.UtcNow;

                            result = true;
                        }
                    } catch (Exception ex) {
                        // Only a single-attempt caller has its state reset here; the retrying
                        // overload resets after its last try.
                        if (singleAttempt) {

                            _serialPortInUse = false;
                            _state = States.Created;
                        }

                        exception = ex;
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// With offlineMode true, state goes to Created and ReconnectSerialPort(false) closes the
        /// handle, and the method returns true once no open handle remains. With offlineMode false,
        /// Created becomes Offline so IsOpen is true, then ReconnectSerialPort(true) closes a
        /// failed handle or, when none is held, tries to reopen; the method returns true if a
        /// handle ends up open.
        /// </summary>
        public async Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            lock (_lockSerialPort) {

                if (offlineMode && _state != States.Created)
                    _state = States.Created;

                if (!offlineMode && _state == States.Created)
                    _state = States.Offline;

            }

            // Runs on the thread pool because ReconnectSerialPort can sleep 300 ms after a close.
            var handleIsOpen = await Task<bool>.Run(() => ReconnectSerialPort(!offlineMode));


            return handleIsOpen == !offlineMode;
        }

        /// <summary>
        /// Attempt at closure Serial Port -- Full success requires IDispose
        /// </summary>
        private event EventHandler<OpenCloseEventArgs> Closed;
        private void InvokeClosed(bool result, Exception error = null, bool cancelled = false)
        {
            OpenCloseEventArgs eArgs = new OpenCloseEventArgs()
            {
                Result = result,
                Error = error,
                Cancelled = cancelled
            };
            Closed?.Invoke(this, eArgs);
        }

        /// <summary>
        /// Close raises Closed with result true after its work, so the task normally resolves to
        /// true. If a close inside ReconnectSerialPort throws, Closed is first raised with that
        /// exception, and the self-detaching handler turns it into a faulted task.
        /// </summary>
        public async Task<bool> CloseAsync()
        {
            var tcs = new TaskCompletionSource<bool>();

            // Temporary anonymous event handler
            void handler(object o, OpenCloseEventArgs e)
            {
                Closed -= handler;
                if (e.Error != null) {
                    tcs.TrySetException(e.Error);
                } else if (e.Cancelled) {
                    tcs.TrySetCanceled();
                } else {
                    tcs.TrySetResult(e.Result);
                }
            }

            Closed += handler;
            Close();
            return await tcs.Task;
        }

        /// <summary>
        /// Command Serial Port to release control
        /// </summary>
        public bool Close()
        {
            // Cleared first so that any later open check, including the one in CheckSerialPort,
            // declines to create a handle.
            _serialPortInUse = false;

            bool result = false;
            lock (_lockSerialPort) {
                // When state is already Created there is nothing to release and the handle is not
                // touched; otherwise state is reset and any handle is closed unconditionally.
                result = _state == States.Created;
                if (!result)
                    _state = States.Created;
            }

            if (result) {
                InvokeClosed(result: true, null, false);
            } else {

                ReconnectSerialPort(false);

                InvokeClosed(result: true, null, false);
            }

            // Returns true in both branches; close failures surface only through the Closed event
            // and the log.
            return true;
        }

        /// <summary>
        /// Checks software Serial Port handshaking and corrects any condition of failed connectivity
        /// </summary>
        /// <param name="keepExistingOpen">Only close if the port is in failed state</param>
        private bool ReconnectSerialPort(bool keepExistingOpen)
        {
            // CloseSerialPort sets state to Created whenever it closes, so the reopen step below
            // runs only when nothing was closed and no handle exists while state is Open or
            // Offline, as after ControlOnlineModeAsync(false) from Created.
            var ret = CloseSerialPort(keepExistingOpen, out var exception);
            if (ret) {

                _common?.WriteDeviceLog("Closed Serial Port OS handle", "Configured ID: " + (_deviceId ?? "empty"), ToString());

                // Serial Port close is not handled internally by the driver wrapper thus, the need for a software reset delay
                Thread.Sleep(TimeSpan.FromMilliseconds(PauseSoftwareReset_ms));
            }

            if (exception != null) {

                _common?.WriteDeviceExceptionLog("Cannot close Serial Port OS handle", exception, ToString());
                InvokeClosed(result: false, exception, false);
            }

            if (IsOpen & keepExistingOpen) {
                if (SystemHandleFailState || _serialPort == null) {

                    OpenSerialPort();
                }
            }



            // Reports whether an OS handle is open after the call, not whether a close happened.
            return SystemHandleIsOpen;
        }

        /// <summary>
        /// Longest time SuspendQueue waits for a task to finish.
        /// </summary>
        const int PauseQueueSuspend_ms = 200;

        /// <summary>
        /// Attempt at closing Serial Port
        /// </summary>
        /// <param name="keepExistingOpen">Only close if the port is in failed state</param>
        /// <param name="exception">Any exception specific to Serial Port closing</param>
        private bool CloseSerialPort(bool keepExistingOpen, out Exception exception)
        {
            // With keepExistingOpen, only a handle that exists but reports closed is released;
            // without it, any handle is released.
            bool result = false;

            exception = null;

            lock (_lockSerialPort) {

                var condition = _serialPort != null;

                if (keepExistingOpen) {

                    condition &= SystemHandleFailState;
                }

                if (condition) {

                    // State is reset before the close attempt, so a close that throws still leaves
                    // state Created while _serialPort stays assigned.
                    _state = States.Created;

                    try {

                        // Cancels the read loop's token before the handle closes; that loop also
                        // stops once SystemHandleIsOpen turns false.
                        StopReceive();

                        _serialPort?.Close();

                        _serialPort = null;

                        OfflineTimestamp = DateTime.UtcNow;

                        result = true;

                    } catch (Exception ex) {

                        exception = ex;
                    }
                }

            }

            return result;
        }

        /// <summary>
        /// Queue suspension
        /// </summary>
        private void SuspendQueue(Task queue, string name, CancellationTokenSource cancellation)
        {
            // A null task, such as _queueIO before any open, needs no waiting.
            if (queue == null)
                return;

            var condition = false;

            lock (_tokenSourceLock) {

                // The token source is read under _tokenSourceLock because StartReceive and Dispose
                // replace or dispose _receiveHardwareCancel.
                condition = cancellation != null && cancellation.IsCancellationRequested;
            }

            Exception lethal = null;

            try {

                // Waits when cancellation was requested or the task is still running; a task that
                // has already completed is only disposed.
                if (condition || !queue.IsCompleted) {

                    try {

                        // Task.Wait rethrows a faulted or cancelled task's failure as an
                        // AggregateException, handled below; a 200 ms wait that expires becomes a
                        // TimeoutException that is only logged.
                        if (!queue.Wait(PauseQueueSuspend_ms) && !queue.IsCompleted) {

                            throw new TimeoutException($"Timeout of {name} cancellation");
                        }


                    } catch (AggregateException ag) when (ag.InnerException is OperationCanceledException) {

                    } catch (AggregateException ae) {

                        var af = ae.Flatten();

                        if (af != null && af.InnerExceptions != null && af.InnerExceptions.Count > 1) {

                            // With several inner exceptions, any OperationCanceledException among
                            // them counts the whole set as a cancellation, and nothing is
                            // reported.
                            if (af.InnerExceptions.FirstOrDefault(x => x != null && x is OperationCanceledException) == null) {

                                lethal = (ae.InnerException ?? ae);
                            }

                        } else {

                            // A single inner exception that is not an OperationCanceledException
                            // is reported.
                            lethal = (ae.InnerException ?? ae);
                        }

                    } catch (OperationCanceledException) {

                    } catch (TimeoutException tm) {

                        _common?.WriteDeviceExceptionLog($"timeout suspending {name} task", tm, ToString());

                    } catch (Exception ex) {

                        lethal = ex;
                    }


                    if (lethal != null) {

                        _common?.WriteDeviceExceptionLog($"Issue in {name} reinitialization", lethal, ToString());
                    }
                }

                // Task.Dispose throws when the task has not completed, as after a timed-out wait;
                // the outer catch logs that and the task keeps running.
                queue.Dispose();

            } catch (Exception eq) {

                _common?.WriteDeviceExceptionLog($"Cannot Dispose Queue {name} for suspension", eq, ToString());
            }
        }

        /* Serial Port Ops manager */

        private enum States
        {
            /// <summary>
            /// The only state in which IsOpen is false, meaning the caller has not opened the port.
            /// </summary>
            Created,

            /// <summary>
            /// Set once an OS handle has opened.
            /// </summary>
            Open,

            Sending,

            Reading,

            Waiting,

            /// <summary>
            /// Set by ControlOnlineModeAsync(false); IsOpen is true in this state.
            /// </summary>
            Offline

        }

        public enum TraceOption
        {
            None,

            AppConsole,

            LogFile
        }


        /// <summary>
        /// Raw chunks from the read loop in arrival order, consumed by the parse task; each array
        /// is a fresh copy sized to the bytes read.
        /// </summary>
        private readonly BlockingCollection<byte[]> _receiveBuffers = new BlockingCollection<byte[]>();
        /// <summary>
        /// Guards every read, replacement and disposal of _receiveHardwareCancel.
        /// </summary>
        private readonly object _tokenSourceLock = new object();
        /// <summary>
        /// Per-handle token for the read loop: StopReceive cancels it, and StartReceive replaces it
        /// when it is already cancelled.
        /// </summary>
        private CancellationTokenSource _receiveHardwareCancel = new CancellationTokenSource();
        /// <summary>
        /// Token for the parse and circulation tasks for the instance's lifetime; those loops end
        /// through CompleteAdding in Dispose.
        /// </summary>
        private readonly CancellationTokenSource _receiveBuffersCancel;
        private Task _queueIO;
        private readonly Task _queueParse;
        private readonly Task _queueCirculateBinary;
        private readonly byte[] _streamBuffer = new byte[_bufferLength];


        // mutually exclusive modes: options: file-style read & parse, fire-and-forget binary process
        private bool _readingModeBinary = false;
        /// <summary>
        /// Only the two binary request methods change these flags, always as a pair, so text
        /// parsing is off while a binary request waits.
        /// </summary>
        private bool _readingModeTextual = true;

        /// <summary>
        /// Finished or rejected binary messages as (timestamp, dataset) pairs, drained by the
        /// circulation task.
        /// </summary>
        private readonly BlockingCollection<KeyValuePair<ulong, byte[]>> _binaryBuffers = new BlockingCollection<KeyValuePair<ulong, byte[]>>();

        /// <summary>
        /// Message being assembled. It stays null until a binary request is made, each binary
        /// request replaces it, and a completed message is renewed in place.
        /// </summary>
        private SerialBinaryMessage _currentRead = null;
        private readonly object _currentReadLock = new object();

        /// <summary>
        /// Any previous read task is waited on first. A cancelled token source is replaced, so the
        /// new read loop gets an uncancelled token. Called inside _lockSerialPort after
        /// _serialPort is assigned.
        /// </summary>
        private void StartReceive()
        {
            SuspendQueue(_queueIO, "Queue of Hardware receive", _receiveHardwareCancel);

            var cancellationToken = _receiveBuffersCancel.Token;

            lock (_tokenSourceLock) {

                if (_receiveHardwareCancel != null && _receiveHardwareCancel.IsCancellationRequested) {

                    _receiveHardwareCancel.Dispose();
                    _receiveHardwareCancel = null;
                }

                if (_receiveHardwareCancel == null) {

                    _receiveHardwareCancel = new CancellationTokenSource();
                }

                cancellationToken = _receiveHardwareCancel.Token;

            }

            // The read loop tests SystemHandleIsOpen before each read. It starts after
            // _serialPort is set.
            _queueIO = Task.Run(async () => await SerialPort_ContinuousIO(_bufferLength, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Only requests cancellation and does not wait; StartReceive or Dispose later waits on the
        /// read task through SuspendQueue.
        /// </summary>
        private void StopReceive()
        {
            lock (_tokenSourceLock) {

                _receiveHardwareCancel?.Cancel();
            }
        }

        /// <summary>
        /// Serial Port continuous IO
        /// </summary>
        private async Task<DateTime> SerialPort_ContinuousIO(int bufferLength, CancellationToken cancellationToken)
        {
            // Time the loop exits, kept only as the task's result.
            var lastReadTime = DateTime.Now;

            if (bufferLength <= 0)
                throw new ArgumentException(nameof(bufferLength));

            // One reusable buffer per loop. Each read copies out only the bytes received, so a
            // 12-byte read yields a 12-byte array and later reads cannot overwrite queued data.
            var buffer = new byte[bufferLength];

            try {

                while (SystemHandleIsOpen) {

                    var size = await _serialPort.BaseStream.ReadAsync(buffer, 0, bufferLength, cancellationToken);
                    if (size > 0) {

                        var offset = new byte[size];
                        System.Buffer.BlockCopy(buffer, 0, offset, 0, size);

                        // Add throws once Dispose has called CompleteAdding; the catch below logs
                        // that and the loop ends.
                        _receiveBuffers.Add(offset);
                    }
                }

            } catch (Exception ex) {
                // Any failure ends the loop, including cancellation from StopReceive or a closed
                // handle; a new loop starts only on the next successful open.
                _common?.WriteDeviceExceptionLog("Cannot communicate with Serial Port in SerialPort_ContinuousIO", ex, ToString());
            } finally {

                lastReadTime = DateTime.Now;
            }

            return lastReadTime;

        }

        /// <summary>
        /// Parsing of the raw buffers received from the Serial Port
        /// </summary>
        /// <param name="cancellationToken"></param>
        private void DequeueFromBuffer(CancellationToken cancellationToken)
        {
            // Blocks on TryTake until a chunk arrives. After CompleteAdding, once the queue is
            // empty, TryTake returns false and IsCompleted ends the loop. Chunks are handled one
            // at a time, so the parsing state needs no lock against itself.
            while (!_receiveBuffers.IsCompleted) {

                if (_receiveBuffers.TryTake(out var data, Timeout.Infinite, cancellationToken)) {

                    // Offset 0 covers the whole chunk; nonzero offsets come only from recursion in
                    // the binary path.
                    ProcessFromBuffer(data, 0);
                }
            }
        }

        private void ProcessFromBuffer(byte[] data, ushort recursiveOffset)
        {
            // The flags are read once per call, so a chunk, or the rest of one after a completed
            // binary message, is routed by the mode in force at that moment.
            var binaryFlag = _readingModeBinary;
            var textualFlag = _readingModeTextual;

            if (binaryFlag) {
                // Each path catches its own errors, so a bad chunk is logged and the parse task
                // keeps running.
                try {

                    ProcessBinaryDataFromBuffer(data, recursiveOffset);

                } catch (Exception ex) {
                    _common?.WriteDeviceExceptionLog("Error parsing Binary data from Serial Port output", ex, ToString());
                }
            }

            if (textualFlag) {

                try {

                    ProcessTextFromBuffer(data, recursiveOffset);

                } catch (Exception ex) {
                    _common?.WriteDeviceExceptionLog("Error parsing Textual data from Serial Port output", ex, ToString());
                }
            }

        }

        /// <summary>
        /// Circulation of expected known size from buffer and accumulated in byte[] array
        /// </summary>
        /// <param name="data"></param>
        public void ProcessBinaryDataFromBuffer(byte[] data, ushort recursiveOffset)
        {
            // Data is dropped when there is no binary request or the message is in Error or
            // Undefined state. A Complete message is replaced by a fresh one with the same format
            // and byte order, so consecutive messages in one stream are assembled in turn.
            lock (_currentReadLock) {

                if (_currentRead == null)
                    return;

                if (_currentRead.Process == SerialBinaryMessage.State.Error)
                    return;

                if (_currentRead.Process == SerialBinaryMessage.State.Undefined)
                    return;

                if (_currentRead.Process == SerialBinaryMessage.State.Complete) {

                    var fmt = _currentRead.Format;
                    var order = _currentRead.SortedBigEndian;

                    _currentRead = new SerialBinaryMessage(fmt, _lineSplit, order);
                }

            }

            // Checked after the renewal, so even an empty remainder renews a completed message.
            if (data == null || data.Length <= recursiveOffset)
                return;

            bool more = false;
            ushort processed = recursiveOffset;

            lock (_currentReadLock) {

                // processed becomes the start offset of the next pass, and more asks for that pass
                // over the remaining bytes.
                more = _currentRead.ExtractBinaryData(data, recursiveOffset, out processed);

                if (_currentRead.Process == SerialBinaryMessage.State.Complete) {

                    // Both Complete and Reject messages are queued, so a rejected message also
                    // completes a waiting binary request.
                    _binaryBuffers.Add(new KeyValuePair<ulong, byte[]>(_currentRead.Timestamp, _currentRead.Dataset));
                }

                if (_currentRead.Process == SerialBinaryMessage.State.Reject) {

                    _binaryBuffers.Add(new KeyValuePair<ulong, byte[]>(_currentRead.Timestamp, _currentRead.Dataset));
                }
            }

            if (more) {

                // Re-enters through ProcessFromBuffer, so the remainder can go to the text parser
                // if the mode has switched back in the meantime.
                ProcessFromBuffer(data, processed);
            }
        }


        private event EventHandler<KeyValuePair<ulong, byte[]>> BinaryDataReceived;

        private void InvokeBinaryDataReceived(KeyValuePair<ulong, byte[]> data)
        {
            BinaryDataReceived?.Invoke(this, data);
        }

        /// <summary>
        /// Runs for the instance's lifetime, and subscribers run on this task's thread. A failing
        /// subscriber is logged and the loop moves on to the next message.
        /// </summary>
        private void DequeueFromBufferParsedBinaryData(CancellationToken cancellationToken)
        {
            // Blocks only until an item is available for taking
            while (!_binaryBuffers.IsCompleted) {
                if (_binaryBuffers.TryTake(out var data, Timeout.Infinite, cancellationToken)) {

                    try {

                        InvokeBinaryDataReceived(data);

                    } catch (Exception ex) {
                        _common?.WriteDeviceExceptionLog("Error in Serial Port driver dequeuing data from buffer of parsed binary messages", ex, ToString());
                    }

                }
            }
        }

        /* External interactivity with Serial Port */

        public event EventHandler<string> TextReceived;

        internal event EventHandler<ReadLineEventArgs> ParsedTextFromBuffer;

        /// <summary>
        /// Raised for the first accepted line after a request; RequestLineAsync attaches one
        /// self-removing handler per request.
        /// </summary>
        private event EventHandler<ReadLineEventArgs> ParsedFirstLineFromBuffer;

        private void InvokeParsedTextFromBuffer(byte[] buffer, string reply, Exception error = null, bool cancelled = false)
        {
            // The event args carry the raw bytes and the reply with non-printing symbols removed,
            // while TextReceived gets the reply string as decoded.
            ReadLineEventArgs eArgs = new ReadLineEventArgs()
            {
                Binary = buffer,
                Reply = SerialBinaryMessage.ClearNonPrintingSymbols(reply),
                Error = error,
                Cancelled = cancelled
            };
            ParsedTextFromBuffer?.Invoke(this, eArgs);
            TextReceived?.Invoke(this, reply);

            // Every handler attached at this moment receives the same line, so overlapping line
            // requests resolve with one reply.
            if (_readLineRequested) {

                // Blank or whitespace-only lines never satisfy a request.
                if (!string.IsNullOrEmpty(reply) && !string.IsNullOrWhiteSpace(reply)) {

                    // Optional filter for line acceptance

                    if (!string.IsNullOrEmpty(_readLinePattern)) {

                        // A non-matching line is skipped, but the request stays pending for later
                        // lines; Contains is an ordinal, case-sensitive match.
                        if (!reply.Contains(_readLinePattern)) {

                            return;
                        }
                    }

                    // Cleared before raising, so this line is the only one delivered for the
                    // request.
                    _readLineRequested = false;

                    ParsedFirstLineFromBuffer?.Invoke(this, eArgs);
                }

            }
        }

        /// <summary>
        /// Bytes of a line still in progress, kept across chunks: '1' and '2' in one read, then '3'
        /// and a carriage return in the next, yield the line "123".
        /// </summary>
        private List<byte> _textualBuffer = new List<byte>();

        /// <summary>
        /// Lines end at byte 10 (line feed) or 13 (carriage return), whatever _lineSplit is. Empty
        /// lines are not reported, so "OK" followed by CR and LF produces one line, "OK", and the
        /// LF finds an empty buffer.
        /// </summary>
        private void ProcessTextFromBuffer(byte[] data, ushort recursiveOffset)
        {
            if (data == null || data.Length <= recursiveOffset)
                return;

            var length = data.Length;

            for (int i = recursiveOffset; i < length; i++) {

                var val = data[i];

                // control character read
                if (val == MaxAttemptsAccessDenied || val == 13) {

                    var count = _textualBuffer.Count;
                    if (count > 0) {

                        var asInput = _textualBuffer.ToArray();
                        // ASCII decoding turns bytes above 127 into '?'.
                        var decoded = Encoding.ASCII.GetString(asInput, 0, count);

                        // asInput is a copy, so clearing the buffer after the event leaves the
                        // args' Binary array intact.
                        InvokeParsedTextFromBuffer(asInput, decoded);

                        _textualBuffer.Clear();
                    }

                } else {

                    // mid-bits or terminating bit read
                    _textualBuffer.Add(val);
                }
            }
        }

        /// <summary>
        /// Write command terminated by the line split character
        /// </summary>
        /// <param name="command"></param>
        public async Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken)
        {
            // A null or empty command throws instead of returning false. With the default
            // terminator, "*y0" is sent as its three characters plus a line feed.
            if (string.IsNullOrEmpty(command))
                throw new ArgumentNullException(nameof(command), "Cannot execute empty command for Serial Port device in WriteLineAsync");

            var bytes = Encoding.ASCII.GetBytes(command + ((char)_lineSplit).ToString());

            // The token is checked only here, before sending; it does not cancel the write itself.
            if (cancellationToken.IsCancellationRequested) {

                return false;

            } else {

                return await WriteCommandAsync(bytes, command);
            }
        }

        /// <summary>
        /// Write byte array
        /// </summary>
        /// <param name="commandBytes"></param>
        public async Task<bool> WriteBytesAsync(byte[] commandBytes, CancellationToken cancellationToken)
        {
            // Null or empty arrays throw ArgumentNullException.
            if (commandBytes == null || commandBytes.Length < 1)
                throw new ArgumentNullException(nameof(commandBytes), "Cannot execute empty command for Serial Port device in WriteBytesAsync");

            if (cancellationToken.IsCancellationRequested) {

                return false;

            } else {

                return await WriteCommandAsync(commandBytes, null);
            }
        }

        /// <summary>
        /// Turns every send failure into false after logging, using the text command or, for raw
        /// bytes, their Base64 form. A write cancelled by the timeout token lands in the first
        /// catch.
        /// </summary>
        private async Task<bool> WriteCommandAsync(byte[] commandBytes, string originalCommand)
        {
            try {

                await SendBytesAsync(commandBytes)
                    .ConfigureAwait(continueOnCapturedContext: false);

            } catch (OperationCanceledException timeoutExpired) {

                string action = $" writing into Serial Port command: {originalCommand ?? Convert.ToBase64String(commandBytes)}";
                _common?.WriteDeviceExceptionLog($"Timeout{action}", timeoutExpired, ToString());

                return false;

            } catch (Exception ex) {

                string action = $" write command into Serial Port: {originalCommand ?? Convert.ToBase64String(commandBytes)}";
                _common?.WriteDeviceExceptionLog($"Cannot{action}", ex, ToString());

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs CheckSerialPort before each write, which may close a failed handle, sleep 300 ms
        /// and reopen. It throws when no handle is available, and WriteCommandAsync turns that into
        /// false.
        /// </summary>
        private async Task SendBytesAsync(byte[] buffer)
        {
            CheckSerialPort();

            if (_serialPort == null)
                throw new SerialPortDriverTracedException(_logger, $"OS handle for Serial Port is null");

            // The registration only logs; the token passed to WriteAsync is what bounds the write
            // to DefaultWriteTimeout_ms.
            using (var timeoutCancellation = new CancellationTokenSource(DefaultWriteTimeout_ms))
            using (var timeoutRegistration = timeoutCancellation.Token.Register(() => {
                                        
                _common?.WriteDeviceLog("Error Serial Port IO", $"Timeout expired when writing command into Serial Port: {ToString()} -  on command: {buffer}", ToString());

            }, useSynchronizationContext: false)) {

                await _serialPort.BaseStream.WriteAsync(buffer, 0, buffer.Length, timeoutCancellation.Token);
            }
        }

        /// <summary>
        /// An empty pattern falls back to RequestLineAsync. The pattern is shared instance state,
        /// so it applies to any line request pending at the same time, and it is cleared whether
        /// the request succeeds, times out or fails.
        /// </summary>
        public async Task<string> RequestDesiredLineAsync(string command, string pattern, int timeout_ms, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(pattern)) {

                return await RequestLineAsync(command, timeout_ms, cancellationToken);
            }

            try {

                _readLinePattern = pattern;

                var line = await RequestLineAsync(command, timeout_ms, cancellationToken);

                _readLinePattern = null;

                return line;

            } catch (Exception) {

                _readLinePattern = null;

                throw;
            }
        }

        /// <summary>
        /// Sends the command, then resolves with the first accepted non-blank line raised by the
        /// parse task. When timeout_ms passes, the task is cancelled and await throws
        /// TaskCanceledException. The caller's token is checked only before the write, and the
        /// request flag and handler are set beforehand, so a reply parsed during the write is still
        /// caught.
        /// </summary>
        public async Task<string> RequestLineAsync(string command, int timeout_ms, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<string>();

            var timeoutCancellation = new CancellationTokenSource(timeout_ms);
            var timeoutRegistration = timeoutCancellation.Token.Register(() => {

                tcs.TrySetCanceled();

                var labelTimeout = $" of {timeout_ms} ms expired when reading response from Serial Port: {ToString()} -  by command: {command}";
                _common?.WriteDeviceLog("Error Serial Port IO", $"Timeout{labelTimeout}", ToString());

            }, useSynchronizationContext: false);

            // Temporary anonymous event handler
            void completion(object o, ReadLineEventArgs e)
            {
                void action()
                {
                    // Disposing the registration stops the timeout callback and its log from
                    // running after a reply.
                    ParsedFirstLineFromBuffer -= completion;
                    timeoutRegistration.Dispose();
                }

                action();

                if (e.Error != null) {
                    tcs.TrySetException(e.Error);
                } else if (e.Cancelled) {
                    tcs.TrySetCanceled();
                } else {
                    // Reply is the cleaned text from the event args.
                    tcs.TrySetResult(e.Reply);
                }

            }

            _readLineRequested = true;
            ParsedFirstLineFromBuffer += completion;

            try {

                if (!await WriteLineAsync(command, cancellationToken))
                    throw new SerialPortDriverTracedException(_logger, ToString(), $"Error communicating with Serial Port:\nCannot send Command:\n{command ?? "null"}");

            } catch {

                // A failed or throwing write removes the handler and the timeout registration
                // before rethrowing.
                timeoutRegistration.Dispose();
                ParsedFirstLineFromBuffer -= completion;

                throw;
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Starts a new binary message of the given format, with the byte order flag false,
        /// switches parsing to binary mode and resolves with the first circulated message, complete
        /// or rejected. With an empty command nothing is written, and PushToParsing is called on
        /// the new message instead.
        /// </summary>
        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryAsync(string command, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            var tcs = new TaskCompletionSource<KeyValuePair<ulong, byte[]>>();

            // Replacing _currentRead abandons any message still being assembled.
            lock (_currentReadLock) {

                _currentRead = new SerialBinaryMessage(format, _lineSplit, false);

                if (string.IsNullOrEmpty(command)) {

                    _currentRead.PushToParsing();
                }
            }

            var timeoutCancellation = new CancellationTokenSource(timeout_ms);

            // Restores text mode and detaches. It can run from completion, timeout or a failed
            // write, and text lines go unparsed until it runs.
            void action()
            {
                BinaryDataReceived -= completion;

                _readingModeTextual = true;
                _readingModeBinary = false;

                timeoutCancellation.Dispose();
            }

            void completion(object o, KeyValuePair<ulong, byte[]> e)
            {
                action();

                tcs.TrySetResult(e);
            }

            // The timeout callback also calls action, so text mode comes back when no message
            // arrives within timeout_ms.
            timeoutCancellation.Token.Register(() => {

                action();

                tcs.TrySetCanceled();

                var labelTimeout = $" of {timeout_ms} ms expired when reading response from Serial Port: {ToString()} -  by command: {command}";
                _common?.WriteDeviceLog("Error Serial Port IO", "Timeout" + labelTimeout, ToString());

            }, useSynchronizationContext: false);

            // The mode flags switch and the handler attaches before the write, so a reply parsed
            // right after sending reaches this request.
            _readingModeTextual = false;
            _readingModeBinary = true;

            BinaryDataReceived += completion;

            if (!string.IsNullOrEmpty(command)) {

                try {

                    if (!await WriteLineAsync(command, cancellationToken))
                        throw new SerialPortDriverTracedException(_logger, ToString(), $"Error communicating with Serial Port:\nCannot send Command:\n{command ?? "null"}");

                } catch {

                    action();

                    throw;
                }
            }

            return await tcs.Task;
        }

        /// <summary>
        /// Sends the optional text command with its terminator, then the payload bytes unchanged;
        /// each write goes through CheckSerialPort and the 200 ms write timeout.
        /// </summary>
        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryWithPayloadAsync(string command, byte[] payload, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            var tcs = new TaskCompletionSource<KeyValuePair<ulong, byte[]>>();

            // Unlike RequestBinaryAsync, no PushToParsing is called. The returned task completes
            // when a binary message is circulated, or is cancelled after timeout_ms.
            lock (_currentReadLock) {

                _currentRead = new SerialBinaryMessage(format, _lineSplit, false);
            }

            var timeoutCancellation = new CancellationTokenSource(timeout_ms);

            void action()
            {
                BinaryDataReceived -= completion;

                _readingModeTextual = true;
                _readingModeBinary = false;

                timeoutCancellation.Dispose();
            }

            void completion(object o, KeyValuePair<ulong, byte[]> e)
            {
                action();

                tcs.TrySetResult(e);
            }

            timeoutCancellation.Token.Register(() => {

                action();

                tcs.TrySetCanceled();

                var labelTimeout = $" of {timeout_ms} ms expired when reading response from Serial Port: {ToString()} -  by command: {command}";
                _common?.WriteDeviceLog("Error Serial Port IO", "Timeout" + labelTimeout, ToString());

            }, useSynchronizationContext: false);

            _readingModeTextual = false;
            _readingModeBinary = true;

            BinaryDataReceived += completion;

            try {

                if (!string.IsNullOrEmpty(command)) {

                    if (!await WriteLineAsync(command, cancellationToken))
                        throw new SerialPortDriverTracedException(_logger, ToString(), $"Error sending textual part of binary command with payload to Serial Port: {command}");
                }

                // A null or empty payload throws ArgumentNullException here, and the catch
                // restores text mode before rethrowing.
                if (!await WriteBytesAsync(payload, cancellationToken))
                    throw new SerialPortDriverTracedException(_logger, ToString(), $"Error sending binary payload to Serial Port from Command: {(command ?? "with empty textual prefix command")}");

            } catch {

                action();

                throw;
            }

            return await tcs.Task;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool bDisposing)
        {
            // Order matters: Close releases the handle and cancels the read token, and
            // CompleteAdding lets the parse and circulation loops drain and exit. Each task is
            // then waited on for up to 200 ms before its token sources and queues are disposed.
            if (!_disposed & bDisposing) {

                try {

                    Console.WriteLine($"{DateTime.Now:O}:\t " + "Disposing Serial Port: " + _deviceId);

                    Close();

                    // From here, any Add from a read loop still running throws, which that loop
                    // logs before exiting.
                    _receiveBuffers.CompleteAdding();
                    _binaryBuffers.CompleteAdding();

                    // When a handle was open, Close has already cancelled this task's token
                    // through StopReceive.
                    SuspendQueue(_queueIO, "Queue of Hardware receive", _receiveHardwareCancel);
                    SuspendQueue(_queueParse, "Queue of textual parsing", _receiveBuffersCancel);
                    SuspendQueue(_queueCirculateBinary, "Queue of binary circulation", _receiveBuffersCancel);

                    lock (_tokenSourceLock) {

                        _receiveHardwareCancel?.Dispose();
                        _receiveHardwareCancel = null;
                    }

                    _receiveBuffersCancel.Dispose();
                    _receiveBuffers.Dispose();
                    _binaryBuffers.Dispose();

                    // Any exception above skips this line, so a later Dispose call repeats the
                    // whole sequence.
                    _disposed = true;

                } catch (Exception ex) {

                    Console.WriteLine($"{DateTime.Now:O}:\t " + "ERROR disposing Serial Port: " + ex.Message);
                    _common?.WriteDeviceExceptionLog("Exception occurred at disposing of SerialPortTr", ex, _deviceId);
                }
            }
        }

    }
}
