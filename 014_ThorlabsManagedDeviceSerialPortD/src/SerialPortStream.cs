using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;

using System.Runtime.InteropServices;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Thorlabs.ManagedDevice.Trace;

using Thorlabs.ManagedDevice.SerialPortDriver.Connect;
using static Thorlabs.ManagedDevice.SerialPortDriver.SerialBinaryMessage;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
    /// <summary> Serial Port driver for ManagedDevice, supporting the pre-Open stream query to select proper device </summary>
    public sealed class SerialPortStream : ISerialPortDriver, IManagedDevice, IDisposable
    {
        /// <summary> Time to wait I/O of Serial Port loop before cancellation. </summary>
        public const int LatencySerialPortIO_ms = 1_000;
        private const int MaxAttemptsAccessDenied = 10;
        private const int PauseAccessDenied_ms = 30;
        private const int PauseSoftwareReset_ms = 300;
        private const int PauseQueueSuspend_ms = 200;
        private static readonly int _bufferLength = 65536;

        /// <summary> Default timeout for write command to Serial Port </summary>
        public static readonly int DefaultWriteTimeout_ms = 200; //i.e., write into BaseStream synchronously

        /// <summary> Check for Architecture in use supporting BigEndian layout to reverse Binary Data format </summary>
        public static readonly bool RuntimeIsBigEndian = !BitConverter.IsLittleEndian;

        private readonly ILogger _logger = null; //Logger 
        private byte _lineSplit;

        /// <summary> Unique identificator of used Serial Port </summary>
        private readonly string _deviceId = null;
        /// <summary> Command for searching with this Serial Port from Management application </summary>
        private string _vendorIdCommand = null;

        /// <summary> Hardware Driver of Serial Port </summary>
        private SerialPort _serialPort = null;

        /// <summary> Current state of Serial Port opening </summary>
        private States _state = States.Created;

        /// <summary> Current state of Serial Port online/offline mode and commands/binaries processing </summary>
        public bool IsOffline => _state != States.Online;

        /// <summary> Initial time for reconnection </summary>
        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;

        /// <summary> Time of initial 'Parser' control command setting the handshaking for ParserMode of Serial Port,
        /// Default is <see cref="DateTime.MinValue"/> if no command is perfomed after Opening </summary>
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;

        /// <summary> Serial Port driver state for process parsing of Binary data, useful with Firmware data control </summary>
        private SupportedMessageType _formatStream = SupportedMessageType.Skip;
        private readonly BlockingCollection<byte[]> _receiveBuffers = new BlockingCollection<byte[]>();

        /// <summary> Thread-protecting access to CancellationTokenSource properties </summary>
        private object _lockSerialPort = new object();
        private readonly object _tokenSourceLock = new object();

        /// <summary> Number of attempts to open the Serial Port when access is denied </summary>
        private readonly int _attemptsOnSerialPortAccessDenied = 3; //init

        /// <summary> Cancel with IO for Hardware connection (not with max infinity (Task.WhenAny) and I/O of Serial port reset at operation suspension) </summary>
        private CancellationTokenSource _receiveHardwareCancel = new CancellationTokenSource();

        // buffer to process incoming data from serial port
        private readonly byte[] _streamBuffer = new byte[_bufferLength];

        /// <summary> Buffers of Binary data and timestamps parsed from SerialPort Stream buffer </summary>
        private readonly BlockingCollection<KeyValuePair<ulong, byte[]>> _binaryBuffers =
            new BlockingCollection<KeyValuePair<ulong, byte[]>>();
        /// <summary> Buffers of Textual data parsed from SerialPort Stream buffer </summary>
        private readonly BlockingCollection<string> _textualBuffers =
            new BlockingCollection<string>();

        /// <summary> For thread-safeness introduce a Lock-instance object for '_currentRead'-field access </summary>
        private readonly object _currentReadLock = new object();
        /// <summary> Context of the Serial Port incoming I/O bytes control </summary>
        private SerialBinaryMessage _currentRead = null;

        private readonly CancellationTokenSource _receiveBuffersCancel = null;
        private Task _queueIO = null;
        private readonly Task _queueParse = null;

        /// <summary> Public constructor of Serial Port driver </summary>
        public SerialPortStream(ILogger logger, string serialPortId)
        {
            // A null or empty port name throws at once, because the name is the only key used to
            // open the port and to match attach and detach events.
            if (string.IsNullOrEmpty(serialPortId))
                throw new SerialPortDriverTracedException(logger, "Cannot instantiate Serial Port device with empty ID");

            _deviceId = serialPortId;
            _logger = logger;
            // The defaults are Default mode, '\n' as line split and "*y0" as the vendor command,
            // until SetOperationMode changes them.
            SetOperationMode(SupportedMode.Default, '\n', "*y0");

            // Binary and Text data parsing task
            _receiveBuffersCancel = new CancellationTokenSource();
            var cancellationToken = _receiveBuffersCancel.Token;
            // The parse task runs for the whole life of the object, open or closed, and stops only
            // in Dispose.
            _queueParse = Task.Run(() => DequeueFromBuffer(cancellationToken), cancellationToken);
        }

        #region Serial Port driver control and properties

        /// <summary> Return Device ID of Serial Port driver, comparable to IManagedDevice </summary>
        public string DeviceId => _deviceId;
        /// <summary> Return command for searching this Serial Port device, which responds by this command </summary>
        public string VendorIdCommand => _vendorIdCommand;

        private enum States { Created, Online, Offline}
        public bool IsOpen => _state != States.Created;

        /// <summary> Return true if Serial Port is connected to system-level OS handle regardless o 'offline' mode and onnfigured but can be unavailable like as a disconnected USB cable at the hardware layer! </summary>
        public bool SystemHandleIsOpen => _serialPort?.IsOpen ?? false;

        /// <summary> Return true if Serial Port is connected to system-level OS handle but do not provide response exceeding timeout and marked as erroneous! </summary>
        public bool SystemHandleFailState => (_serialPort == null) || (!_serialPort.IsOpen);

        /// <summary> Mode of Serial Port responding with handshake and binary data format </summary>
        public SupportedMode Mode { get; private set; }

        public SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand)
        {
            _lineSplit = (byte)(lineSplit);
            _vendorIdCommand = vendorCommand;
            Mode = mode;

            return mode;
        }

        #endregion

        #region Event handling from Device Manager (hot plug support)

        /// <summary> Event is issued after _serialPort properties is not-null, device is <see cref="IsOpen"/> and <see cref="IsOffline"/> regardless of event result value provided </summary>
        public event EventHandler<EventArgs> Attached;
        private void InvokeAttached() => Attached?.Invoke(this, EventArgs.Empty);

        private void DeviceManager_SerialPortAttached(object sender, string serialPort)
        {
            if (serialPort == _deviceId)
                InvokeAttached();
        }

        /// <summary> Event is issued after _serialPort properties is null, device is <see cref="IsOpen"/> and <see cref="IsOffline"/> regardless of event result value provided </summary>
        public event EventHandler<EventArgs> Detached;
        private void InvokeDetached() => Detached?.Invoke(this, EventArgs.Empty);

        private void DeviceManager_SerialPortDetached(object sender, string serialPort)
        {
            if (serialPort == _deviceId)
                InvokeDetached();
        }

        #endregion

        public override string ToString()
        {
            var devId = "unknown";
            if (!string.IsNullOrEmpty(_deviceId))
            {
                var serial = _deviceId.Split('#');
                // An ID with at least three '#' parts shows only its second part; any other ID is
                // shown in full.
                if (serial.Length >= 3) //_id = $"#VID_#PID_#S@"
                    devId = serial[1]; //PID of device
                else
                    devId = _deviceId;
            }

            return string.Format("{0} [id: {1}; State: {2}; Offline: {3}; Mode: {4}]",
                        nameof(SerialPortStream), devId, _state, IsOffline, Mode);
        }

        #region Open/Close methods for Serial Port control

        private class OpenCloseEventArgs : EventArgs
        {
            public bool Result;
            public Exception Error;
            public bool Cancelled;
        }

        private event EventHandler<OpenCloseEventArgs> Opened;
        private void InvokeOpened(in bool result, Exception error = null, bool cancelled = false)
        {
            OpenCloseEventArgs e = new OpenCloseEventArgs()
            {
                Result = result,
                Error = error,
                Cancelled = cancelled
            };
            Opened?.Invoke(this, e);
        }
        /// <summary> Setup Serial Port for communication asyncronously </summary>
        /// <param name="args">As string[4], possibly with custom environment string to initialize</param>
        /// <returns> Task of True if result is OK and don't with custom environment </returns>
        public async Task<bool> OpenAsync(string[] args)
        {
            // Open raises Opened synchronously on every path, so the handler is always attached
            // before Open runs and always sees the result.
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> handler = null;
            handler = (o, e) =>
            {
                // The handler removes itself, so later Open calls do not complete a task that has
                // already finished.
                Opened -= handler; //self-deactivate subscription for hotplug device

                if (e.Error != null)
                    tcs.TrySetException(e.Error);
                else if (e.Cancelled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(e.Result);
            };
            Opened += handler;

            Open(args);
            return await tcs.Task;
        }

        public bool Open(string[] args)
        {
            bool configured = false;
            bool exists = true;
            lock (_lockSerialPort)
            {
                // Only the Created state may open; the state is switched to Offline inside the
                // lock so that concurrent Open calls do not both proceed.
                configured = _state == States.Created;
                if (configured)
                {
                    // A leftover _serialPort in the Created state means the previous handle was
                    // never released, and that is reported as an error.
                    exists = _serialPort == null;
                    if (exists)
                    {
                        _state = States.Offline;
                        OfflineTimestamp = DateTime.UtcNow;
                    }
                }
            }

            if (configured)
            {
                if (!exists)
                {
                    InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), "Invalid state to open Serial Port"));
                    return false;
                }
            }
            else
            {
                // Opening an already opened driver counts as success with no further action.
                InvokeOpened(true);
                return true;
            }

            try
            {
                exists = OpenSerialPort();
                if (exists)
                {
                    _logger?.LogTrace(string.Format("Connected Serial Port '{0}', ID from Operating System: '{1}'", _deviceId, _serialPort));
                    InvokeOpened(true);
                }
                else
                {
                    InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(),
                        "Unable to connect to Serial Port, device put into Offline Mode"));
                }
            }
            catch (Exception e)
            {
                InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(),
                        "Error occurred opening Serial Port, device put into Offline Mode", e));
            }

            return exists;
        }

        /// <summary> Invoke connection with <see cref="OpenSerialPort(int, out Exception)"/> at system-level driver Serial Port handling for multiple attempts: avoid UnauthorizedAccessException </summary>
        private bool OpenSerialPort()
        {
            // A negative or zero attempts count is raised to 1, and a count above 10 is capped at
            // 10 by the overload below.
            bool result = OpenSerialPort(_attemptsOnSerialPortAccessDenied, out var exception);
            if (result)
            {
                _logger?.LogDebug("System Handle of Serial Port '" + _deviceId + "' is open");
                return result;
            }

            if (exception != null)
            {
                string header = "Cannot connect Serial Port";
                if (exception is UnauthorizedAccessException)
                    header = "Cannot access Serial Port: check that no other application keep it open";
                if (exception is System.IO.IOException)
                    header = "Cannot establish I/O with Serial Port";
                WriteSerialPortExceptionLog(header, exception, ToString());

                InvokeOpened(false, new SerialPortDriverTracedException(_logger, ToString(), header));
                return result;
            }

            // This branch runs with no exception, meaning OpenSerialPort(false) found the driver
            // closed again or the handle already in place.
            if (IsOpen && SystemHandleFailState && (!string.IsNullOrEmpty(_deviceId)) && (exception is null))
                WriteSerialPortLog("Unable to open Serial Port OS handle"
                    , "ID from Operating System: " + (_serialPort?.ToString() ?? "null")
                    , _deviceId);
            return result;
        }

        /// <summary> Open Serial Port at system-level driver Serial Port handling with multiple 'open resource' attempts.
        /// Helps to avoid UnauthorizedAccessException </summary>
        private bool OpenSerialPort(int attempts, out Exception exception)
        {
            //validation
            if (attempts > MaxAttemptsAccessDenied)
                attempts = MaxAttemptsAccessDenied;
            if (attempts < 1)
                attempts = 1; //at least once

            bool result;
            do
            {
                //loop to open again if couldn't in the first attempt
                result = OpenSerialPort(false, out exception);

                if (exception != null)
                {
                    // Only UnauthorizedAccessException is retried, with 30 ms pauses; with the
                    // default 3 attempts that means at most 3 tries and about 60 ms of waiting.
                    if (attempts > 1)
                    {
                        if (exception is UnauthorizedAccessException ua)
                        {
                            --attempts;
                            WriteSerialPortExceptionLog(string.Format("Cannot access Serial Port, probing another: {0:D} attempts", attempts), ua, ToString());
                            Thread.Sleep(TimeSpan.FromMilliseconds(PauseAccessDenied_ms));
                            continue;
                        }
                    }

                    // Any other error, or the last denied attempt, ends the loop with the
                    // exception kept for the caller.
                    attempts = 0;
                    if (exception is UnauthorizedAccessException unauthorized)
                        WriteSerialPortExceptionLog("Cannot access Serial Port: it is open by another application", unauthorized, ToString());
                }
                else
                    attempts = 0;
            } while (attempts > 0);

            return result;
        }

        /// <summary> Finish by low-level open/close serial port requests and re-initialize BaseStream with readandwrite method ignoring the exception </summary>
        private bool OpenSerialPort(bool singleAttempt, out Exception exception)
        {
            bool result = false;
            exception = null;
            lock (_lockSerialPort)
            {
                // A handle is created only while the driver is marked opened and no previous
                // SerialPort object is left; otherwise the attempt fails without touching the
                // port.
                if (IsOpen && (_serialPort == null))
                {
                    try
                    {
                        // The configured line split byte becomes SerialPort.NewLine, so it must be
                        // set through SetOperationMode before opening.
                        string eolStr = Encoding.ASCII.GetString(new byte[] { _lineSplit });
                        var fs = new SerialPort(_deviceId)
                        { BaudRate = 115200, NewLine = eolStr, ReadBufferSize = _bufferLength, ReadTimeout = LatencySerialPortIO_ms, DtrEnable = true };

                        fs.Open();
                        if (fs.IsOpen)
                        {
                            // _serialPort is assigned before StartReceive, because the read loop
                            // only touches the port after checking SystemHandleIsOpen.
                            _serialPort = fs;
                            StartReceive();
                            _state = States.Online;
                            HandshakingTimestamp = DateTime.UtcNow;
                            result = true;
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                }
                else
                {
                    exception = new SerialPortDriverTracedException(_logger, "Invalid access to Serial Port: attempt to re-open resource, which has not been disposed");
                }
            }

            return result;
        }

        /// <summary> Control mode by transition from/to offline_mode is expected to call external query interrupting continuously query or RPC loop...
        /// while the only continuously query in some domains/specifications probably must be interrupted (?).. </summary>
        public async Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            lock (_lockSerialPort)
            {
                // Offline mode is represented by Created so that the read loop stops reconnecting;
                // going online moves back to Offline so that ReconnectSerialPort reopens the port.
                if (offlineMode && (_state != States.Created))
                    _state = States.Created;
                if (!offlineMode && (_state == States.Created))
                    _state = States.Offline;
            }

            var res = await Task.Run(() => ReconnectSerialPort(!offlineMode));
            // True means the requested mode was reached: the handle is open when online was
            // requested and closed when offline was requested.
            return res == !offlineMode;
        }

        private event EventHandler<OpenCloseEventArgs> Closed;
        private void InvokeClosed(in bool result, Exception error = null, bool cancelled = false)
        {
            OpenCloseEventArgs e = new OpenCloseEventArgs()
            {
                Result = result,
                Error = error,
                Cancelled = cancelled
            };
            Closed?.Invoke(this, e);
        }

        /// <summary> Close Serial Port with asyncronous transition as Task </summary>
        /// <returns> Task with True or False of Cancelled awaiting </returns>
        public async Task<bool> CloseAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> handler = null;
            handler = (o, e) =>
            {
                Closed -= handler; //self-deactivate subscription for hotplug device

                if (e.Error != null)
                    tcs.TrySetException(e.Error);
                else if (e.Cancelled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(e.Result);
            };
            Closed += handler;

            Close();
            return await tcs.Task;
        }
        /// <summary> Close the Serial Port and return the driver into its initial, not configured state </summary>
        public bool Close()
        {
            bool readyToClose = false;
            lock (_lockSerialPort)
            {
                // The state is set to Created before the port is released, so the read loop, when
                // cancelled, sees a deliberate close and does not reconnect.
                readyToClose = _state != States.Created;
                if (readyToClose)
                    _state = States.Created;
            }

            if (!readyToClose)
            {
                InvokeClosed(true);
                return true;
            }

            ReconnectSerialPort(false);
            InvokeClosed(true);
            return true;
        }

        private bool ReconnectSerialPort(bool keepExistingOpen)
        {
            if (CloseSerialPort(keepExistingOpen, out var error))
            {
                string mode = keepExistingOpen ? "disconnected, hardware is not available" : "closed";
                _logger?.LogDebug("System Handle of Serial Port '" + _deviceId + "' is " + mode);

                //delay to let the system release the Serial Port and avoid AccessDenied on reopening
                Thread.Sleep(TimeSpan.FromMilliseconds(PauseSoftwareReset_ms));
            }

            if (error != null)
                InvokeClosed(false, error);

            // A reopen happens only when the driver is still meant to be open and its OS handle is
            // missing or closed.
            if ((_state != States.Created) && keepExistingOpen && SystemHandleFailState)
                OpenSerialPort();

            return SystemHandleIsOpen;
        }

        /// <summary> Invoke low-level close serial port requests and re-initialization of _serialPort ignoring the exception </summary>
        private bool CloseSerialPort(bool keepExistingOpen, out SerialPortDriverTracedException exception)
        {
            bool result = false;
            exception = null;
            lock (_lockSerialPort)
            {
                // With keepExistingOpen, a handle that is still open is left alone; only a dead
                // handle is torn down so it can be reopened.
                bool rehandle = _serialPort != null; //beware for 'offline' property is not set them
                if (keepExistingOpen)
                    rehandle &= SystemHandleFailState;
                if (rehandle)
                {
                    try
                    {
                        // Receive is cancelled before Close so the pending ReadAsync ends through
                        // cancellation rather than faulting on a closed stream.
                        StopReceive();
                        _serialPort?.Close(); //this action will suspend QUEUE-IO
                        _serialPort?.Dispose();
                        _serialPort = null;
                        // Created is kept, so a deliberate close is not turned into Offline, which
                        // would invite a reconnect.
                        _state = _state != States.Created ? States.Offline : States.Created;
                        OfflineTimestamp = DateTime.UtcNow;
                        result = true;
                    }
                    catch (Exception e)
                    {
                        exception = new SerialPortDriverTracedException(_logger, "Cannot gracefully close Serial Port System Handle", e);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// This waits at most 200 ms for the task; a task still running after that is only logged,
        /// and Dispose then fails with InvalidOperationException, which the outer catch logs.
        /// </summary>
        private void SuspendQueue(Task queue, string name, CancellationTokenSource cancellation) //protection for non-null, which can lead to fail in exception handler
        {
            if (queue is null)
                return;

            bool cancellationRequested = false;
            lock (_tokenSourceLock)
            {
                cancellationRequested = (cancellation != null) && cancellation.IsCancellationRequested;
            }

            Exception exception = null;
            try
            {
                if (cancellationRequested || !queue.IsCompleted)
                {
                    try
                    {
                        if (!queue.Wait(PauseQueueSuspend_ms) && !queue.IsCompleted)
                            throw new TimeoutException("Timeout of '" + name + "' cancellation");
                    }
                    catch (AggregateException ae)
                    {
                        // Cancellation is the normal way these tasks end, so it is not reported;
                        // other faults are logged.
                        if (!(ae.InnerException is OperationCanceledException))
                        {
                            var flt = ae.Flatten();
                            if (flt != null &&
                                flt.InnerExceptions != null &&
                                flt.InnerExceptions.Count > 1)
                            {
                                var iOce = flt.InnerExceptions.FirstOrDefault(x => x != null && x is OperationCanceledException);
                                if (iOce is null) //no cancellation among inner exceptions
                                    exception = ae.InnerException ?? ae;
                            }
                            else
                                exception = ae.InnerException ?? ae;
                        }
                    }
                    catch (OperationCanceledException) { }
                    catch (TimeoutException te) { WriteSerialPortExceptionLog("timeout suspending '" + name + "' task", te, ToString()); }
                    catch (Exception e) { exception = e; }

                    if (exception != null)
                        WriteSerialPortExceptionLog("Issue in '" + name + "' reinitialization", exception, ToString());
                }

                queue.Dispose();
            }
            catch (Exception e)
            {
                WriteSerialPortExceptionLog("Cannot Dispose Queue '" + name + "' for suspension", e, ToString());
            }
        }

        #endregion

        #region Serial Port I/O control and callbacks

        private void StartReceive()
        {
            // The previous read loop is stopped and awaited before a new one starts, so two loops
            // never read from the same stream.
            SuspendQueue(_queueIO, "Queue of Hardware receive", _receiveHardwareCancel);

            CancellationToken cancellationToken = CancellationToken.None;
            lock (_tokenSourceLock)
            {
                // A cancelled source cannot be reset, so it is replaced; one that was not
                // cancelled is reused.
                if ((_receiveHardwareCancel != null) && _receiveHardwareCancel.IsCancellationRequested)
                {
                    _receiveHardwareCancel.Dispose();
                    _receiveHardwareCancel = null;
                }
                if (_receiveHardwareCancel == null)
                    _receiveHardwareCancel = new CancellationTokenSource();
                cancellationToken = _receiveHardwareCancel.Token;
            }
            _queueIO = Task.Run(async () => await SerialPort_ContinuousIO(_bufferLength, cancellationToken), cancellationToken); //cancelable installation
        }

        private void StopReceive()
        {
            lock (_tokenSourceLock)
            {
                _receiveHardwareCancel?.Cancel();
            }
        }

        /// <summary> Main function to continuously read data into the buffer loop, as it is for FtxxxStream at custom Task model </summary>
        private async Task<DateTime> SerialPort_ContinuousIO(int bufferLength, CancellationToken cancellationToken)
        {
            var result = DateTime.Now;
            try //finally
            {
                if (bufferLength <= 0)
                    throw new ArgumentException(nameof(bufferLength));

                byte[] buffer = new byte[bufferLength];

                try
                {
                    while (SystemHandleIsOpen)
                    {
                        // The read honours the hardware token, so StopReceive ends this loop with
                        // OperationCanceledException rather than waiting for the next byte.
                        int bytes = await _serialPort.BaseStream.ReadAsync(buffer, 0, bufferLength, cancellationToken);
                        if (bytes > 0)
                        {
                            // Each chunk is copied out because the read buffer is reused by the
                            // next ReadAsync while the parse task may still be holding the
                            // previous chunk.
                            byte[] temporary = new byte[bytes];
                            Buffer.BlockCopy(buffer, 0, temporary, 0, bytes);
                            // Passing the token lets Add abort when the receive is stopped, and
                            // Add throws InvalidOperationException once CompleteAdding has been
                            // called during Dispose.
                            _receiveBuffers.Add(temporary, cancellationToken);
                        }
                    }
                }
                catch (OperationCanceledException canceled)
                { //Stopper-loop writes thread exit to log console and reconnection trial
                    // A state of Created means Close or offline mode asked for the stop, so no
                    // reconnection is attempted in that case.
                    bool offlineMode = true;
                    lock (_lockSerialPort)
                    {
                        if (_state == States.Created)
                            offlineMode = false;
                    }
                    if (offlineMode)
                    {
                        // ReconnectSerialPort(true) only reopens when the OS handle has failed, so
                        // a cancellation caused by a deliberate reconnect does not open the port
                        // twice.
                        offlineMode = ReconnectSerialPort(true);
                        if (!offlineMode)
                            _logger?.LogDebug(canceled, "Cancelled Serial Port loop" + (offlineMode ? "" : ": hardware is disconnected"));
                    }
                }
                catch (Exception exc)
                { //Stopper-loop writes thread exit to log console and close Serial Port
                    bool offlineMode = true;
                    lock (_lockSerialPort)
                    {
                        if (_state == States.Created)
                            offlineMode = false;
                    }
                    if (offlineMode)
                    {
                        // Any other read fault, such as an unplugged cable, goes through the same
                        // reconnect path while the driver is still meant to be open.
                        offlineMode = ReconnectSerialPort(true);

                        if (offlineMode)
                            _logger?.LogDebug(exc, "STOPPED Serial Port loop" + (offlineMode ? "" : ": hardware is disconnected"));
                        else
                            _logger?.LogInformation(exc, "STOPPED Serial Port loop" + (offlineMode ? "" : ": hardware is disconnected"));
                    }
                }
            }
            finally
            {
                result = DateTime.Now;
            }

            return result;
        }

        private void DequeueFromBuffer(CancellationToken cancellationToken)
        {
            // The loop ends only after CompleteAdding in Dispose and the queue has drained; until
            // then TryTake with -1 blocks indefinitely, and the token unblocks it.
            while (!_receiveBuffers.IsCompleted)
            {
                byte[] bf;
                if (_receiveBuffers.TryTake(out bf, -1, cancellationToken))
                    ProcessBinaryDataFromBuffer(bf, 0);
            }
        }

        /// <summary> Initialization of the sequential Parser of binary data from Serial Port ReceiveFromBuffer() thread. If header is requested then skip first sequence header </summary>
        private void InitializeBinaryParser(in SupportedMessageType currentFormat, bool pushHeader)
        {
            lock (_currentReadLock)
            {
                _formatStream = currentFormat;
                if (currentFormat != SupportedMessageType.Skip)
                {
                    _currentRead = new SerialBinaryMessage(currentFormat, _lineSplit, false);
                    if (pushHeader)
                        _currentRead.PushToParsing();
                }
            }
        }

        /// <summary> Invoke sequential Parser of binary data starting from Serial Port ReceiveFromBuffer() thread </summary>
        private void ProcessBinaryDataFromBuffer(byte[] data, ushort recursiveOffset)
        {
            // Recursion passes the offset where the previous message ended; an offset at or past
            // the end means the chunk has been fully consumed.
            if ((data is null) || (data.Length <= recursiveOffset))
                return;

            string e = string.Empty;
            bool recursive = false;
            ushort dataOffset = recursiveOffset;
            // Monitor.Enter/Exit is used instead of lock so that the recursive call below runs
            // after the lock is released and not while it is held.
            Monitor.Enter(_currentReadLock);
            try
            {
                // When no reply is expected the format is Skip and incoming bytes are dropped
                // silently; unsolicited device output is therefore discarded.
                if (_formatStream == SupportedMessageType.Skip || _currentRead is null)
                {
                    if (_formatStream == SupportedMessageType.Skip)
                        return; //omit further processing to avoid Error messages

                    e = string.Format("Parser from Serial Port Binary Data Buffer is not initialized, set to format '{0}'", _formatStream);
                    WriteSerialPortLog("Serial Port IO with: " + _deviceId, e);
                    return;
                }

                // A finished parser must be replaced through InitializeBinaryParser before it can
                // take more data; otherwise parsing is switched off.
                if (_currentRead.Finished)
                {
                    e = string.Format("Wrong state of the parser from Serial Port Binary Data Buffer: '{0}' of format '{1}' - parser must be reinitialized", _currentRead.Process, _currentRead.Format);
                    WriteSerialPortLog("Serial Port IO with: " + _deviceId, e);
                    _formatStream = SupportedMessageType.Skip;
                    return;
                }

                // A format change while a message is still half-parsed would mix two replies, so
                // the parser is disabled and the bytes are discarded.
                if (_currentRead.Format != _formatStream)
                {
                    e = string.Format("Inconsistent parsing from Serial Port Binary Data Buffer: expected format {0} - while parsing of format {1} is unfinished in state {2}",
                        _formatStream, _currentRead.Format, _currentRead.Process);
                    WriteSerialPortLog("Serial Port IO with: " + _deviceId, e);
                    _formatStream = SupportedMessageType.Skip;
                    return;
                }

                // ExtractBinaryData reports through the return value whether bytes remain after
                // the end of this message, and dataOffset gives where those remaining bytes start.
                recursive = _currentRead.ExtractBinaryData(data, recursiveOffset, out dataOffset);

                var status = _currentRead.Process;
                // Each complete reply switches the driver back to Skip, so exactly one reply is
                // queued per command; the next request must arm the parser again.
                if (status == State.Complete)
                {
                    _formatStream = SupportedMessageType.Skip;
                    if (_currentRead.Format == SupportedMessageType.Textual)
                    {
                        var extractedText = _currentRead.ExtractedText;
                        _textualBuffers.Add(extractedText);
                    }
                    else
                        _binaryBuffers.Add(new KeyValuePair<ulong, byte[]>(_currentRead.Timestamp, _currentRead.Dataset));
                }
                // A rejected message still queues an entry (an empty string for text), so the
                // waiting request returns instead of timing out.
                if (status == State.Reject) //validate an empty set
                {
                    _formatStream = SupportedMessageType.Skip;
                    if (_currentRead.Format == SupportedMessageType.Textual)
                        _textualBuffers.Add(string.Empty);
                    else
                        _binaryBuffers.Add(new KeyValuePair<ulong, byte[]>(_currentRead.Timestamp, _currentRead.Dataset));
                }
                if (status == State.Error)
                {
                    e = "Error in parsing from Serial Port Binary Data Buffer";
                    WriteSerialPortLog("Serial Port IO with: " + _deviceId, e);
                    _formatStream = SupportedMessageType.Skip;
                }
            }
            catch (Exception exc)
            {
                WriteSerialPortExceptionLog("Error parsing Binary data from Serial Port output", exc, ToString());
            }
            finally
            {
                Monitor.Exit(_currentReadLock);
            }

            // Leftover bytes in the same chunk are parsed again from dataOffset; once the format
            // is Skip they are dropped at the check above.
            if (recursive)
                ProcessBinaryDataFromBuffer(data, dataOffset);
        }

        #endregion

        #region Serial Port write commands to host by the Stream data format

        /// <summary> Write only command or command with one-parameter </summary>
        public async Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(command))
                throw new ArgumentNullException(nameof(command), "Cannot write empty command into Serial Port device");

            // The line split byte is appended, for example "*y0" with '\n' becomes the 4 bytes 2A
            // 79 30 0A.
            var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + ((char)_lineSplit).ToString());
            if (cancellationToken.IsCancellationRequested)
                return false;

            return await WriteCommandAsync(commandBytes, command, SupportedMessageType.Skip);
        }

        /// <summary> Write only bytes </summary>
        public async Task<bool> WriteBytesAsync(byte[] commandBytes, CancellationToken cancellationToken)
        {
            if (commandBytes is null || commandBytes.Length < 1)
                throw new ArgumentNullException(nameof(commandBytes), "Cannot write empty bytes into Serial Port device");

            if (cancellationToken.IsCancellationRequested)
                return false;

            return await WriteCommandAsync(commandBytes, null, SupportedMessageType.Skip);
        }

        /// <summary> Main method to send commands and payload to Serial Port Host </summary>
        private async Task<bool> WriteCommandAsync(byte[] commandBytes, string originalCommand, SupportedMessageType listenType)
        {
            bool result = false;
            // The previous parser format is kept so a failed write can restore it and leave no
            // pending reply that would never arrive.
            var prevType = _formatStream;
            try
            {
                //added cancellation for very huge write timeouts under continuous receive
                using (CancellationTokenSource timeoutCancellation = new CancellationTokenSource(DefaultWriteTimeout_ms)) //serialPort.WriteTimeout
                {
                    // The parser is armed before the bytes are sent, so a reply that arrives
                    // quickly is not dropped as Skip data.
                    if (listenType != SupportedMessageType.Skip)
                        InitializeBinaryParser(listenType, false);
                    // The registration only logs the timeout; the actual cancellation of the write
                    // comes from the token passed to WriteAsync.
                    using (CancellationTokenRegistration timeoutRegistration = timeoutCancellation.Token.Register(() =>
                    {
                        WriteSerialPortLog("Timeout Error Serial Port IO", "Timeout expired when writing command: " + originalCommand, _deviceId);
                    }, false))
                    {
                        // A null _serialPort while the driver is offline raises
                        // NullReferenceException here, which the general catch below logs as a
                        // failed write.
                        await _serialPort.BaseStream.WriteAsync(commandBytes, 0, commandBytes.Length, timeoutCancellation.Token);
                    }
                }
                result = true;
            }
            catch (OperationCanceledException timeout)
            {
                string str = " writing into Serial Port command: " + (originalCommand ?? Convert.ToBase64String(commandBytes));
                WriteSerialPortExceptionLog("Timeout" + str, timeout, ToString());
            }
            catch (Exception exc)
            {
                string str = " write command into Serial Port: " + (originalCommand ?? Convert.ToBase64String(commandBytes));
                WriteSerialPortExceptionLog("Cannot" + str, exc, ToString());
            }
            finally
            {
                // Every write, including a successful one, checks the handle afterwards; result
                // stays true only if the OS handle is still open after any reconnect.
                result &= ReconnectSerialPort(true);

                // After a failed write the format is restored only for listening writes, because
                // Skip writes never changed it.
                if (!result && (listenType != SupportedMessageType.Skip))
                    _formatStream = prevType;
            }

            return result;
        }

        #endregion

        #region Read Serial Port data

        public event EventHandler<string> TextReceived;

        private void InvokeParsedTextFromBuffer(byte[] buffer, string reply, Exception error = null, bool cancelled = false)
        {
            // The args object is built but the event carries only the reply string.
            ReadLineEventArgs e = new ReadLineEventArgs() { Binary = buffer, Reply = reply, Error = error, Cancelled = cancelled };
            TextReceived?.Invoke(this, reply);
        }

        /// <summary> Requests a single line from the serial port for specified text pattern </summary>
        public async Task<string> RequestDesiredLineAsync(string command, string pattern, int timeout_ms, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(pattern))
                return await RequestLineAsync(command, timeout_ms, cancellationToken);

            try
            {
                string str = await RequestLineAsync(command, timeout_ms, cancellationToken);
                // A reply that does not contain the pattern gives an empty string, not an
                // exception; the reply has already been taken from the queue.
                if (str.Contains(pattern))
                    return str;

                return string.Empty;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary> Requests a single line from the serial port for targeted Textual query. Return string data without binary sequences due to converting of binary to Unicode ones </summary>
        public async Task<string> RequestLineAsync(string command, int timeout_ms, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(command))
                throw new SerialPortDriverTracedException(_logger, "Empty Command in RequestLineAsync");
            if (_textualBuffers.IsCompleted)
                throw new SerialPortDriverTracedException(_logger, ToString(), "Cannot read from Textual Stream: buffer is disposed.");

            var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + ((char)_lineSplit).ToString());
            // Replies left over from earlier requests are dropped before the new command is sent.
            while (_textualBuffers.TryTake(out _)) { }
            if (!await WriteCommandAsync(commandBytes, command, SupportedMessageType.Textual))
                throw new SerialPortDriverTracedException(_logger, ToString(), $"Error communicating with Serial Port:\nCannot send Command:\n{command}");

            return await Task.Run(() =>
            {
                // TryTake with the caller's timeout; -1 waits without limit, and cancellation
                // throws OperationCanceledException.
                if (_textualBuffers.TryTake(out string bf, timeout_ms, cancellationToken))
                {
                    InvokeParsedTextFromBuffer(new byte[] { }, bf);
                    return bf;
                }

                // A timeout first tries to recover the handle, and the message then tells an empty
                // buffer apart from a lost device.
                bool offlineMode = ReconnectSerialPort(true);
                throw new SerialPortDriverTracedException(_logger, ToString(), "Cannot read from Textual Stream: " + (offlineMode ? "buffer has no data" : "hardware is disconnected"));
            }, cancellationToken);
        }

        /// <summary> Requests a single line from the serial port for Binary query. Return data at Bytes array and EOL trailing byte </summary>
        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryAsync(string command, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            if (format != SupportedMessageType.Skip)
            {
                if (_binaryBuffers.IsCompleted)
                    throw new SerialPortDriverTracedException(_logger, ToString(), "Cannot read from binary stream: buffer is disposed.");
                // Replies left over from earlier requests are dropped before the new request.
                while (_binaryBuffers.TryTake(out _)) { }

                // With no command, the parser is armed for a reply that is already expected, and
                // PushToParsing skips its header.
                if (string.IsNullOrEmpty(command))
                    InitializeBinaryParser(format, true);
            }

            if (!string.IsNullOrEmpty(command))
            {
                var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + ((char)_lineSplit).ToString());
                if (!await WriteCommandAsync(commandBytes, command, format))
                    throw new SerialPortDriverTracedException(_logger, ToString(), $"Error communicating with Serial Port:\nCannot send Command:\n{command}");
            }

            // Write-only requests give a fixed one-byte acknowledgement value with timestamp 0
            // instead of waiting for a reply.
            if (format == SupportedMessageType.Skip)
                return new KeyValuePair<ulong, byte[]>(0, new byte[] { MessageReference.ConfirmationSuccess });

            return await Task.Run(() => DequeueFromBufferParsedBinaryData(timeout_ms, cancellationToken), cancellationToken);
        }

        /// <summary> Requests a two-parted messages from the serial port for Binary query. Firstly, write two-bytes command. Return data at Bytes array and EOL trailing byte </summary>
        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryWithPayloadAsync(string command, byte[] payload, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            if (payload is null || payload.Length < 1)
                throw new ArgumentNullException(nameof(payload), "Cannot write empty bytes into Serial Port device");

            if (format != SupportedMessageType.Skip && _binaryBuffers.IsCompleted)
                throw new SerialPortDriverTracedException(_logger, ToString(), "Cannot read from binary stream: buffer is disposed.");
            // Replies left over from earlier requests are dropped before the new command is sent.
            if (format != SupportedMessageType.Skip)
                while (_binaryBuffers.TryTake(out _)) { }

            if (command != null)
            {
                var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + ((char)_lineSplit).ToString());
                if (!await WriteCommandAsync(commandBytes, command, format) || cancellationToken.IsCancellationRequested)
                    throw new SerialPortDriverTracedException(_logger, ToString(), "Error sending textual part of binary command with payload to Serial Port: " + command);
            }

            // The textual prefix and the payload are two separate writes; each one re-arms the
            // parser for the same format.
            if (!await WriteCommandAsync(payload, null, format))
                throw new SerialPortDriverTracedException(_logger, ToString(), "Error sending binary payload to Serial Port from Command: " + (command ?? "with empty textual prefix command"));

            if (format == SupportedMessageType.Skip)
                return new KeyValuePair<ulong, byte[]>(0, new byte[] { MessageReference.ConfirmationSuccess });

            return await Task.Run(() => DequeueFromBufferParsedBinaryData(timeout_ms, cancellationToken), cancellationToken);
        }

        /// <summary> Only extract from Binary Buffer when response message completed parsing </summary>
        private KeyValuePair<ulong, byte[]> DequeueFromBufferParsedBinaryData(int timeout_ms, CancellationToken cancellationToken)
        {
            if (_binaryBuffers.TryTake(out var extracted, timeout_ms, cancellationToken))
                return extracted;

            bool offlineMode = ReconnectSerialPort(true);
            throw new SerialPortDriverTracedException(_logger, ToString(), "Cannot read from binary stream: " + (offlineMode ? "buffer has no data" : "hardware is disconnected"));
        }

        #endregion

        #region Trace and error logging by the driver itself

        private void WriteSerialPortLog(string header, string message = null, string deviceId = null)
        {
            if (_logger is null)
                return;

            try
            {
                if (!string.IsNullOrEmpty(deviceId))
                {
                    if (string.IsNullOrEmpty(header) && !string.IsNullOrEmpty(message))
                        header = "From Serial Port: '" + deviceId + "'";
                    else
                        header += " - Device ID: '" + deviceId + "'";
                }

                string combined = TracedDeviceException.CombineHeaderWithMessage(header, message);
                if (!string.IsNullOrEmpty(combined))
                    _logger?.LogInformation(combined);
            }
            catch (Exception)
            {
            }
        }

        private void WriteSerialPortExceptionLog(string header, Exception ex, string deviceId = null)
        {
            if (_logger is null)
                return;

            try
            {
                if (!string.IsNullOrEmpty(deviceId))
                {
                    if (string.IsNullOrEmpty(header) && ex != null)
                        header = "From Serial Port: '" + deviceId + "'";
                    else
                        header += " - Device ID: '" + deviceId + "'";
                }

                if (ex != null)
                {
                    _logger?.LogWarning(ex, header);
                }
                else if (!string.IsNullOrEmpty(header))
                {
                    _logger?.LogInformation(header);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Dispose as invoked from FtxxxStream

        //use the IDisposable interface implementation
        /// <summary> Public implementation for Dispose pattern callable by the consumers </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);  // now we have nothing to finalize in this destructor...
        }

        private bool _disposed;
        /// <summary> Serial port access class instance allocated object with .IDisposable derived members </summary>
        private void Dispose(bool bDisposing)
        {
            if (!_disposed && bDisposing)
            {
                //clean synchronous - managed and unmanaged the object resources
                try
                {
                    using (new ManualResetEvent(false))
                    {
                        // Close runs first, so the read loop sees Created and does not try to
                        // reconnect while the collections are shut down.
                        Close(); //for prevent of opening ends with exception
                        // CompleteAdding lets DequeueFromBuffer leave its loop once the queue is
                        // empty; without it the parse task would block on TryTake forever.
                        _receiveBuffers.CompleteAdding();
                        _binaryBuffers.CompleteAdding();
                        _textualBuffers.CompleteAdding();

                        SuspendQueue(_queueIO, "Queue of Hardware receive", _receiveHardwareCancel);
                        SuspendQueue(_queueParse, "Queue of textual parsing", _receiveBuffersCancel);

                        lock (_tokenSourceLock)
                        {
                            _receiveHardwareCancel?.Dispose();
                            _receiveHardwareCancel = null;
                        }

                        // _receiveBuffersCancel is never cancelled here; the parse task ends only
                        // through CompleteAdding above.
                        _receiveBuffersCancel.Dispose();
                        _receiveBuffers.Dispose();

                        _binaryBuffers.Dispose();
                        _textualBuffers.Dispose();

                        _disposed = true;
                    }
                }
                catch (Exception e)
                {
                    _logger?.LogWarning(e, "Exception occurred at disposing of Serial Port '" + _deviceId + "'");
                }
            }
        }

        #endregion

    }
}
