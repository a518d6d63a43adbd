/*
 * Runs device discovery and connection for a set of registered connection managers on one shared
 * DmWorkflow. Each manager contributes two TaskCycle jobs, one scanning for resources and one
 * opening or closing them, and the pair is kept in a dictionary so it can be removed again. Device
 * events from managers, the workflow's end-of-run signal and the optional USB tracker all feed one
 * flag, NeedProcessDevices on TrackUSB, and TrackUSB's change event switches the workflow's
 * continuous mode. Initialize must start the workflow before the scheduled jobs run, and Dispose
 * stops it, unregisters any remaining managers and disposes them.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.Trace;
using Thorlabs.SharedUtils.RunTask;
using System;
using System.Threading;

namespace Thorlabs.ManagedDevice.Workflow
{
    ///<inheritdoc cref="IStartupHelper"/>
    public sealed class StartupHelper : IStartupHelper, IDisposable
    {
        /// <summary>
        /// Single workflow shared by every registered manager; created once in the constructor, so
        /// it is never null afterwards.
        /// </summary>
        private readonly DmWorkflow _workflow;
        private ITrackUSBEvents _trackUSB;
        private readonly ILogger _logger;
        private readonly object _registerLock = new();
        /// <summary>
        /// Maps each registered manager to its (discovery, connect) TaskCycle pair, Item1 being
        /// discovery and Item2 connect; all reads and writes in registration go through
        /// _registerLock.
        /// </summary>
        private readonly Dictionary<IConnectDevices, Tuple<TaskCycle, TaskCycle>> _managedCallbacks = new();
        /// <summary>
        /// Polling interval, in milliseconds, used by RunDeviceDiscoveryWorkflowAsync to check
        /// whether the workflow is still running.
        /// </summary>
        private const int LatencyWorkflowCheck_ms = 100;

        /// <inheritdoc/>
        public IReadOnlyCollection<IConnectDevices> RegisteredManagers => _managedCallbacks.Keys;

        ///<inheritdoc/>
        public bool IsInitialized => _workflow.IsRunning;

        ///<inheritdoc/>
        public ITrackUSBEvents TrackUSB
        {
            get => _trackUSB;
            set
            {
                // The equality check keeps a reassignment of the same tracker from subscribing
                // UpdateView twice; the old tracker is detached first so only the current one
                // drives continuous mode.
                if (_trackUSB != value)
                {
                    if (_trackUSB != null)
                        _trackUSB.NeedProcessDevicesChanged -= UpdateView;

                    _trackUSB = value;

                    if (_trackUSB != null)
                        _trackUSB.NeedProcessDevicesChanged += UpdateView;
                }
            }
        }

        ///<inheritdoc cref="StartupHelper(IEnumerable{IConnectDevices}, ITrackUSBEvents, ILogger)"/>
        public StartupHelper(ILogger logger) : this(null, null, logger) { }

        ///<inheritdoc cref="StartupHelper(IEnumerable{IConnectDevices}, ITrackUSBEvents, ILogger)"/>
        public StartupHelper(IEnumerable<IConnectDevices> managers, ILogger logger) : this(managers, null, logger) { }

        ///<summary>Constructor for StartupHelper to process hotplug (connecting/disconnecting) devices.</summary>
        ///<param name="managers">The device managers this instance will manage.</param>
        ///<param name="trackUSB">A <see cref="ITrackUSBEvents"/> object to track USB events.</param>
        ///<param name="logger">The <see cref="ILogger"/> to use for logging.</param>
        public StartupHelper(IEnumerable<IConnectDevices> managers, ITrackUSBEvents trackUSB, ILogger logger)
        {
            _logger = logger;
            // Assigned through the property so UpdateView is subscribed to the tracker's events.
            TrackUSB = trackUSB;
            _workflow = new DmWorkflow(_logger);
            // When a workflow run finishes, its continue-or-not result is written to the tracker's
            // NeedProcessDevices flag.
            _workflow.ContinueWorkflowAfterCurrentRun += ChangeNeedProcessDevices;
            // A null or empty manager list leaves the helper with no managers; more can be added
            // later with RegisterConnectionManager.
            if (managers == null || !managers.Any())
                return;

            foreach (IConnectDevices manager in managers)
            {
                RegisterConnectionManager(manager);
            }
        }

        ///<inheritdoc/>
        public bool Initialize()
        {
            try
            {
                // Any exception from starting or switching on continuous mode is swallowed and
                // reported as false.
                _workflow.Start();
                _workflow.UpdateWorkflowContinuousMode(true);
                return true;
            }
            catch
            {
                return false;
            }
        }

        ///<inheritdoc/>
        public bool Stop()
        {
            // Stopping a workflow that is not running counts as success.
            if (!IsInitialized)
                return true;

            try
            {
                _workflow.Stop();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <inheritdoc />
        public Task StartAsync(CancellationToken cancellationToken)
        {
            var asyncResult = Task.Run(() => Initialize(), cancellationToken);
            // Returns the Initialize task only if it had already finished at this check; otherwise
            // the caller gets a completed task and startup carries on in the background.
            if (asyncResult.IsCompleted)
                return asyncResult;
            return Task.CompletedTask;
        }

        /// <inheritdoc />
        public Task StopAsync(CancellationToken cancellationToken)
        {
            var asyncResult = Task.Run(() => Stop(), cancellationToken);
            if (asyncResult.IsCompleted)
                return asyncResult;
            return Task.CompletedTask;
        }

        ///<inheritdoc/>
        public bool RegisterConnectionManager(IConnectDevices manager)
        {
            bool wasAdded = false;
            // A null manager is ignored and reported as not added, while a manager with an empty
            // name throws.
            if (manager == null)
                return wasAdded;

            string name = manager.Name;
            string desc = manager.Description;
            if (string.IsNullOrEmpty(name))
                throw new TracedDeviceException(_logger,
                    "Cannot register Connection Manager with empty name" +
                    (string.IsNullOrEmpty(desc) ? "." : ": " + desc));
            TaskCycle taskDiscovery, taskConnect;
            lock (_registerLock)
            {
                // An already registered manager returns false without creating new tasks or
                // subscribing its events again.
                if (_managedCallbacks.ContainsKey(manager))
                    return wasAdded;
            }

            // The discovery scan is synchronous in the manager, so it is wrapped in Task.Run to
            // give TaskCycle an awaitable job.
            taskDiscovery = new TaskCycle(true, () => Task.Run(() => { manager.TickTimerScanResources(); }), name, "Discovering items from " + desc);
            taskConnect = new TaskCycle(true, async () => await manager.TickTimerConnectResourcesAsync(), name, "Async Open|Close of items from " + desc);
            lock (_registerLock)
                _managedCallbacks.Add(manager, new Tuple<TaskCycle, TaskCycle>(taskDiscovery, taskConnect));
            TraceConnectionManagerAdd(name, desc);
            manager.DeviceAttached += ChangeNeedProcessAfterSingleDevice;
            manager.DeviceDetached += ChangeNeedProcessAfterSingleDevice;
            manager.DeviceOpen += ChangeNeedProcessAfterSingleDevice;
            manager.DeviceClosed += ChangeNeedProcessAfterSingleDevice;
            manager.DeviceChanged += TraceSingleDeviceChange;
            // The result is true if the workflow accepted at least one of the two tasks.
            wasAdded |= _workflow.AddTaskDeviceManager(taskDiscovery);
            wasAdded |= _workflow.AddTaskDeviceManager(taskConnect);
            // Raises the need-to-process flag so the new manager's tasks are run without waiting
            // for a USB event.
            ChangeNeedProcessDevices(this, true);
            return wasAdded;
        }

        ///<inheritdoc/>
        public bool UnRegisterConnectionManager(IConnectDevices manager)
        {
            bool removed = false;
            if (manager == null)
                return removed;

            string name = manager.Name;
            string desc = manager.Description;
            if (string.IsNullOrEmpty(name))
                throw new TracedDeviceException(_logger,
                    "Cannot register Connection Manager with empty name" + (string.IsNullOrEmpty(desc) ? "." : ": " + desc));
            // Handlers are detached before the lookup, so a manager that was never registered
            // simply has nothing removed.
            manager.DeviceAttached -= ChangeNeedProcessAfterSingleDevice;
            manager.DeviceDetached -= ChangeNeedProcessAfterSingleDevice;
            manager.DeviceOpen -= ChangeNeedProcessAfterSingleDevice;
            manager.DeviceClosed -= ChangeNeedProcessAfterSingleDevice;
            manager.DeviceChanged -= TraceSingleDeviceChange;
            Tuple<TaskCycle, TaskCycle> managerTasks = null;
            lock (_registerLock)
            {
                if (!_managedCallbacks.TryGetValue(manager, out managerTasks))
                    return removed;
            }

            removed |= _workflow.RemoveTaskDeviceManager(managerTasks.Item1);
            removed |= _workflow.RemoveTaskDeviceManager(managerTasks.Item2);
            // The dictionary entry is dropped only when the workflow removed at least one task;
            // otherwise the manager stays listed in RegisteredManagers.
            if (removed)
                lock (_registerLock)
                    _managedCallbacks.Remove(manager);
            ChangeNeedProcessDevices(this, true);
            return removed;
        }

        /// <inheritdoc/>
        public async Task<bool> RunDeviceDiscoveryWorkflowAsync(CancellationToken cancellationToken)
        {
            bool isRunning = true;
            bool hasStopped = false;
            try
            {
                _workflow.UpdateWorkflowContinuousMode(isRunning);
                do
                {
                    // Task.Delay throws once the token is cancelled; the catch below turns that
                    // into a normal exit.
                    await Task.Delay(LatencyWorkflowCheck_ms, cancellationToken).ConfigureAwait(false);
                    bool isCancelRequested = cancellationToken.IsCancellationRequested;
                    isRunning = _workflow.WorkflowIsRunning;
                    // Ends the loop on cancellation or when the workflow reports it has stopped by
                    // itself.
                    hasStopped = isCancelRequested || !isRunning;
                } while (!hasStopped);
            }
            catch
            {
                // ignored
            }
            // True only when the last poll saw the workflow stopped; for example, a cancel during
            // the first 100 ms delay leaves isRunning at its initial true and returns false.
            return !isRunning;
        }

        /// <summary>
        /// Tracker callback: true switches the workflow into continuous mode, false switches it
        /// off.
        /// </summary>
        private void UpdateView(object sender, bool needProcessDevices)
        {
            _workflow.UpdateWorkflowContinuousMode(needProcessDevices);
        }

        /// <summary>
        /// Without a tracker, the workflow's end-of-run result and registration changes have no
        /// effect on continuous mode.
        /// </summary>
        private void ChangeNeedProcessDevices(object sender, bool state)
        {
            if (TrackUSB != null)
                TrackUSB.NeedProcessDevices = state;
        }

        /// <summary>
        /// Any attach, detach, open or close from a manager marks devices as needing processing,
        /// whatever the device id.
        /// </summary>
        private void ChangeNeedProcessAfterSingleDevice(object manager, string deviceId)
        {
            if (TrackUSB != null)
                TrackUSB.NeedProcessDevices = true;
        }

        private void TraceConnectionManagerAdd(string name, string desc)
        {
            if (_logger == null)
                return;
            // Logged on the thread pool so registration does not wait on the logger.
            Task.Run(() => _logger?.LogTrace(TracedDeviceException.CombineHeaderWithMessage($"Registered Connection Manager: '{ name }'", desc)));
        }

        private void TraceSingleDeviceChange(object source, DeviceConnectionStatusEventArgs status)
        {
            if (_logger == null || status == null)
                return;
            try
            {
                // Events from senders that are not IConnectDevices are ignored.
                if (source is IConnectDevices manager)
                {
                    string deviceId = status.Id;
                    string mgrName = manager?.Name ?? "unknown";
                    string mgrDesc = manager?.Description ?? "empty";
                    string header;
                    string message;
                    // An empty name or description falls back to a generic header; e.g.
                    // description "Serial" and name "S1" with device id "X" give "Device Change
                    // event from: Serial (S1)" followed by a line "from DeviceID: X".
                    if (string.IsNullOrEmpty(mgrName) || string.IsNullOrEmpty(mgrDesc))
                        header = "Device Manager Event";
                    else
                        header = $"Device Change event from: {mgrDesc} ({mgrName})";
                    if (!string.IsNullOrEmpty(deviceId))
                        header = $"{header}\r\nfrom DeviceID: {deviceId}";

                    var deviceStatus = status.Config;
                    if (deviceStatus == null)
                        message = string.Empty;
                    else
                        message = $"{deviceStatus.DeviceType ?? "Device"} is Attached: {deviceStatus.IsAttached} and Open: {deviceStatus.IsOpen}";
                    // Any exception while building the message is swallowed so a logging problem
                    // never reaches the manager raising the event.
                    Task.Run(() => _logger?.LogInformation(TracedDeviceException.CombineHeaderWithMessage(header, message)));
                }
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        ///<inheritdoc/>
        ///<remarks>Stops the workflow and disposes the registered connection managers.</remarks>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private readonly object _disposeLock = new object();
        /// <summary>
        /// Three states: false means live, null means disposal is in progress, and true means
        /// disposed.
        /// </summary>
        private bool? _disposed = false;
        private void Dispose(bool bDisposing)
        {
            if (!bDisposing) return;
            bool newState = false;
            lock (_disposeLock)
            {
                // Returns if another call is disposing or already finished, so the teardown runs
                // only once at a time.
                if (!_disposed.HasValue || _disposed.Value)
                    return;

                _disposed = null;
            }
            try
            {
                Stop();
                using (ManualResetEvent mreEvent = new ManualResetEvent(false))
                {
                    // in case the _managedCallbacks was not emptied with UnRegisterConnectionManager
                    // unregister and dispose the remaining managers
                    foreach (IConnectDevices mgr in _managedCallbacks.Keys.ToList())
                    {
                        // UnRegisterConnectionManager removes entries from _managedCallbacks,
                        // which is why the loop walks a ToList copy of the keys; each manager is
                        // then disposed here as owned by this helper.
                        UnRegisterConnectionManager(mgr);
                        mgr.Dispose();
                    }
                }
                newState = true;
            }
            catch (Exception)
            {
                newState = false;
            }
            finally
            {
                // A failed teardown resets the state to false so a later Dispose call can try
                // again.
                lock (_disposeLock)
                    _disposed = newState;
            }
        }
    }
}
