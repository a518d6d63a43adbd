/*
 * Keeps a TCP connection to a device whose ID is parsed as an IP address, on port 2101, and turns
 * command and reply exchanges into awaitable calls. Open connects a TcpClient and starts a
 * background read loop that copies each received chunk into a raw queue. A second task, started in
 * the constructor, drains that queue into a parser that accepts bytes only while a request has set
 * a reply format; the parser pushes finished replies into a text queue or a binary queue. Request
 * methods write a command ending in the line-split byte, set the parser format before the write,
 * and then wait on the matching queue with a timeout. Writes, read timeouts and read-loop failures
 * all call one reconnect routine, which reopens a failed handle unless the instance is in the
 * Created state, and that three-value state, guarded by one lock, decides whether opening,
 * reopening or closing is allowed.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Symbol TCP for TcpClient
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

#endregion

namespace Thorlabs.ManagedDevice.EthernetPortDriver
{
    /// <summary>
    ///     Managed implementation of IEthernetPortDriver <see cref="IEthernetPortDriver" />
    /// </summary>
    public sealed class EthernetPortStream : IEthernetPortDriver
    {
        /// <summary>
        /// 64 KiB (65536 bytes), used both as the TcpClient receive buffer size and as the size of
        /// each read the receive loop issues, so one chunk queued for parsing never exceeds this
        /// length.
        /// </summary>
        private static readonly int _bufferLength = (1024*64);

        /// <summary>
        /// Default timeout for writing any command into Ethernet Port device as milliseconds, includes ACK provessing in binary communication mode
        /// </summary>
        /// <seealso cref="WriteLineAsync(string, CancellationToken)"/>
        /// <seealso cref="RequestDesiredLineAsync(string, string, int, CancellationToken)"/>
        /// <seealso cref="RequestBinaryAsync(string, int, CancellationToken, SupportedMessageType)"/>
        public static readonly int DefaultWriteTimeout_ms = 200;
        /// <summary>
        /// Every connection goes to this port; the device ID supplies only the IP address, and
        /// PortTcp reports this same value.
        /// </summary>
        internal static readonly int TCP_PORT = 2101;

        /// <summary>
        /// Inverse of BitConverter.IsLittleEndian, evaluated once when the type is initialised.
        /// </summary>
        public static readonly bool RuntimeIsBigEndian = !BitConverter.IsLittleEndian;

        #region Public Properties

        /// <inheritdoc />
        public string DeviceId { get { return _deviceId; } }

        /// <inheritdoc />
        public string VendorIdCommand { get { return _vendorIdCommand; } }

        /// <inheritdoc />
        public SupportedMode Mode { get; private set; }

        /// <inheritdoc />
        public int PortTcp { get { return TCP_PORT; } }

        /// <inheritdoc />
        public bool IsOpen { get { return _state != States.Created; } }

        /// <inheritdoc />
        public bool IsOffline { get { return _state != States.Online; } }

        /// <inheritdoc />
        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;

        /// <inheritdoc />
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;

        /// <summary>
        /// True only while a TcpClient exists and reports Connected; the receive loop keeps reading
        /// only while this holds.
        /// </summary>
        public bool SystemHandleIsOpen { get { return _ethernetPort?.Connected ?? false; } }
        /// <summary>
        /// Exact complement of SystemHandleIsOpen: true when there is no client or it is not
        /// connected. Reconnect logic uses it to decide whether a handle must be closed and
        /// reopened.
        /// </summary>
        public bool SystemHandleFailState { get { return (_ethernetPort == null) || !_ethernetPort.Connected; } }

        #endregion

        #region Events handling

        /// <summary>
        /// Event signals on Ethernet Port attachment
        /// </summary>
        public event EventHandler<EventArgs> Attached;

        private void InvokeAttached () { Attached?.Invoke(this, EventArgs.Empty); }

        /// <summary>
        /// Forwards an attach notification only when the reported port ID equals this instance's ID
        /// (ordinal comparison); notifications for other IDs are ignored.
        /// </summary>
        private void DeviceManager_EthernetPortAttached(object sender, string ethernetPort)
        {
            if (ethernetPort == _deviceId)
            {
                InvokeAttached();
            }
        }

        /// <summary>
        /// Event signals on Ethernet Port detachment or unavailability condition
        /// </summary>
        public event EventHandler<EventArgs> Detached;

        private void InvokeDetached() { Detached?.Invoke(this, EventArgs.Empty); }

        /// <summary>
        /// Same filtering as for attach: only a notification carrying this instance's ID raises
        /// Detached.
        /// </summary>
        private void DeviceManager_EthernetPortDetached(object sender, string ethernetPort)
        {
            if (ethernetPort == _deviceId)
            {
                InvokeDetached();
            }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// Guards _state and _ethernetPort; opening, closing and the state switches all take it, so
        /// a handle is created or torn down by one thread at a time.
        /// </summary>
        private object _lockEthernetPort = new object();
        /// <summary>
        /// Number of connect tries used when the error is UnauthorizedAccessException; it is
        /// clamped to 1..MaxAttemptsAccessDenied before use, and with 3 the loop makes at most
        /// three tries separated by two 30 ms pauses.
        /// </summary>
        private readonly int _attemptsOnEthernetPortAccessDenied = 3; // can not be more then 10, also depending on '_receiveHardwareTimeout_ms'

        /// <summary>
        /// Rejects a null or empty ID before anything else, so no background task is started for
        /// such an instance. The logger may be null, since every log call goes through ?.; the
        /// parse task starts here, not in Open, and keeps running until Dispose completes the queue
        /// it drains.
        /// </summary>
        public EthernetPortStream(ILogger logger, string ethernetPortId)
        {
            _logger = logger;

            if (string.IsNullOrEmpty(ethernetPortId))
            {
                throw new EthernetPortDriverException(this._logger, "Cannot instantiate Ethernet Port device with empty ID");
            }

            _deviceId = ethernetPortId;

            //specify to use default operation mode: use only text/line commands
            SetOperationMode(SupportedMode.Default, '\n', "*y0");

            //init timestamps and event and handler
            _receiveBuffersCancel = new CancellationTokenSource();
            // The token is captured once so the lambda and Task.Run share it; cancelling
            // _receiveBuffersCancel would make the blocking TryTake in DequeueFromBuffer throw and
            // end the task.
            var cancellationTokenQueue = _receiveBuffersCancel.Token;
            _queueParse = Task.Run(() => DequeueFromBuffer(cancellationTokenQueue)
                                                , cancellationTokenQueue);
        }

        /// <summary>
        /// Shows the middle part of an ID split on '#' when there are at least three parts, e.g.
        /// "a#b#c" gives "b"; any other non-empty ID, such as a plain IP address, is shown whole.
        /// It is used in most log and exception messages and reads _state without taking the lock.
        /// </summary>
        public override string ToString()
        {
            String serialString = "unknown";
            if (!string.IsNullOrEmpty(_deviceId))
            {
                string[] tokens = _deviceId.Split('#');
                if (tokens.Length >= 3)
                {
                    serialString = tokens[1];
                }
                else
                {
                    serialString = _deviceId;
                }
            }

            return string.Format("{0} [id: {1}; State: {2}; Offline: {3}; Mode: {4}; Port: {5}]",
                                    nameof(EthernetPortStream),
                                    serialString,
                                    ((States)_state).ToString(),
                                    IsOffline, 
                                    Mode, PortTcp);
        }

        #endregion

        #region Operation mode control

        /// <summary>
        /// Stores only the low byte of lineSplit (a char cast to byte), so '\n' becomes 10; that
        /// byte terminates every written text command and is handed to each new parser. Nothing is
        /// sent to the device, and the given mode is returned unchanged.
        /// </summary>
        public SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand)
        {
            //assumed _ethernetPort opened
            _lineSplit = (byte)lineSplit;
            _vendorIdCommand = vendorCommand;
            //assumed _ethernetPort assigned operation mode to avoid STOP_ASYNC

            this.Mode = mode;

            return mode;
        }

        #endregion

        #region Opening and closing with delegates control

        #region Opening Ethernet Port

        /// <summary>
        /// Carries the outcome of Open or Close to the private Opened and Closed events, which
        /// OpenAsync and CloseAsync turn into task results.
        /// </summary>
        private class OpenCloseEventArgs : EventArgs
        {
            public bool Result;
            public Exception Error;
            public bool Cancelled;
        }

        /// <summary>
        /// Raised by Open and by the connect helper; OpenAsync consumes it through a one-shot
        /// handler.
        /// </summary>
        private event EventHandler<OpenCloseEventArgs> Opened;

        private void InvokeOpened (bool result, Exception error = null, bool cancelled = false)
        {
            var eventArgs = new OpenCloseEventArgs()
                                { Result = result, Error = error, Cancelled = cancelled };
            Opened?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Subscribes a one-shot handler before calling Open, because Open raises Opened
        /// synchronously. The handler removes itself, so only the first Opened event decides the
        /// task: an Error faults it, Cancelled cancels it, otherwise it gets Result. When a connect
        /// fails with an exception, OpenEthernetPort raises Opened with its more specific error
        /// before Open raises its own, so the awaited exception carries the specific message.
        /// </summary>
        public async Task<bool> OpenAsync(string[] args)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Declared before assignment so the lambda can refer to itself when unsubscribing.
            EventHandler<OpenCloseEventArgs> handlerT = null;
            handlerT = (o, e) =>
            {
                this.Opened -= handlerT;
                if (e.Error != null) { tcs.TrySetException(e.Error); } else
                if (e.Cancelled) { tcs.TrySetCanceled(); } else
                { tcs.TrySetResult(e.Result); }
            };

            this.Opened += handlerT;
            this.Open(args);
            return await tcs.Task;
        }

        /// <inheritdoc />
        public bool Open(string[] args)
        {
            bool result = true;
            bool createdState = false;
            lock (_lockEthernetPort)
            {
                // Only a Created instance is connected; an Online or Offline one reports success
                // at once without touching the socket, so a repeated Open makes no new connection.
                createdState = _state == States.Created;
                if (createdState)
                {
                    // In Created the client field must already be null; otherwise result turns
                    // false and opening is refused.
                    result = _ethernetPort == null;
                    //check assumption
                    if (result)
                    {
                        // Offline is set before connecting because OpenEthernetPort(bool, out)
                        // proceeds only when IsOpen (state not Created) and no client is held.
                        _state = States.Offline;
                        OfflineTimestamp = DateTime.UtcNow;
                    }
                }
            }

            if (createdState)
            {
                //check assumption
                if (!result)
                {
                    InvokeOpened(false, new EthernetPortDriverException(_logger, this.ToString(), "Invalid state to open Ethernet Port"));
                    return false; //assert SystemHandleIsOpen == false
                }
            }
            else
            {
                InvokeOpened(true);
                return true; //assert SystemHandleIsOpen == false
            }

            try
            {
                // If the connect fails the state stays Offline, so later reconnect calls from
                // writes or read timeouts keep trying to open the handle.
                result = OpenEthernetPort();
                if (result)
                {
                    _logger?.LogTrace($"Connected Ethernet Port '{ this.ToString() }', ID from Operating System: '{ _ethernetPort }'");

                    InvokeOpened(true);
                }
                else
                {
                    InvokeOpened(false, new EthernetPortDriverException(_logger, this.ToString(), "Unable to connect to Ethernet Port, device put into Offline Mode"));
                }

            }
            catch (Exception e)
            {
                InvokeOpened(false, new EthernetPortDriverException(_logger, this.ToString(), "Error occurred opening Ethernet Port, device put into Offline Mode", e));
            }

            return result;
            //assert SystemHandleIsOpen == true / false
        }

        /// <summary>
        /// Runs the retrying connect and turns its final exception into a message:
        /// UnauthorizedAccessException and IOException get their own texts, and anything else,
        /// including an invalid IP address, gets the generic one. The failure is raised through
        /// Opened; with no exception but no connection, only an information log is written.
        /// </summary>
        private bool OpenEthernetPort()
        {
            Exception ex;
            bool result = OpenEthernetPort(_attemptsOnEthernetPortAccessDenied, out ex);

            if (!result)
            {
                if (ex != null)
                {
                    string errorMessage = "Cannot connect Ethernet Port";

                    UnauthorizedAccessException eAccess = ex as UnauthorizedAccessException;
                    if (eAccess!=null)
                    {
                        errorMessage = "Cannot access Ethernet Port: check that no other application keep it open";
                    }

                    IOException eIO = ex as IOException;
                    if (eIO!=null)
                    {
                        errorMessage = "Cannot establish I/O with Ethernet Port";
                    }
                    
                    InvokeOpened(false, new EthernetPortDriverException(_logger, this.ToString(), errorMessage, ex));
                }
                else
                {
                    //check assumption
                    if (IsOpen && SystemHandleFailState && !string.IsNullOrEmpty(_deviceId) 
                            && (ex==null))
                    {
                        // Reached when Connect returned without an exception but the client did
                        // not report Connected; the handle field is then still null.
                        _logger?.LogInformation("For Ethernet Port '" + this.ToString() + "' unable to open OS handle, ID from Operating System: " + (_ethernetPort==null ? "null" : _ethernetPort.ToString()));
                    }
                }
            }
            else
            {
                _logger?.LogDebug($"System Handle of Ethernet Port '{_deviceId}' is open");
            }

            return result;
        }

        /// <summary>
        /// Clamps attempts to 1..10, then loops. An UnauthorizedAccessException with more than one
        /// attempt left costs one attempt and a 30 ms pause and is retried; any other exception,
        /// the last access error, or success ends the loop. Trace with 3: fail (3 to 2, pause),
        /// fail (2 to 1, pause), fail with 1 left ends the loop and logs a warning that another
        /// application holds the port.
        /// </summary>
        private bool OpenEthernetPort(int attempts, out Exception exception)
        {
            if (attempts > MaxAttemptsAccessDenied)
            {
                attempts = MaxAttemptsAccessDenied;
            }
            if (attempts < 1)
            {
                attempts = 1;
            }

            bool result = false;
            do
            {
				result = OpenEthernetPort(false, out exception);
                if (exception != null)
                {
                    if (attempts > 1)
                    {
                        UnauthorizedAccessException eAccess = exception as UnauthorizedAccessException;
                        if (eAccess!=null)
                        {
                            attempts--;

                            _logger?.LogInformation(eAccess, $"Cannot access Ethernet Port '{ this.ToString() }', probing another: {attempts} attempts");

                            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(PauseAccessDenied_ms));

                            // In a do-while, continue jumps to the while test, which still sees
                            // attempts above zero.
                            continue;
                        }
                    }

                    attempts=0; //to exit loop

                    UnauthorizedAccessException eOpen = exception as UnauthorizedAccessException;
                    if (eOpen != null)
                    {
                        _logger?.LogWarning(eOpen, "Cannot access Ethernet Port '" + this.ToString() + "', it is open by another application");
                    }
                }
                else
                {
                    // No exception means either success or a connect that did not report
                    // Connected; neither case is retried.
                    attempts = 0; //to exit loop
                }
            } while (attempts > 0);

            return result;
        }
        
        /// <summary>
        /// Creates and connects a new TcpClient under the port lock, but only when the instance is
        /// opened (not Created) and holds no client; otherwise it reports an error instead of
        /// replacing a handle. The blocking Connect runs while the lock is held, so Close and state
        /// switches wait for it. On success it starts the receive loop and marks the state Online;
        /// failures are returned through exception rather than thrown.
        /// </summary>
        private bool OpenEthernetPort(bool singleAttempt, out Exception exception)
        {
            bool openedTcpHandle = false;
            exception = null;
            lock (_lockEthernetPort)
            {
                if (IsOpen && _ethernetPort == null)
                {
                    try
                    {
                        var netLineSplit = System.Text.Encoding.ASCII.GetString(new byte[] { _lineSplit });
                        // ReceiveBufferSize is set to the same 64 KiB as the read buffer.
                        var netEthernetPort = new TcpClient() { ReceiveBufferSize = _bufferLength };

                        IPAddress ipAddress = null;
                        // The device ID must parse as an IP address; IPAddress.TryParse does not
                        // resolve host names.
                        if (!IPAddress.TryParse(this._deviceId, out ipAddress) || (ipAddress==null) )
                        {
                            exception = new Exception("Invalid IP address.");
                            return false;
                        }

                        var endPoint = new IPEndPoint(ipAddress, EthernetPortStream.TCP_PORT);

                        netEthernetPort.Connect(endPoint);

                        if (netEthernetPort.Connected)
                        {
                            // The handle is assigned before the receive loop starts, whose
                            // SystemHandleIsOpen check would otherwise end it at once.
                            _ethernetPort = netEthernetPort;

                            // StartReceive first waits up to 200 ms for any previous receive task
                            // before starting a new one.
                            StartReceive();

                            // Online and HandshakingTimestamp are set only after a successful
                            // connect.
                            _state = States.Online;
                            HandshakingTimestamp = DateTime.UtcNow;
                            openedTcpHandle = true;
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                }
                else
                {
                    // Raised when the state is Created (Open not called, or Close already run) or
                    // a client is still present.
                    exception = new EthernetPortDriverException(_logger, "Invalid access to Ethernet Port: attempt to re-open resource, which has not been disposed");
                }
            }
            return openedTcpHandle;
        }

        /// <summary>
        /// With offlineMode true the state is forced to Created and any client is closed through
        /// ReconnectEthernetPort(false); the result is true when no handle is open afterwards. With
        /// offlineMode false, Created moves to Offline and ReconnectEthernetPort(true) reopens only
        /// a missing or disconnected handle; the result is true when a handle is open. The
        /// reconnect runs on the thread pool because it may sleep and connect synchronously.
        /// </summary>
        public async Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            //check assumption
            lock (_lockEthernetPort)
            {
                if (offlineMode && _state != States.Created)
                {
                    _state = States.Created;
                }
                if (!offlineMode && _state == States.Created)
                {
                    _state = States.Offline;
                }
            }

            return await Task.Run(() => ReconnectEthernetPort(!offlineMode)) == !offlineMode;
        }

        #endregion  // Opening Ethernet Port;

        #region Closing Ethernet Port

        private event EventHandler<OpenCloseEventArgs> Closed;

        private void InvokeClosed(bool result, Exception error = null, bool cancelled = false)
        {
            var eventArgs = new OpenCloseEventArgs()
                                { Result = result, Error = error, Cancelled = cancelled };
            Closed?.Invoke(this, eventArgs);
        }

        /// <inheritdoc />
        public async Task<bool> CloseAsync()
        {
            // Same one-shot pattern as OpenAsync. Close may raise Closed twice:
            // ReconnectEthernetPort raises Closed(false, error) when tearing down the client
            // throws, and Close then raises Closed(true); the self-removing handler takes the
            // first, so CloseAsync faults in that case even though Close returns true.
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<OpenCloseEventArgs> handlerT = null;
            handlerT = (o, e) =>
            {
                this.Closed -= handlerT;
                if (e.Error != null) { tcs.TrySetException(e.Error); } else
                if (e.Cancelled) { tcs.TrySetCanceled(); } else
                { tcs.TrySetResult(e.Result); }
            };
            this.Closed += handlerT;

            this.Close();
            return await tcs.Task;
        }

        /// <inheritdoc />
        public bool Close()
        {
            bool createdState = false;
            lock (_lockEthernetPort)
            {
                // Switching to Created first keeps ReconnectEthernetPort and the receive loop's
                // error paths from reopening the connection while it is being closed.
                createdState = _state == States.Created;
                if (!createdState)
                {
                    _state = States.Created;
                }
            }

            // An instance already in Created has nothing to close and succeeds at once.
            if (createdState)
            {
                InvokeClosed(true);
                return true; //assert SystemHandleIsOpen == false
            }

            // keepExistingOpen false closes the client even if it is still connected, followed by
            // the 300 ms pause inside ReconnectEthernetPort.
            ReconnectEthernetPort(false);

            InvokeClosed(true);
            return true; //assert SystemHandleIsOpen == false
        }

        /// <summary>
        /// Shared recovery step used after writes, read timeouts, receive-loop exits and closing.
        /// It closes the client (always when keepExistingOpen is false, only a disconnected one
        /// when true), pauses 300 ms after an actual close, and reports a close error through
        /// Closed. Then, if the instance is not Created and reconnection is wanted, it reopens
        /// through the retrying connect; the returned flag tells whether a connected handle exists
        /// at the end, which callers use to tell "no data" from "hardware disconnected".
        /// </summary>
        private bool ReconnectEthernetPort(bool keepExistingOpen)
        {
            Exception ex;
            if ( CloseEthernetPort(keepExistingOpen, out ex) )
            {
                string strEvent = keepExistingOpen ? "disconnected, hardware is not available" : "closed";
                _logger?.LogDebug($"System Handle of Ethernet Port '{ _deviceId }' is { strEvent }");

                // Blocks the calling thread for 300 ms, including the receive loop or a write's
                // finally block when they trigger a close.
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(PauseSoftwareReset_ms));
            }

            if (ex != null)
            {
                _logger?.LogInformation(ex, "Cannot close Ethernet Port OS handle: " + this.ToString());
                InvokeClosed(false, ex);
            }

            // Example: after the device closes the socket the client field is null and the state
            // is Offline, so this condition holds and a fresh connect with retries is tried.
            if (_state != States.Created && keepExistingOpen && SystemHandleFailState) //check assumption
            {
                OpenEthernetPort();
            }

            return SystemHandleIsOpen;
        }

        /// <summary>
        /// Under the port lock, requests cancellation of the receive loop, closes and disposes the
        /// client and clears the field, then sets Offline unless Close already set Created, and
        /// stamps OfflineTimestamp. With keepExistingOpen a connected client is left alone, and
        /// with no client nothing is done. Returns true only when a client was actually torn down.
        /// </summary>
        private bool CloseEthernetPort(bool keepExistingOpen, out Exception exception)
        {
            bool closedTcpHandle = false;
            exception = null;

            lock (_lockEthernetPort)
            {
                bool connectedTcp = _ethernetPort != null;
                if (keepExistingOpen)
                {
                    connectedTcp &= SystemHandleFailState; //keep open if system handle is open
                }

                if (connectedTcp)
                {
                    try 
                    {
                        // StopReceive only requests cancellation and does not wait for the loop to
                        // finish.
                        StopReceive();
                        _ethernetPort?.Close();
                        _ethernetPort?.Dispose(); 
                        _ethernetPort = null;

                        // Keeps Created when Close started the teardown, so no reconnect path
                        // treats the instance as still opened.
                        _state = (_state != States.Created) ? States.Offline : States.Created;
                        OfflineTimestamp = DateTime.UtcNow;
                        closedTcpHandle = true;
                    }
                    catch (Exception e) { exception = e; }
                }
            }

            return closedTcpHandle;
        }

        #endregion // Closing Ethernet Port ..
        
        #region Stopping tasks

        //Assertion - symmetric resuming never occurs, after reopening resuming widens Queue Task-s

        private const int PauseQueueSuspend_ms = 200;

        /// <summary>
        /// Waits up to 200 ms for a task to finish when its token was cancelled or it is still
        /// running, then disposes it. Cancellation exceptions, including an AggregateException
        /// holding an OperationCanceledException, count as a normal end; other task failures are
        /// logged at information level, and a timeout is logged separately. Disposing a task that
        /// is still running throws, which the outer catch logs as a warning instead of propagating.
        /// </summary>
        private void SuspendQueue(Task queue, string name, CancellationTokenSource cancellation)
        {
            if (queue == null) { return; }
            bool cancellationRequested = false;
            lock (_tokenSourceLock)
            {
                // The token source is read under _tokenSourceLock because StartReceive and Dispose
                // replace or dispose it under the same lock.
                cancellationRequested = (cancellation != null)
                                            && cancellation.IsCancellationRequested;
            }

            Exception exceptionQueueCancel = null;
            try
            {
                if (cancellationRequested || !queue.IsCompleted)
                {
                    try
                    {
                        // Wait returns false on timeout; the IsCompleted recheck keeps a task that
                        // finished right at the deadline from being reported.
                        if (!queue.Wait(PauseQueueSuspend_ms) && !queue.IsCompleted)
                        {
                            throw new TimeoutException("Timeout of '" + name + "' cancellation");
                        }
                    }
                    catch (AggregateException e)
                    {
                        // An AggregateException whose first inner exception is a cancellation is
                        // ignored. Otherwise, after flattening, several inner exceptions are
                        // reported only if none of them is a cancellation, and a single one is
                        // always reported.
                        if (!(e.InnerException is OperationCanceledException)) //TaskCanceledException is inherited
                        {
                            AggregateException eF = e.Flatten();
                            if ((eF != null) && (eF.InnerExceptions != null) && (eF.InnerExceptions.Count > 1))
                            {
                                var ei = eF.InnerExceptions.FirstOrDefault(x => (x != null) && (x is OperationCanceledException));
                                if (ei == null)
                                {
                                    exceptionQueueCancel = e.InnerException ?? e;
                                }
                            }
                            else
                            {
                                exceptionQueueCancel = e.InnerException ?? e;
                            }
                        }
                    }
                    catch (OperationCanceledException) { /* no resultion to cancelled encapsulated in Task */ }
                    catch (TimeoutException e)
                    {
                        _logger?.LogInformation(e, "Timeout suspending '" + name + "' task in '" + this.ToString() + "'");
                    }
                    catch (Exception e)
                    {
                        exceptionQueueCancel = e;
                    }

                    if (exceptionQueueCancel != null)
                    {
                        //Assumption: logged when hardware is disconnected or unavailable
                        _logger?.LogInformation(exceptionQueueCancel, "Issue of '" + name + "' reinitialization in '" + this.ToString() + "'");
                    }
                }

                queue.Dispose();
            }
            catch (Exception e)
            {
                _logger?.LogWarning(e, "Cannot Dispose Queue '" + name + "' for task suspension in '" + this.ToString() + "'");
            }
        }

        #endregion // Stopping tasks ..
        #endregion // Control Ethernet port modes ..

        #region Async I/O

        /// <summary>
        /// Cancellation source for the current receive loop; StopReceive cancels it and
        /// StartReceive replaces a cancelled one, so each new loop gets a fresh token.
        /// </summary>
        private CancellationTokenSource _receiveHardwareCancel = new CancellationTokenSource();
        /// <summary>
        /// 30 ms between access-denied retries in the connect loop.
        /// </summary>
        private const int PauseAccessDenied_ms = 30;
        /// <summary>
        /// 300 ms pause after each actual close in ReconnectEthernetPort, before any reopen.
        /// </summary>
        private const int PauseSoftwareReset_ms = 300;

        /// <summary>
        /// Raw chunks copied from the socket, produced by the receive loop and consumed in arrival
        /// order by the parse task started in the constructor.
        /// </summary>
        private readonly BlockingCollection<byte[]> _receiveBuffers = new BlockingCollection<byte[]>();
        /// <summary>
        /// Guards reads, cancellation and replacement of _receiveHardwareCancel.
        /// </summary>
        private readonly object _tokenSourceLock = new object();
        private readonly byte[] _streamBuffer = new byte[_bufferLength];

        /// <summary>
        /// Called from OpenEthernetPort with the port lock held and the new client already stored.
        /// It waits for the previous receive task, swaps in a new token source if the old one was
        /// cancelled, and starts the loop with that source's token, captured inside the lock.
        /// </summary>
        private void StartReceive()
        {
            SuspendQueue(_queueIO, "Queue of Hardware receive", _receiveHardwareCancel);

            CancellationToken cancellationTokenContinuousIO = CancellationToken.None;
            lock (_tokenSourceLock)
            {
                if ((_receiveHardwareCancel!=null) && _receiveHardwareCancel.IsCancellationRequested)
                {
                    _receiveHardwareCancel.Dispose();
                    _receiveHardwareCancel = null;
                }
                if (_receiveHardwareCancel == null)
                {
                    _receiveHardwareCancel = new CancellationTokenSource();
                }
                cancellationTokenContinuousIO = _receiveHardwareCancel.Token;
            }

            // The loop's DateTime result is not kept; _queueIO is stored as a plain Task for
            // SuspendQueue and Dispose.
            _queueIO = Task.Run(async () => await EthernetPort_ContinuousIO(_bufferLength, cancellationTokenContinuousIO)
                                                , cancellationTokenContinuousIO);
        }

        /// <summary>
        /// Returns without action when no token source exists, for example after Dispose set it to
        /// null.
        /// </summary>
        private void StopReceive()
        {
            lock (_tokenSourceLock)
            {
                CancellationTokenSource tokenSource = _receiveHardwareCancel;
                if (tokenSource == null) { 
                    return;
                }
                tokenSource.Cancel();
            }
        }

        // single buffer reading in a loop from stream
        private async Task<DateTime> EthernetPort_ContinuousIO(int bufferLength, CancellationToken cancellationToken)
        {
            // Reads into one reusable buffer while the client reports Connected, copying each
            // non-empty read into its own array so the queued chunk is not overwritten by the next
            // read. A cancellation or any exception leads to ReconnectEthernetPort(true) unless
            // the state is Created; a loop that ends because the client no longer reports
            // Connected simply returns.
            var ts = DateTime.Now;
            // Thrown before the try, so this argument error skips the handlers below and only
            // faults the task.
            if (bufferLength <= 0) throw new ArgumentException(nameof(bufferLength));

            var buffer = new byte[bufferLength];
            try
            {
                while (SystemHandleIsOpen)
                {
                    var numberOfBytesRead = await _ethernetPort.GetStream().ReadAsync(buffer, 0, bufferLength, cancellationToken);
                    if (numberOfBytesRead > 0)
                    {
                        // Example: 10 bytes read into the 65536-byte buffer become a 10-byte array
                        // queued for parsing.
                        var localBuffer = new byte[numberOfBytesRead];
                        Buffer.BlockCopy(buffer, 0, localBuffer, 0, numberOfBytesRead);

                        // throws InvalidOperationException if the operation is called on a completed collection; ObjectDisposedException after rundown is completed ?!
                        _receiveBuffers.Add(localBuffer, cancellationToken);
                    }
                    else
                    {
                        // Zero bytes means the device closed the connection, while Connected stays
                        // true; the handle is closed so that the reconnect below opens a new one.
                        Exception closeError;
                        // CloseEthernetPort also cancels this loop's own token and sets the state
                        // Offline, so the general catch below sees a non-Created state and
                        // reconnects.
                        CloseEthernetPort(false, out closeError);
                        throw new IOException("Ethernet Port connection closed by device: " + _deviceId);
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // A Created state means Close or ControlOnlineModeAsync(true) ended the loop, so
                // nothing is reopened; otherwise ReconnectEthernetPort(true) reopens the handle if
                // it is missing or disconnected.
                bool keepExistingOpen = true;
                lock (_lockEthernetPort)
                {
                    if (_state == States.Created) { keepExistingOpen = false; }
                }

                if (keepExistingOpen)
                {
                    keepExistingOpen = ReconnectEthernetPort(true);
                    
                    if (!keepExistingOpen)
                    {
                        _logger?.LogDebug(ex, "Cancelled Ethernet Port loop" + ((keepExistingOpen) ? "" : ": hardware is disconnected"));
                        //No Event: detach or disconnect invokes event, when re-plug means reopening first and loop stopped second - conditions are same, EventHandler registration after reopening
                    }
                }
            }
            catch (Exception ex)
            {
                // Same decision for other failures, such as the IOException thrown above after the
                // device closed the socket; the log level is debug when the handle came back and
                // information when it did not.
                bool keepExistingOpen = true;
                lock (_lockEthernetPort)
                {
                    if (_state == States.Created) { keepExistingOpen = false; }
                }

                if (keepExistingOpen)
                {
                    keepExistingOpen = ReconnectEthernetPort(true);

                    if (keepExistingOpen)
                    {
                        _logger?.LogDebug(ex, "STOPPED Ethernet Port loop" + ((keepExistingOpen) ? "" : ": hardware is disconnected"));
                    }
                    else
                    {
                        _logger?.LogInformation(ex, "STOPPED Ethernet Port loop" + ((keepExistingOpen) ? "" : ": hardware is disconnected"));
                    }
                }
            }
            finally
            {
                // The returned value is the time the loop ended, in local time.
                ts = DateTime.Now;
            }

            return ts;
        }

        /// <summary>
        /// Hands each raw chunk to the parser from a single thread, in arrival order. TryTake with
        /// -1 blocks without a time limit; it returns false once CompleteAdding was called and the
        /// queue is empty, which ends the loop, and it throws OperationCanceledException if the
        /// token is cancelled, which ends the task.
        /// </summary>
        private void DequeueFromBuffer(CancellationToken cancellationToken)
        {
            while (!_receiveBuffers.IsCompleted)
            {
                byte[] data;
                if (_receiveBuffers.TryTake(out data, -1, cancellationToken))
                {
                    ProcessBinaryDataFromBuffer(data, 0);
                }
            }
        }

        #endregion

        #region Reading and writing with transport protocol parsing

        #region Basic format control

        /// <summary>
        /// Reply format the parser expects; Skip means incoming chunks are discarded. Request
        /// methods set it, and the parser resets it to Skip when a message completes, is rejected
        /// or fails.
        /// </summary>
        private SupportedMessageType _formatStream = SupportedMessageType.Skip;

        /// <summary>
        /// Under the parser lock, records the expected format and, unless it is Skip, replaces the
        /// parser with a fresh one built with the current line-split byte, discarding any partial
        /// parse. With pushHeader the new parser's PushToParsing is called first;
        /// RequestBinaryAsync asks for this only when it writes no command.
        /// </summary>
        private void InitializeBinaryParser(SupportedMessageType currentFormat, bool pushHeader)
        { 
            lock (_currentReadLock)
            {
                _formatStream = currentFormat;

                // Setting Skip keeps the old parser object, but ProcessBinaryDataFromBuffer
                // ignores data while the format is Skip.
                if (currentFormat == SupportedMessageType.Skip) { return; }

                _currentRead = new EthernetBinaryMessage(currentFormat, _lineSplit, false);

                if (pushHeader)
                {
                    _currentRead.PushToParsing();
                }
            }
        }
        
        #endregion
        #region Binary data protocol

        /// <summary>
        /// Finished binary replies as (timestamp, dataset) pairs, also fed by rejected messages;
        /// each RequestBinary call takes one pair per reply.
        /// </summary>
        private readonly BlockingCollection<KeyValuePair<UInt64, byte[]>> _binaryBuffers = new BlockingCollection<KeyValuePair<UInt64, byte[]>>();

        /// <summary>
        /// Feeds one raw chunk, from recursiveOffset on, to the current parser under the parser
        /// lock. A parser that is missing, already finished, or built for another format switches
        /// the format to Skip and drops the chunk. When ExtractBinaryData reports leftover bytes,
        /// the method calls itself with the next offset after releasing the lock; that call
        /// re-reads the format, so bytes after a message that switched to Skip are dropped unless a
        /// new format was set in between.
        /// </summary>
        private void ProcessBinaryDataFromBuffer(byte[] data, UInt16 recursiveOffset)
        {
            // Ends the recursion: null data or an offset at or past the end leaves nothing to
            // parse; e.g. offset 10 on a 10-byte chunk returns at once.
            if ((data == null) || (data.Length <= recursiveOffset))
            {
                return;
            }

            var alert = String.Empty;
            bool recursiveNeeded = false;
            UInt16 recursiveNextOffset = recursiveOffset;
            lock (_currentReadLock)
            {
                try
                {
                    // Data that arrives while no request waits for a reply is discarded here.
                    if (_formatStream == SupportedMessageType.Skip)
                    {
                        //assertion check on next receive data - if not array is to be popup from remainings of collection
                        return;
                    }

                    var read = _currentRead;
                    SupportedMessageType currentFormat = _formatStream;

                    //Not exact but EthernetBinary algorithm can not restore from tail of arrays transfer
                    //Assumption - '_currentRead' is lock dependent - set at runtime with formatting enum
                    if (read == null)
                    {
                        alert = string.Format("Parser from Ethernet Port Binary Data Buffer is not initialized, set to format '{0}'", _formatStream);
                        _logger?.LogInformation(alert);
                        _formatStream = SupportedMessageType.Skip;
                        return;
                    }
                    if (read.Finished)
                    {
                        alert = string.Format("Wrong state of the parser from Ethernet Port Binary Data Buffer: '{0}' of format '{1}' - parser must be reinitialized", read.Process, read.Format);
                        _logger?.LogInformation(alert);
                        _formatStream = SupportedMessageType.Skip;
                        return;
                    }
                    if (read.Format != currentFormat)
                    {
                        alert = string.Format("Inconsistent parsing from Ethernet Port Binary Data Buffer: expected format {0} - while parsing of format {1} is unfinished in state {2}", currentFormat,  read.Format, read.Process);
                        _logger?.LogInformation(alert);
                        _formatStream = SupportedMessageType.Skip;
                        return;
                    }

                    //extract Binary from payload
                    recursiveNeeded = read.ExtractBinaryData(data, recursiveOffset, out recursiveNextOffset);
                    //'_currentRead' must be refreshed again if '_currentReadLock' is free

                    EthernetBinaryMessage.State process = read.Process; //locks applied inside '_currentRead.'
                    // On completion the format goes back to Skip, and the text goes to
                    // _textualBuffers or the (timestamp, dataset) pair goes to _binaryBuffers,
                    // which releases the waiting request.
                    if (process == EthernetBinaryMessage.State.Complete)
                    {
                        _formatStream = SupportedMessageType.Skip;

                        if (read.Format == SupportedMessageType.Textual)
                        {
                            var payload = read.ExtractedText;
                            _textualBuffers.Add(payload);
                        }
                        else
                        {
                            _binaryBuffers.Add(new KeyValuePair<UInt64, byte[]>(read.Timestamp, read.Dataset));
                        }
                    }

                    // A rejected message still releases a waiting request: textual requests
                    // receive an empty string, binary ones the parser's current timestamp and
                    // dataset.
                    if (process == EthernetBinaryMessage.State.Reject)
                    {
                        _formatStream = SupportedMessageType.Skip;

                        if (read.Format == SupportedMessageType.Textual)
                        {
                            _textualBuffers.Add(string.Empty);
                        }
                        else
                        {
                            _binaryBuffers.Add(new KeyValuePair<UInt64, byte[]>(read.Timestamp, read.Dataset));
                        }
                    }

                    // A parse error only logs and switches to Skip; nothing is queued, so the
                    // waiting request ends by its timeout.
                    if (process == EthernetBinaryMessage.State.Error)
                    {
                        _logger?.LogWarning(string.Format("Error in parsing from Ethernet Port Binary Data Buffer '{0}' output of format '{1}'", this.ToString(), _formatStream));

                        _formatStream = SupportedMessageType.Skip;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from the parser are logged and swallowed so the parse task keeps
                    // running; the expected format stays as it was.
                    _logger?.LogWarning(e, string.Format("Error parsing Binary data from Ethernet Port '{0}' output of format '{1}'", this.ToString(), _formatStream));
                }
            }

            //RECURSIVE - Assumption: extraction is incomplete if 'data.Length' is close to '_currentRead.ParsedCount'
            if (recursiveNeeded)
            {
                ProcessBinaryDataFromBuffer(data, recursiveNextOffset);
            }
        }

        #region Writing

        /// <inheritdoc />
        public async Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(command)) { throw new ArgumentNullException(nameof(command), "Cannot write empty command into Ethernet Port device"); }

            // Example: command "X1" with the default '\n' split is sent as the three ASCII bytes
            // 58 31 0A (hex); the ASCII encoding sends non-ASCII characters as '?'.
            var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + (char)_lineSplit);

            // The caller's token is checked only once here; the write itself is bounded by the 200
            // ms write timeout instead.
            if (cancellationToken.IsCancellationRequested) { return false; }
            return await WriteCommandAsync(commandBytes, command, SupportedMessageType.Skip);
        }

        /// <inheritdoc />
        public async Task<bool> WriteBytesAsync(byte[] commandBytes, CancellationToken cancellationToken)
        {
            if ((commandBytes == null) || (commandBytes.Length < 1)) { throw new ArgumentNullException(nameof(commandBytes), "Cannot write empty bytes into Ethernet Port device"); }

            if (cancellationToken.IsCancellationRequested) { return false; }
            // Bytes are sent as given, with no line-split byte appended, and no reply is parsed.
            return await WriteCommandAsync(commandBytes, null, SupportedMessageType.Skip);
        }

        /// <summary>
        /// Sends bytes under a 200 ms cancellation timeout and returns true only if the write
        /// succeeded and a connected handle exists afterwards. For a format that expects a reply,
        /// the parser is reset before the write, so reply bytes that arrive as soon as the device
        /// reads the command are already parsed; on failure the previous format is restored. Write
        /// errors, including a missing client, are logged and not thrown.
        /// </summary>
        private async Task<bool> WriteCommandAsync(byte[] commandBytes, string originalCommand, SupportedMessageType listenType)
        {
            bool result = false;
            // Saved so that a failed request can put back the format the parser expected before.
            SupportedMessageType prevType = _formatStream;

            try
            {
                using (var timeoutCancellation = new CancellationTokenSource(DefaultWriteTimeout_ms))
                {
                    if (listenType != SupportedMessageType.Skip)
                    {
                        InitializeBinaryParser(listenType, false);
                    }

                    // The registration only logs when the timeout fires; the cancellation itself
                    // reaches the write through the same token.
                    using (var timeoutRegistration = timeoutCancellation.Token.Register(() =>
                    {
                        _logger?.LogWarning($"Timeout expired when writing command into Ethernet Port: {this.ToString()} -  on command: {commandBytes}");
                    }, useSynchronizationContext: false))
                    {
                        await _ethernetPort.GetStream().WriteAsync(commandBytes, 0, commandBytes.Length, timeoutCancellation.Token);
                    }
                }
                result = true;

            }
            catch (OperationCanceledException x)
            {
                string error = "Timeout writing into Ethernet Port '" + _deviceId + "' command: " + (originalCommand ?? Convert.ToBase64String(commandBytes));
                _logger?.LogWarning(x, error);
            }
            catch (Exception x)
            {
                string error = "Cannot write command into Ethernet Port '" + _deviceId + "': " + (originalCommand ?? Convert.ToBase64String(commandBytes));
                _logger?.LogWarning(x, error);
            }
            finally
            {
                // Runs after every write, successful or not: a dropped handle is reopened here,
                // and the write still counts as failed when no connected handle remains.
                result &= ReconnectEthernetPort(true);

                if (!result && (listenType != SupportedMessageType.Skip))
                {
                    _formatStream = prevType;
                }
            }
            return result;
        }
        #endregion // Writing ..
        #endregion // Binary data protocol ..
        #region Textual data

        /// <summary>
        /// Finished text replies; a rejected textual message adds an empty string.
        /// </summary>
        private readonly BlockingCollection<string> _textualBuffers = new BlockingCollection<string>();
        /// <summary>
        /// Current receive-loop task, replaced by each StartReceive and waited for in StartReceive
        /// and Dispose.
        /// </summary>
        private Task _queueIO = null;
        private readonly Task _queueParse = null;
        /// <summary>
        /// Token source for the parse task; apart from the constructor, only Dispose touches it.
        /// </summary>
        private readonly CancellationTokenSource _receiveBuffersCancel = null;

        /// <inheritdoc />
        public event EventHandler<string> TextReceived;
        /// <summary>
        /// Raises TextReceived with the reply text for every line that RequestLineAsync returns.
        /// </summary>
        private void InvokeParsedTextFromBuffer(byte[] buffer, string reply, Exception error = null, bool cancelled = false)
        {
            ReadLineEventArgs args = new ReadLineEventArgs();
            args.Binary = buffer;
            args.Reply = reply;
            args.Error = error;
            args.Cancelled = cancelled;

            TextReceived?.Invoke(this, reply);
        }

        /// <inheritdoc />
        public async Task<string> RequestDesiredLineAsync(string command, string pattern, int timeout_ms, CancellationToken cancellationToken)
        {
            // An empty pattern accepts any reply. Otherwise a reply without the pattern (ordinal,
            // case-sensitive substring test) yields an empty string rather than an error, so
            // callers must treat empty as no match; exceptions from RequestLineAsync propagate
            // unchanged.
            if (String.IsNullOrEmpty(pattern)) { return await RequestLineAsync(command, timeout_ms, cancellationToken); }
            //else - condition is true, accept any string only of required pattern
            try
            {
                string reply = await RequestLineAsync(command, timeout_ms, cancellationToken);
                if (!reply.Contains(pattern)) { return string.Empty;}
                return reply; //success in matching of textual reply pattern
            }
            catch (Exception) { throw; }
        }

        /// <inheritdoc />
        public async Task<string> RequestLineAsync(string command, int timeout_ms, CancellationToken cancellationToken)
        {
            if (String.IsNullOrEmpty(command))
            {
                throw new EthernetPortDriverException(_logger, "Empty Command in RequestLineAsync");
            }

            // A completed text queue means Dispose has completed it and it is empty, so no reply
            // can arrive.
            if (_textualBuffers.IsCompleted)
            {
                throw new EthernetPortDriverException(_logger, this.ToString(), "Cannot read from Textual Stream: buffer is disposed.");
            }

            // Writing with the Textual format resets the parser before the bytes go out, so the
            // reply is collected even if it arrives before the wait below starts.
            var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + (char)_lineSplit);
            if (!await WriteCommandAsync(commandBytes, command, SupportedMessageType.Textual))
            {
                throw new EthernetPortDriverException(_logger, this.ToString(), "Error communicating with Ethernet Port:\nCannot send Command:\n" + (command ?? "null"));
            }

            // Waits on the thread pool for the next queued text reply for up to timeout_ms (-1
            // waits without limit); a cancelled token throws OperationCanceledException instead.
            // On timeout, ReconnectEthernetPort(true) tries to restore a dropped handle, and its
            // result selects the exception message.
            return await Task.Run(() => {
                string reply;
                if (_textualBuffers.TryTake(out reply, timeout_ms, cancellationToken)) 
                {
                    // The reply returned here may be empty when the parser rejected the device's
                    // message.
                    InvokeParsedTextFromBuffer(new byte[0], reply, null, false);
                    return reply; 
                }
                //else

                bool keepExistingOpen = ReconnectEthernetPort(true);
                throw new EthernetPortDriverException(_logger, this.ToString(), "Cannot read from textual stream: "
                    + ((keepExistingOpen) ? "buffer has no data" : "hardware is disconnected"));
            }, cancellationToken);
        }

        #endregion // Textual data..
        #region Binary data

        ///<inheritdoc/>
        public async Task<KeyValuePair<UInt64, byte[]>> RequestBinaryAsync(string command, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            // With a reply format and no command, the parser is reset with its header pushed so
            // that data arriving without a written command is parsed; with a command,
            // WriteCommandAsync resets it without the header.
            if (format != SupportedMessageType.Skip)
            {
                if (_binaryBuffers.IsCompleted)
                {
                    throw new EthernetPortDriverException(_logger, this.ToString(), "Cannot read from binary stream: buffer is disposed.");
                }

                if (String.IsNullOrEmpty(command))
                {
                    InitializeBinaryParser(format, true);
                }
            }
            
            if (!String.IsNullOrEmpty(command))
            {
                var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + (char)_lineSplit);
                if (!await WriteCommandAsync(commandBytes, command, format))
                {
                    throw new EthernetPortDriverException(_logger, this.ToString(), "Error communicating with Ethernet Port:\nCannot send Command:\n" + (command ?? "null") );
                }
            }

            // Skip means no reply is awaited: after an optional write, the fixed pair (0,
            // [MessageReference.ConfirmationSuccess]) is returned. With Skip and no command,
            // nothing is sent at all and the same pair comes back.
            if (format == SupportedMessageType.Skip)
            {
                //ACK is processed by WriteCommand, if accepted operational parameters are not modified
                return new KeyValuePair<UInt64, byte[]>(0, new byte[] { MessageReference.ConfirmationSuccess }); 
            }
            
            // Blocks on the thread pool until a binary reply is queued or the timeout expires.
            return await Task.Run(() => DequeueFromBufferParsedBinaryData(timeout_ms, cancellationToken), cancellationToken);
        }

        ///<inheritdoc/>
        public async Task<KeyValuePair<UInt64, byte[]>> RequestBinaryWithPayloadAsync(string command, byte[] payload, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            if ((payload == null) || (payload.Length < 1))
            {
                throw new ArgumentNullException("payload", "Cannot write empty bytes into Ethernet Port device");
            }

            if ((format != SupportedMessageType.Skip) && _binaryBuffers.IsCompleted)
            {
                throw new EthernetPortDriverException(_logger, this.ToString(), "Cannot read from binary stream: buffer is disposed.");
            }

            // Only a null command is skipped; an empty one still sends the line-split byte alone,
            // and a cancelled token after it aborts before the payload goes out. Both writes reset
            // the parser for format, so the parser that collects the reply is the one created by
            // the payload write.
            if (command != null)
            {
                var commandBytes = System.Text.Encoding.ASCII.GetBytes(command + (char)_lineSplit);
                if (!await WriteCommandAsync(commandBytes, command, format) || cancellationToken.IsCancellationRequested)
                {
                    throw new EthernetPortDriverException(_logger, this.ToString(), "Error sending textual part of binary command with payload to Ethernet Port: " + command);
                }
            }

            // The payload is sent unchanged, with no line-split byte appended.
            if (!await WriteCommandAsync(payload, null, format)) //'payload' is pre-defined bytes
            {
                throw new EthernetPortDriverException(_logger, this.ToString(), "Error sending binary payload to Ethernet Port from Command: " + (command ?? "with empty textual prefix command"));
            }

            if (format == SupportedMessageType.Skip)
            {
                //ACK is returned by WriteCommand, if accepted parameters are not modified
                return new KeyValuePair<UInt64, byte[]>(0, new byte[] { MessageReference.ConfirmationSuccess }); 
            }

            return await Task.Run(() => DequeueFromBufferParsedBinaryData(timeout_ms, cancellationToken), cancellationToken);
        }

        /// <summary>
        /// Takes the next parsed binary reply. On timeout, ReconnectEthernetPort(true) decides
        /// whether the message says the buffer had no data or the hardware is disconnected, and an
        /// exception is thrown in either case; a cancelled token throws OperationCanceledException.
        /// </summary>
        private KeyValuePair<UInt64, byte[]> DequeueFromBufferParsedBinaryData(int timeout_ms, CancellationToken cancellationToken)
        {
            KeyValuePair<UInt64, byte[]> result;
            if (_binaryBuffers.TryTake(out result, timeout_ms, cancellationToken)) 
            {
                return result;
            }

            bool keepExistingOpen = ReconnectEthernetPort(true);

            throw new EthernetPortDriverException(_logger, this.ToString(), "Cannot read from binary stream: "
                    + ((keepExistingOpen) ? "buffer has no data" : "hardware is disconnected"));
        }
        #endregion // Binary data..
        #endregion // Reading and writing with transport protocol parsing
        #region IDisposable

        /// <summary>
        /// Does nothing when called with false or after a successful dispose. Close comes first,
        /// switching to Created and dropping the client so the receive loop does not reconnect.
        /// Completing all three queues lets the parse loop finish once drained, and each task gets
        /// up to 200 ms before it is disposed; only then are the token sources and queues disposed.
        /// Any exception is logged and leaves _disposed false, so a later Dispose runs the whole
        /// sequence again.
        /// </summary>
        private void Dispose(bool bDisposing)
        {
            if (!_disposed && bDisposing)
            {
                try
                {
                    //tmp - safe close of operation mode
                    using (ManualResetEvent eventClosing = new ManualResetEvent(false))
                    {
                        this.Close();

                        _receiveBuffers.CompleteAdding();
                        _binaryBuffers.CompleteAdding();
                        _textualBuffers.CompleteAdding();
                        
                        SuspendQueue(_queueIO, "Queue of Hardware receive", _receiveHardwareCancel);
                        // The parse token is not cancelled here; the parse task ends because its
                        // queue was completed above and its TryTake then returns false once the
                        // queue is empty.
                        SuspendQueue(_queueParse, "Queue of textual parsing", _receiveBuffersCancel);

                        lock (_tokenSourceLock)
                        {
                            if (_receiveHardwareCancel != null)
                            {
                                _receiveHardwareCancel.Dispose();
                                _receiveHardwareCancel = null;
                            }
                        }
                        _receiveBuffersCancel.Dispose();
                        _receiveBuffers.Dispose();
                        _binaryBuffers.Dispose();
                        _textualBuffers.Dispose();

                        _disposed = true;
                    }
                }
                catch (Exception eC)
                {
                    _logger?.LogWarning(eC, "ERROR disposing Ethernet Port: '" + _deviceId + "'");
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion //IDisposable..

        #region Properties

        /// <summary>
        /// IP address text used to connect, also matched against attach and detach notifications
        /// and shown by ToString.
        /// </summary>
        private readonly string _deviceId;
        private string _vendorIdCommand;
        /// <summary>
        /// Terminator byte appended to every text command and given to each parser; 10 by default.
        /// </summary>
        private byte _lineSplit;
        /// <summary>
        /// The live TcpClient, or null when closed; it is assigned and cleared only under
        /// _lockEthernetPort.
        /// </summary>
        private TcpClient _ethernetPort = null;
        /// <summary>
        /// Starts as Created (value 0) because the field is not set in the constructor.
        /// </summary>
        private States _state;
        private bool _disposed;

        #endregion // Properties..

        #region Control infrastructure
        #region Disposable design

        /// <summary>
        /// Created: not opened, or closed again, and nothing reconnects. Online: a client connected
        /// successfully. Offline: opened but without a working connection, so reconnect calls still
        /// try to open a handle.
        /// </summary>
        private enum States
        {
            Created = 0,
            Online,
            Offline
        }

        #endregion // Disposable design..
        #endregion //Control infrastructure..
        #region Infrastructure

        public const int LatencyEthernetPortIO_ms = 1000;
        /// <summary>
        /// Upper bound for the access-denied retry count in OpenEthernetPort(int, out).
        /// </summary>
        private const int MaxAttemptsAccessDenied = 10;

        /// <summary>
        /// May be null; every use goes through ?. or is passed on to EthernetPortDriverException.
        /// </summary>
        private readonly ILogger _logger;

        #endregion // Infrastructure ..

        #region Parsing state

        //Assumption - only single parallel read is allowed: - first lock mono for entire context of '_parsingRead(Binary)Data' varaible here
        //...Also any parallels read parts of the protocol must be mono thrown from here eitherway state features are broken
        private readonly object _currentReadLock = new object();

        #endregion // Parsing state..

        #region Variable

        // data read 'upon event' is extracted to single textual or binary - second transient context

        private EthernetBinaryMessage _currentRead = null;

        #endregion // Variable preset and virtual caching..
    }
}
