/*
 * Runs device discovery as a process-wide single instance. Each registered IConnectDevices manager
 * gets a scan cycle and a connect cycle added to one DmWorkflowCycles. Device events from the
 * managers set the USB tracker's NeedProcessDevices flag, and the tracker's change event turns
 * continuous workflow runs on or off through UpdateView. A small state machine guarded by
 * _lockState records whether the workflow is started, and Initialize must succeed, which requires
 * DmCommon.IsInitialized, before cycles run. Dispose closes all devices, unregisters and disposes
 * the managers, disposes the workflow and frees the single-instance slot. Trace output is written
 * on thread-pool tasks.
 */
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Helpers;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.SharedUtils.RunTask;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Thorlabs.ManagedDevice.Workflow
{
    /// <summary>
    /// Startup helper that uses DmWorkflowCycles
    /// </summary>
    public sealed class StartupHelperWithCycles : IStartupHelper, IDisposable
    {
        /// <summary>
        /// Created means not started or stopped; Initializing marks a start or stop in progress;
        /// Running means a workflow run is due; Idle means started with no run pending.
        /// </summary>
        private enum States
        {
            Created,
            Initializing,
            Running,
            Idle
        }

        /// <summary>
        /// Read without a lock by IsInitialized; Initialize, Stop and the workflow callbacks change
        /// it under _lockState.
        /// </summary>
        private States _state = States.Created;

        /// <summary>
        /// Process-wide owner of the single allowed instance, holding the identity hash of the
        /// owning object, or zero when free. It is reset by a successful dispose or a failed
        /// construction, so a failed dispose keeps blocking new instances.
        /// </summary>
        private static int s_singleInstanceReference = DefaultSingleInstanceReference;
        private static readonly object s_lockSingleReference = new object();
        /// <summary>
        /// Value meaning no instance holds the slot.
        /// </summary>
        private const int DefaultSingleInstanceReference = 0;

        /// <summary>
        /// Workflow engine that runs the registered TaskCycles; its events are wired once in the
        /// constructor.
        /// </summary>
        private readonly DmWorkflowCycles _workflowCycles;

        /// <summary>
        /// Backing field of TrackUSB; assign through the property so the UpdateView subscription
        /// moves with it.
        /// </summary>
        private ITrackUSBEvents _trackUSB;
        private readonly ILogger _logger;

        /// <summary>
        /// Polling interval used by RunDeviceDiscoveryWorkflowAsync to check whether the workflow
        /// is still running.
        /// </summary>
        private const int LatencyWorkflowCheckMs = 100;

        /// <summary>
        /// Uses the identity hash, not an overridable GetHashCode, as the id, and does the
        /// check-and-set under one lock so two racing constructors cannot both claim the slot. On
        /// failure the slot is left untouched, but id is still returned for the error message.
        /// </summary>
        private bool RegisterSingleInstanceReference(out int id)
        {
            var result = false;

            id = RuntimeHelpers.GetHashCode(this);
            lock (s_lockSingleReference)
            {
                result = (s_singleInstanceReference == DefaultSingleInstanceReference);
                if (result)
                {
                    s_singleInstanceReference = id;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a copy taken under _registerLock, so callers can enumerate it while managers are
        /// registered or removed.
        /// </summary>
        public IReadOnlyCollection<IConnectDevices> RegisteredManagers
        {
            get
            {
                var lst = new List<IConnectDevices>();
                lock (_registerLock)
                {
                    lst.AddRange(_managedCallbacks.Keys.ToList());
                }

                return lst;
            }
        }

        /// <summary>
        /// Initializing counts as not initialized, including while Stop is in progress.
        /// </summary>
        public bool IsInitialized =>
            _state == States.Running
            ||
            _state == States.Idle;

        public ITrackUSBEvents TrackUSB
        {
            get => _trackUSB;
            set
            {
                // Reassigning the same tracker does nothing, which avoids subscribing UpdateView
                // twice; a real swap detaches the old tracker first so it no longer drives this
                // workflow.
                if (!ReferenceEquals(_trackUSB, value))
                {
                    if (_trackUSB != null)
                    {
                        _trackUSB.NeedProcessDevicesChanged -= UpdateView;
                    }
                    
                    _trackUSB = value;
                    
                    if (_trackUSB != null)
                    {
                        _trackUSB.NeedProcessDevicesChanged += UpdateView;
                    }
                }
            }
        }

        public StartupHelperWithCycles(ILogger logger = null) : this(null, null, logger) { }

        public StartupHelperWithCycles(IEnumerable<IConnectDevices> managers, ILogger logger = null) : this(managers, null, logger) { }

        private readonly object _lockState = new object();
        private readonly object _registerLock = new object();

        /// <summary>
        /// Keyed by manager; holds the scan cycle in Item1 and the connect cycle in Item2. Presence
        /// of a key means the manager is registered. Guarded by _registerLock.
        /// </summary>
        private readonly Dictionary<IConnectDevices, Tuple<TaskCycle, TaskCycle>> _managedCallbacks = new Dictionary<IConnectDevices, Tuple<TaskCycle, TaskCycle>>();

        /// <summary>
        /// Throws if another instance is alive. The single-instance slot is claimed before anything
        /// else and is released again if a manager registration throws.
        /// </summary>
        public StartupHelperWithCycles(IEnumerable<IConnectDevices> managers,
                                       ITrackUSBEvents trackUSB,
                                       ILogger logger = null)
        {
            // Assigned before the single-instance check so that a rejection can be traced through
            // it.
            _logger = logger;

            if (!RegisterSingleInstanceReference(out int id))
            {
                var msg = $"Cannot create anoter instance of Startup Helper for object ID '{id}' - another object already exists under ID '{s_singleInstanceReference}'";
                TraceInfoLog("Cannot intantiate Device Manager Workflow", msg);
                throw new TracedDeviceException(_logger, msg);
            }
            else
            {
                TraceInfoLog("Device Manager Workflow instantiated", 
                             $"Reference object ID '{id}'");
            }

            // Going through the property subscribes UpdateView to the tracker's change event.
            TrackUSB = trackUSB;
            _workflowCycles = new DmWorkflowCycles(logger);

            // The workflow's continue request is fed back into the tracker flag, and each finished
            // run updates Running or Idle.
            _workflowCycles.ContinueWorkflowAfterCurrentRun += ChangeNeedProcessDevices;
            _workflowCycles.WorkflowRunFinished += WorkflowCyclesRunFinished;
            
            // A null manager list is allowed; managers can be registered later.
            if (managers == null) { return; }
            try
            {
                foreach (var manager in managers)
                {
                    RegisterConnectionManager(manager);
                }
            }
            catch
            {
                // Frees the slot so a new instance can be created after a manager registration
                // failed.
                lock (s_lockSingleReference)
                {
                    s_singleInstanceReference = DefaultSingleInstanceReference;
                }
                throw;
            }
        }

        /// <summary>
        /// Only the caller that finds Created starts the workflow. A caller that finds any other
        /// state, Initializing included, skips the start, enables continuous runs and returns true.
        /// It returns false when DmCommon is not initialized or Start throws.
        /// </summary>
        public bool Initialize()
        {
            bool needToBeStarted = false;
            lock (_lockState)
            {
                if (_state == States.Created)
                {
                    needToBeStarted = true;
                    _state = States.Initializing;
                }
            }

            if (needToBeStarted)
            {
                var startedSuccess = false;
                try
                {
                    if (DmCommon.IsInitialized)
                    {
                        _workflowCycles.Start();
                        startedSuccess = true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Also runs on both early false returns, putting the state back to Created so
                    // a later Initialize can retry.
                    lock (_lockState)
                    {
                        _state = (startedSuccess
                            ? States.Running
                            : States.Created);
                    }
                }
            }

            // Runs on every successful call, also when the workflow was already Running or Idle.
            _workflowCycles.ExternalControlOfContinuousRuns(true);

            return true;
        }

        /// <summary>
        /// From Created there is nothing to stop. Otherwise the state is Initializing while the
        /// workflow stops, then Created on success. If Stop throws it stays Initializing, and
        /// Initialize will not restart the workflow from there. The method returns true in every
        /// case.
        /// </summary>
        public bool Stop()
        {
            var stoped = false;
            lock (_lockState)
            {
                if (_state == States.Created)
                {
                    stoped = true;
                }
                else
                {
                    _state = States.Initializing;
                }
            }

            if (stoped)
            {
                return stoped;
            }

            try
            {
                _workflowCycles.Stop();
                stoped = true;
            }
            catch
            {
                stoped = false;
            }
            finally
            {
                lock (_lockState)
                {
                    _state = (stoped
                        ? States.Created
                        : States.Initializing);
                }
            }

            return true;
        }

        /// <summary>
        /// The task from Task.Run is returned only if it has already completed at the check;
        /// otherwise an already completed task is returned, so awaiting it does not wait for
        /// Initialize.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            var task = Task.Run(Initialize, cancellationToken);
            return (task.IsCompleted ? task : Task.CompletedTask);
        }

        /// <summary>
        /// Same pattern as StartAsync: awaiting the result does not wait for Stop to finish.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            var task = Task.Run(Stop, cancellationToken);
            return (task.IsCompleted ? task : Task.CompletedTask);
        }

        /// <summary>
        /// Returns false for null or an already registered manager, and throws when the name is
        /// empty. Otherwise it returns true if the workflow accepted at least one of the two
        /// cycles, and it ends by requesting a device processing pass.
        /// </summary>
        public bool RegisterConnectionManager(IConnectDevices manager)
        {
            var ret = false;
            if (manager == null)
            {
                return ret;
            }

            var mgrName = manager.Name;
            var mgrDescr = manager.Description;

            if (string.IsNullOrEmpty(mgrName))
            {
                throw new TracedDeviceException(_logger, $"Cannot register Connection Manager with empty name{(string.IsNullOrEmpty(mgrDescr) ? "." : ": " + mgrDescr)}");
            }

            lock (_registerLock)
            {
                if (_managedCallbacks.ContainsKey(manager))
                {
                    return ret;
                }
            }

            // Make a cyclic task for scanning for new resources
            var cycleScan = new TaskCycle(true, () => Task.Run(() => manager.TickTimerScanResources()), mgrName, $"Discovering items from {mgrDescr}");
            // The synchronous scan tick is wrapped in Task.Run, while the connect tick is awaited
            // directly. Both cycles use the manager name and description as labels.
            var cycleConnect = new TaskCycle(true, async () => await manager.TickTimerConnectResourcesAsync(), mgrName, $"Async Open|Close of items from {mgrDescr}");

            lock (_registerLock)
            {
                _managedCallbacks.Add(manager, new Tuple<TaskCycle, TaskCycle>(cycleScan, cycleConnect));
            }

            TraceInfoLog($"Registered Connection Manager: {mgrName}", mgrDescr);

            // Attach, detach, open and close events each mark the device list for processing;
            // DeviceChanged is only traced.
            manager.DeviceAttached += ChangeNeedProcessAfterSingleDevice;

            manager.DeviceDetached += ChangeNeedProcessAfterSingleDevice;

            manager.DeviceOpen += ChangeNeedProcessAfterSingleDevice;

            manager.DeviceClosed += ChangeNeedProcessAfterSingleDevice;

            manager.DeviceChanged += TraceSingleDeviceChange;

            ret |= _workflowCycles.AddTask(cycleScan);
            ret |= _workflowCycles.AddTask(cycleConnect);

            // Requests a pass so the new manager is scanned; with no tracker set this does
            // nothing.
            ChangeNeedProcessDevices(this, true);

            return ret;
        }

        public bool UnRegisterConnectionManager(IConnectDevices manager)
        {
            var ret = false;
            if (manager == null)
            {
                return ret;
            }

            var mgrName = manager.Name;
            var mgrDescr = manager.Description;

            if (string.IsNullOrEmpty(mgrName))
            {
                throw new TracedDeviceException(_logger, $"Cannot register Connection Manager with empty name{(string.IsNullOrEmpty(mgrDescr) ? "." : ": " + mgrDescr)}");
            }

            manager.DeviceAttached -= ChangeNeedProcessAfterSingleDevice;

            manager.DeviceDetached -= ChangeNeedProcessAfterSingleDevice;

            Tuple<TaskCycle, TaskCycle> cycleRegistered = null;
            lock (_registerLock)
            {
                // An unknown manager returns false, after its attach and detach handlers have
                // already been removed above.
                if (!_managedCallbacks.TryGetValue(manager, out cycleRegistered))
                {
                    return ret;
                }
            }

            ret |= _workflowCycles.RemoveTask(cycleRegistered.Item1);
            ret |= _workflowCycles.RemoveTask(cycleRegistered.Item2);

            // The entry is dropped only if the workflow removed at least one cycle; otherwise
            // RegisteredManagers still lists the manager.
            if (ret)
            {
                lock (_registerLock)
                {
                    _managedCallbacks.Remove(manager);
                }
            }

            ChangeNeedProcessDevices(this, true);

            return ret;
        }

        /// <summary>
        /// Starts the workflow, then checks every 100 ms until the workflow stops running or
        /// cancellation is seen. Cancellation during the delay throws, which is caught and yields
        /// false. The finally block syncs the state with IsRunning unless the helper is back in
        /// Created.
        /// </summary>
        public async Task<bool> RunDeviceDiscoveryWorkflowAsync(CancellationToken cancellationToken)
        {
            try
            {
                var ok = Initialize();
                if (!ok)
                {
                    return false;
                }

                var endCheckWorkflow = false;
                var runned = false;
                do
                {
                    await Task.Delay(LatencyWorkflowCheckMs, cancellationToken).ConfigureAwait(false);

                    var cancelled = cancellationToken.IsCancellationRequested;
                    runned = _workflowCycles.IsRunning;

                    endCheckWorkflow = cancelled || !runned;
                } while (!endCheckWorkflow);

                // True only if the workflow had stopped at the last check; if cancellation was
                // seen while it still ran, e.g. cancelled true and IsRunning true, the result is
                // false.
                return !runned;
            }
            catch
            {
                return false;
            }
            finally
            {
                lock (_lockState)
                {
                    if (_state != States.Created)
                    {
                        _state = (_workflowCycles.IsRunning
                            ? States.Running
                            : States.Idle);
                    }
                }
            }
        }

        #region private control methods

        /// <summary>
        /// A tracker flag change turns continuous runs on or off. The state then mirrors the flag
        /// unless it is Created, so a stopped helper is never marked Running; Initializing is
        /// overwritten.
        /// </summary>
        private void UpdateView(object sender, bool needProcessDevices)
        {
            _workflowCycles.ExternalControlOfContinuousRuns(needProcessDevices);

            lock (_lockState)
            {
                if (_state != States.Created)
                {
                    _state = (needProcessDevices
                        ? States.Running
                        : States.Idle);
                }
            }
        }

        /// <summary>
        /// Called by the workflow's continue event and after registration changes; with no tracker
        /// the request is dropped.
        /// </summary>
        private void ChangeNeedProcessDevices(object sender, bool state)
        {
            if (_trackUSB != null)
            {
                _trackUSB.NeedProcessDevices = state;
            }
        }

        /// <summary>
        /// When no further run is due the helper becomes Idle, and at Trace level the current
        /// device hierarchy is logged on a thread-pool task.
        /// </summary>
        private void WorkflowCyclesRunFinished(object sender, bool nextDue)
        {
            lock (_lockState)
            {
                if (_state != States.Created)
                {
                    _state = (nextDue
                        ? States.Running
                        : States.Idle);
                }
            }

            if (!nextDue)
            {
                Task.Run(() =>
                {
                    if ((_logger != null) && _logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Trace))
                    {
                        _logger?.LogTrace($"Finished Connection Manager Workflow");

                        // Built from a RegisteredManagers snapshot, so registration changes during
                        // logging do not affect the enumeration.
                        var deviceHierarchyLst = ConnectDevicesHelpers.BuildConnectedDevicesHierarchy(this.RegisteredManagers);
                        if (deviceHierarchyLst.Any())
                        {
                            // Null entries are printed as "None", one device per line.
                            var bfAllDevsString = string.Join("\n", deviceHierarchyLst.Select(dev => dev?.ToString() ?? "None")) ?? "None";

                            _logger?.LogTrace("Detected Devices: \n" + bfAllDevsString);
                        }
                        else
                        {
                            _logger?.LogTrace("No Devices found");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The sender and the device id are ignored; any single-device event simply sets the flag.
        /// </summary>
        private void ChangeNeedProcessAfterSingleDevice(object manager, string deviceId)
        {
            if (_trackUSB != null)
            {
                _trackUSB.NeedProcessDevices = true;
            }
        }

        /// <summary>
        /// Writes at Trace level on a thread-pool task, so the caller does not block, and entries
        /// from separate calls may appear out of order.
        /// </summary>
        private void TraceInfoLog(string header, string desc)
        {
            Task.Run(() =>
            {
                _logger?.LogTrace(TracedDeviceException.CombineHeaderWithMessage(header, desc));
            });
        }

        /// <summary>
        /// Ignores sources that are not IConnectDevices. Any exception is swallowed, so a tracing
        /// failure never reaches the manager that raised the event.
        /// </summary>
        private void TraceSingleDeviceChange(object source, DeviceConnectionStatusEventArgs status)
        {
            if (_logger == null || status == null) { return; }

            try
            {
                if (source is IConnectDevices manager)
                {
                    var devId = status.Id;
                    var devConfig = status.Config;

                    var mgrName = manager?.Name ?? "unknown";
                    var mgrDescr = manager?.Description ?? "empty";
                    string header;
                    // The "unknown" and "empty" substitutes apply only to null, so this generic
                    // header appears only when the name or description is an empty string.
                    if (string.IsNullOrEmpty(mgrName) || string.IsNullOrEmpty(mgrDescr))
                    {
                        header = "Device Manager Event";
                    }
                    else
                    {
                        header = $"Device Change event from: {mgrDescr} ({mgrName})";
                    }

                    if (!string.IsNullOrEmpty(devId))
                    {
                        // E.g. description "USB", name "M1", id "42" gives "Device Change event
                        // from: USB (M1)" followed by a line "from DeviceID: 42".
                        header = $"{header}\r\nfrom DeviceID: {devId}";
                    }

                    string message;
                    if (devConfig == null)
                    {
                        message = string.Empty;
                    }
                    else
                    {
                        var devType = devConfig.DeviceType ?? "Device";
                        var attached = devConfig.IsAttached;
                        var open = devConfig.IsOpen;

                        message = $"{devType} is Attached: {attached} and Open: {open}";
                    }
                    Task.Run(() =>
                        {
                            _logger.LogTrace(TracedDeviceException.CombineHeaderWithMessage(header, message));
                        }
                    );
                }
            }
            catch (Exception) { }
        }

        #endregion private control methods

        #region IDispose

        /// <summary>
        /// Three states: false means live, null means a dispose is in progress, and true means
        /// disposed. A failed dispose sets it back to false so a later Dispose can retry.
        /// </summary>
        private bool? _disposed = false;
        private readonly object _disposeLock = new object();
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool bDisposing)
        {
            if (!bDisposing) { return; }

            var result = false;
            lock (_disposeLock)
            {
                // Repeated or concurrent calls return at once while a dispose is running or after
                // it has succeeded.
                if (_disposed == null || (_disposed == true))
                {
                    // nothing to dispose
                    return;
                }

                _disposed = null;
            }

            try
            {
                List<IConnectDevices> registered = new List<IConnectDevices>();
                lock (this._registerLock)
                {
                    registered.AddRange(_managedCallbacks.Keys.ToList());
                }
                // Runs the close on the thread pool and blocks until every device has been tried;
                // the result does not stop the rest of the dispose.
                var allDevsClosed = Task.Run(() => CloseManagedDevicesAsync(registered)).Result;
                using (var mre = new ManualResetEvent(false))
                {
                    foreach (var manager in registered)
                    {
                        // Unregistering first removes the manager's cycles from the workflow
                        // before the manager itself is disposed.
                        this.UnRegisterConnectionManager(manager);

                        manager.Dispose();
                    }
                }

                _workflowCycles.Dispose();

                lock (s_lockSingleReference)
                {
                    s_singleInstanceReference = DefaultSingleInstanceReference;
                }

                // Puts the helper back in Created, so IsInitialized reports false.
                this._state = States.Created;

                result = true;
            }
            catch (Exception) // NOSONAR
            {
                result = false;
            }
            finally
            {
                lock (_disposeLock)
                {
                    _disposed = result;
                }
            }
        }

        /// <summary>
        /// Closes every device in the hierarchy one after another; a false result or an exception
        /// from one device does not stop the others. It returns true for null or empty input, and
        /// otherwise only if every close returned true.
        /// </summary>
        private async Task<bool> CloseManagedDevicesAsync(IEnumerable<IConnectDevices> allDms)
        {
            var result = true;
            if ((allDms == null) || (!allDms.Any())) { return result; }

            var hierarchy = ConnectDevicesHelpers.BuildConnectedDevicesHierarchy(allDms);
            if (!hierarchy.Any()) { return result; }

            foreach (var dmHierarchy in hierarchy)
            {
                // Null hierarchy entries and entries without a device are skipped.
                var dev = dmHierarchy?.Device;
                if (dev != null)
                {
                    try
                    {
                        result &= await dev.CloseAsync();
                    }
                    catch (Exception)
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        #endregion IDispose
    }
}
