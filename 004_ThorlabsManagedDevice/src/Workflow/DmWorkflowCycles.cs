/*
 * Runs a list of TaskCycle items one after another in repeated workflow runs, driven by one
 * auto-reset timer whose Elapsed event feeds two handlers. The run handler starts a run when
 * continuous runs are armed and none is active, clearing the arm flag so only one run follows each
 * request; a control thread then waits until the run ends or is terminated and raises
 * WorkflowRunFinished. The task handler, while a run is active, starts the next task on its own
 * control thread, polls its result on later ticks and ends the run after the last task. Start arms
 * the first run; Stop and Dispose set termination events that release waiting threads.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Timers;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using Thorlabs.SharedUtils.RunTask;
using Thorlabs.SharedUtils.SyncContext;
using Thorlabs.ManagedDevice.Trace;
using TLogger = Thorlabs.SharedUtils.TraceLog.ILogger;
using Timer = System.Timers.Timer;

namespace Thorlabs.ManagedDevice.Workflow
{
    public sealed class DmWorkflowCycles : IDisposable
    {
        /// <summary>
        /// Upper bound for the timer interval; a requested latency above it is lowered to it.
        /// </summary>
        public const int MaxLatencyItemTick_ms = 10;
        /// <summary>
        /// Per-task limit after which TaskCheckTimeoutAsync throws a TimeoutException: 180000 ms is
        /// three minutes.
        /// </summary>
        private const int TimeoutSingleTask_ms = 180000;
        private const string EmptyTaskName = "Empty Task Name";

        /// <summary>
        /// Guards _tasksWorkflow, _currentTimerTick and _tickTask, which the timer handlers, the
        /// task control thread and AddTask or RemoveTask touch from different threads.
        /// </summary>
        private readonly object _lockTasksList = new object();
        private readonly int _latencyItemTick_ms;

        /// <summary>
        /// Guards _continuousRuns and _isRunning together so a run-finished notice and an arm
        /// request see a consistent pair.
        /// </summary>
        private readonly object _lockState = new object();
        /// <summary>
        /// Arm flag: while true, the next run tick starts a new run and clears the flag again.
        /// </summary>
        private bool _continuousRuns = true;
        public bool ContinuousRuns { get { return _continuousRuns; } }

        /// <summary>
        /// Raised whenever continuous runs are armed and lowered only when a run finishes with no
        /// further run armed.
        /// </summary>
        private bool _isRunning;
        public bool IsRunning { get { return _isRunning; } }
        /// <summary>
        /// Static, so run numbers in thread names keep counting across every instance; the first
        /// run gets number 0.
        /// </summary>
        private static int _workflowRunNumber = -1;
        private Timer _workflowTimer;
        private readonly ILogger _logger;
        private readonly TLogger _loggerTl;

        /// <summary>
        /// Set by the task handler once the list is exhausted to end the current run; the matching
        /// terminate event is set only by Stop.
        /// </summary>
        private AutoResetEvent _workflowRunResetEvent = new AutoResetEvent(false);
        private AutoResetEvent _workflowRunTerminateEvent = new AutoResetEvent(false);
        /// <summary>
        /// True from the run tick that starts a run until its control thread has queued the
        /// WorkflowRunFinished notice.
        /// </summary>
        private bool _workflowIsRunning = false;
        private Thread _workflowRunControlThread;

        private AutoResetEvent _workflowCycleResetEvent = new AutoResetEvent(false);
        private AutoResetEvent _workflowCycleTerminateEvent = new AutoResetEvent(false);
        /// <summary>
        /// True while a task is being started or polled, so the task handler checks results instead
        /// of picking the next task.
        /// </summary>
        private bool _workflowCycleIsActive = false;
        private Thread _workflowCycleControlThread;
        /// <summary>
        /// Index of the task currently in progress; -1 means the next call to ContinueToNextTask
        /// picks index 0.
        /// </summary>
        private int _currentTimerTick = -1;
        private readonly List<KeyValuePair<TaskCycle, bool>> _tasksWorkflow = new List<KeyValuePair<TaskCycle, bool>>();
        /// <summary>
        /// Wrapper around the running task, written in Workflow_StartTask and read by the task
        /// control thread and the result polling, always under _lockTasksList.
        /// </summary>
        private INotifyTaskExecution<bool> _tickTask;

        /// <summary>
        /// Device manager workflow runner, for multi device workflow like connect/disconnect
        /// </summary>
        public DmWorkflowCycles(ILogger logger)
            : this(MaxLatencyItemTick_ms, logger, null)
        {
        }

        /// <summary>
        /// Device manager workflow runner, for multi device workflow like connect/disconnect
        /// </summary>
        /// <param name="cycleLatency">Smart processing step latency for task iteration</param>
        /// <param name="logger">MS logging compatible logger</param>
        public DmWorkflowCycles(int cycleLatency, ILogger logger, ISynchronizeInvoke syncObject)
        {
            // Example: 50 is lowered to 10 and 5 stays 5; zero or less is kept as given, and
            // System.Timers.Timer rejects a non-positive interval with ArgumentException.
            if (cycleLatency > MaxLatencyItemTick_ms)
            {
                _latencyItemTick_ms = MaxLatencyItemTick_ms;
            }
            else
            {
                _latencyItemTick_ms = cycleLatency;
            }
            // A DeviceLogger contributes its file logger; any other logger, including null, leaves
            // the shared DmCommon logger in use.
            if (logger is DeviceLogger deviceLogger)
            {
                _loggerTl = deviceLogger.LoggerIntoFile;
            }
            else
            {
                _loggerTl = DmCommon.LoggerDME;
            }
            _logger = logger;
            if (syncObject == null)
            {
                // Without a caller-supplied object a DispatcherTimerElapsed is created, and the
                // timer marshals every Elapsed call through it.
                syncObject = new DispatcherTimerElapsed();
            }
            _workflowTimer = new Timer(_latencyItemTick_ms)
            {
                AutoReset = true,
                SynchronizingObject = syncObject
            };
            // Both handlers hang on the same Elapsed event and are called in subscription order,
            // so on each tick a run may be started before the task handler checks whether a run is
            // active.
            _workflowTimer.Elapsed += WorkflowRunTimer_Tick;
            _workflowTimer.Elapsed += WorkflowTaskTimer_Tick;
        }

        //############################################################
        // Control of Device Manager workflow.
        //############################################################

        /// <summary>
        /// Start the Workflow
        /// </summary>
        public void Start()
        {
            // Clears termination signals left by an earlier Stop; otherwise the first run and task
            // threads would wake and end at once.
            ResetAllWaitHandles();
            // Arms the first run and, if that changes the flag, notifies subscribers
            // asynchronously.
            InternalControlOfContinuousRuns(true);
            _workflowTimer.Start();
            TraceInfoLog("Started Device Manager Workflow", string.Format("Type: Timer based, with step latency up to {0:D} ms", _latencyItemTick_ms));
        }

        /// <summary>
        /// Stop the Workflow
        /// </summary>
        public void Stop()
        {
            // Termination is signalled first so any run or task control thread blocked in WaitAny
            // is released.
            TriggerTerminationWaitHandles();
            // Disarming means no further run starts on later ticks unless something arms the
            // workflow again.
            InternalControlOfContinuousRuns(false);
            if (_workflowTimer != null && _workflowTimer.Enabled)
            {
                _workflowTimer.Stop();
                TraceInfoLog("Stopped Device Manager Workflow");
            }
        }

        //############################################################

        public event EventHandler<bool> ContinueWorkflowAfterCurrentRun;
        private void InvokeContinueWorkflowAfterCurrentRun(bool e)
        {
            // The event is raised on the thread pool, so subscribers run after this method returns
            // and never on the timer thread.
            Task.Run(() =>
            {
                ContinueWorkflowAfterCurrentRun?.Invoke(this, e);
            });
        }
        public event EventHandler<bool> WorkflowRunFinished;

        private void InvokeWorkflowRunFinished()
        {
            // The arm flag is read under the state lock: if nothing armed another run, the
            // workflow counts as no longer running, and subscribers receive true only when another
            // run will start.
            bool nexWillBeStarted = false;
            lock (_lockState)
            {
                nexWillBeStarted = _continuousRuns;
                if (!nexWillBeStarted)
                {
                    _isRunning = false;
                }
            }
            Task.Run(() =>
            {
                WorkflowRunFinished?.Invoke(this, nexWillBeStarted);
            });
        }

        /// <summary>
        /// Get and adjust the state of continuous repeating of workflow runs.
        /// </summary>
        /// <param name="needProcessDevices">True if need start. False if need stop.</param>
        /// <returns>True if state of run is changed.</returns>
        private bool ControlOfContinuousRuns(bool needProcessDevices)
        {
            bool stateIsChanged = false;
            lock (_lockState)
            {
                // Returns true only on a real change; arming an already armed workflow returns
                // false, so nothing is logged or raised.
                if (_continuousRuns != needProcessDevices)
                {
                    _continuousRuns = needProcessDevices;
                    stateIsChanged = true;
                }
                // _isRunning is raised whenever the flag ends up true, even if unchanged, but it
                // is never lowered here.
                if (_continuousRuns)
                {
                    _isRunning = true;
                }
            }
            return stateIsChanged;
        }

        /// <summary>
        /// Get and adjust the state of continuous repeating of workflow runs.
        /// Trace log the change of state.
        /// </summary>
        /// <param name="needProcessDevices">True if need start. False if need stop.</param>
        public void ExternalControlOfContinuousRuns(bool needProcessDevices)
        {
            // Unlike the internal variant, an external request is only logged and does not raise
            // ContinueWorkflowAfterCurrentRun.
            if (ControlOfContinuousRuns(needProcessDevices))
            {
                TraceContinuousRunsChanged(needProcessDevices);
            }
        }

        /// <summary>
        /// Get and adjust the state of continuous repeating of workflow runs.
        /// Send a notification and trace log the change of state.
        /// </summary>
        /// <param name="needProcessDevices">True if need start. False if need stop.</param>
        private void InternalControlOfContinuousRuns(bool needProcessDevices)
        {
            if (ControlOfContinuousRuns(needProcessDevices))
            {
                InvokeContinueWorkflowAfterCurrentRun(needProcessDevices);
                TraceContinuousRunsChanged(needProcessDevices);
            }
        }

        //################################################
        // Workflow Timer component
        //################################################

        private string CurrentWorkflowRunName
        {
            get
            {
                // if running identify the current workflow context
                if (_workflowRunControlThread == null)
                {
                    return "Run without code number";
                }
                return _workflowRunControlThread.Name ?? "Empty name of Run";
            }
        }

        private void WorkflowRunTimer_Tick()
        {
            // One run at a time; the arm flag is cleared right away, so a later run needs a new
            // arm request from Start, ExternalControlOfContinuousRuns or a cancelled task start.
            if (_continuousRuns && !_workflowIsRunning)
            {
                _workflowIsRunning = true;
                _workflowRunNumber++;
                InternalControlOfContinuousRuns(false);
                _workflowRunControlThread = new Thread(WorkflowRun_Control)
                {
                    Name = string.Format("Device Manager Workflow Run number {0}", _workflowRunNumber)
                };
                // The run thread does no task work itself: it only waits for the task handler to
                // signal the end of the list or for Stop.
                _workflowRunControlThread.Start();
            }
        }

        private void WorkflowRunTimer_Tick(object sender, ElapsedEventArgs e)
        {
            WorkflowRunTimer_Tick();
        }

        private void WorkflowRun_Control()
        {
            // loop to listen for device events until thread termination is signaled.
            WaitHandle.WaitAny(new WaitHandle[] { _workflowRunResetEvent, _workflowRunTerminateEvent });
            // prepare reset event for next use
            _workflowRunResetEvent.Reset();
            // Its is safe to re-initialize the DMWorkflow timer, so run on thread on worker thread, if needed
            InvokeWorkflowRunFinished();
            // Cleared only after the finished notice has been queued, which lets the run handler
            // start the next armed run on a later tick.
            _workflowIsRunning = false;
        }

        //################################################
        // Workflow Task Switch cycle
        //################################################

        private string CurrentTaskName
        {
            get
            {
                // if running identify the current workflow context
                if (_workflowCycleControlThread == null)
                {
                    return "No Device Manager Task is running";
                }
                return _workflowCycleControlThread.Name ?? "Empty name of Task";
            }
        }

        private void WorkflowTaskTimer_Tick()
        {
            // Tasks advance only inside an active run; between runs these ticks do nothing.
            if (_workflowIsRunning)
            {
                // While a task is active each tick just polls it, so at most one task runs at a
                // time.
                if (_workflowCycleIsActive)
                {
                    TickTask_CheckResult();
                    return;
                }
                if (ContinueToNextTask(out TaskCycle node))
                {
                    _workflowCycleIsActive = true;
                    // A false start means the list changed under the chosen index;
                    // Workflow_StartTask has already re-armed and ended the run, so only the
                    // active flag is cleared here.
                    if (Workflow_StartTask(node, out string logHeader))
                    {
                        _workflowCycleControlThread = new Thread(WorkflowTask_Control)
                        {
                            Name = string.Format("Device Manager Task {0}", logHeader ?? "empty task")
                        };
                        // The header is passed to the thread so its log messages can name the
                        // task.
                        _workflowCycleControlThread.Start(logHeader);
                        return;
                    }
                    _workflowCycleIsActive = false;
                    return;
                }
                // No next task means the list is exhausted or empty, so the run control thread is
                // released to finish the run.
                _workflowRunResetEvent.Set();
            }
        }

        private void WorkflowTaskTimer_Tick(object sender, ElapsedEventArgs e)
        {
            WorkflowTaskTimer_Tick();
        }

        /// <summary>
        /// Increment the workflow timer tick index to the next active connection manager process page
        /// </summary>
        /// <param name="cycleTask">The workflow process task to set into workflow runner</param>
        /// <returns>True if success, false if did not reach next task</returns>
        private bool ContinueToNextTask(out TaskCycle cycleTask)
        {
            lock (_lockTasksList)
            {
                if (_tasksWorkflow != null && _tasksWorkflow.Count > 0)
                {
                    // Example with two tasks: successive calls move the index from -1 to 0 and
                    // then to 1; the third call finds 1 equal to Count - 1, resets the index to -1
                    // and returns false, which ends the run.
                    if (_currentTimerTick < (_tasksWorkflow.Count - 1))
                    {
                        _currentTimerTick++;
                        cycleTask = _tasksWorkflow[_currentTimerTick].Key;
                        return true;
                    }
                }
                // Reached on an empty list or after the last task, so the next run restarts from
                // the first task.
                _currentTimerTick = -1;
            }
            cycleTask = null;
            return false;
        }

        private void WorkflowTask_Control(object param)
        {
            // A missing or empty header falls back to a fixed name for logging.
            string logHeader = (param is string objString && !string.IsNullOrEmpty(objString) ? objString : EmptyTaskName);
            try
            {
                bool isStarted;
                lock (_lockTasksList)
                {
                    // The wrapper is started under the list lock, so Workflow_StartTask cannot
                    // replace it during the start.
                    if (_tickTask != null)
                    {
                        _tickTask.Start();
                        isStarted = true;
                    }
                    else
                    {
                        isStarted = false;
                    }
                }
                // After a successful start the thread blocks until TickTask_CheckResult reports
                // the task finished or Stop signals termination.
                if (isStarted)
                {
                    // loop to listen for device events until thread termination is signaled.
                    WaitHandle.WaitAny(new WaitHandle[] { _workflowCycleResetEvent, _workflowCycleTerminateEvent });
                    // prepare reset event for next use
                    _workflowCycleResetEvent.Reset();
                }
                else
                {
                    TraceErrorLog("Cannot start Device Manager Workflow item: " + logHeader);
                }
            }
            catch (Exception ex)
            {
                TraceErrorLog("Error occurred starting Device Manager Workflow item: " + logHeader, ex.ToString());
            }
            // Clearing the flag lets a later tick pick the following task; this happens after a
            // failed start or an exception too.
            _workflowCycleIsActive = false;
        }

        private void ResetAllWaitHandles()
        {
            _workflowRunResetEvent.Reset();
            _workflowRunTerminateEvent.Reset();
            _workflowCycleResetEvent.Reset();
            _workflowCycleTerminateEvent.Reset();
        }

        private void TriggerTerminationWaitHandles()
        {
            // Each event has at most one waiting thread, and an AutoResetEvent stays set until a
            // waiter consumes it or ResetAllWaitHandles clears it.
            _workflowCycleTerminateEvent.Set();
            _workflowRunTerminateEvent.Set();
        }

        private bool Workflow_StartTask(TaskCycle cycleTask, out string logHeader)
        {
            lock (_lockTasksList)
            {
                int currentTimerTick = _currentTimerTick;
                // Guards against the list changing between ContinueToNextTask and this call: the
                // index must still be in range and hold the very same task.
                if (_tasksWorkflow != null && _tasksWorkflow.Count > 0 && currentTimerTick >= 0 && currentTimerTick < _tasksWorkflow.Count && cycleTask != null
                    && cycleTask == _tasksWorkflow[currentTimerTick].Key)
                {
                    logHeader = cycleTask.ToString();
                    // TickTimerRunner_Single already queues the task work with Task.Run; the
                    // wrapper is what the control thread starts and the polling reads.
                    _tickTask = new NotifyTaskExecution<bool>(TickTimerRunner_Single(cycleTask, logHeader), _loggerTl, logHeader);
                }
                else
                {
                    _tickTask = null;
                    logHeader = "Cancel Execution, Tasks collection changed";
                    // Re-arming and ending the current run makes the run handler start a fresh run
                    // from the first task.
                    InternalControlOfContinuousRuns(true);
                    _workflowRunResetEvent.Set();
                }
                return (_tickTask != null);
            }
        }

        private void TickTask_CheckResult()
        {
            bool isFinished = false;
            uint logMessageCode = 0u;
            string logMessage = string.Empty;
            try
            {
                lock (_lockTasksList)
                {
                    // A missing task counts as finished so the control thread is not left waiting.
                    if (_tickTask == null)
                    {
                        isFinished = true;
                    }
                    else if (_tickTask.IsCompleted)
                    {
                        isFinished = true;
                        if (!_tickTask.Result)
                        {
                            logMessageCode = 1u;
                            logMessage = "Unexpected Result: false";
                        }
                        // Later checks overwrite earlier codes: an exception (3) replaces a false
                        // result (1), and cancellation (2) replaces both while keeping the earlier
                        // message.
                        if (_tickTask.Exception != null)
                        {
                            logMessageCode = 3u;
                            logMessage = _tickTask.Exception.ToString();
                        }
                        if (_tickTask.IsCanceled)
                        {
                            logMessageCode = 2u;
                        }
                    }
                }
                if (logMessageCode > 0)
                {
                    string taskLog = CurrentTaskName;
                    if (logMessageCode == 1)
                    {
                        TraceInfoLog("Execution finished: " + taskLog, logMessage);
                    }
                    else if (logMessageCode == 2)
                    {
                        TraceWarningLog("Aborted execution: " + taskLog);
                    }
                    else if (logMessageCode == 3)
                    {
                        TraceErrorLog("Exception occurred in execution: " + taskLog, logMessage);
                    }
                }
            }
            catch
            {
                // A failure while reading the task counts as finished so the workflow cannot stall
                // on it.
                isFinished = true;
            }
            if (isFinished)
            {
                // Releases the task control thread, which then clears the active flag so the next
                // tick moves on.
                _workflowCycleResetEvent.Set();
            }
        }

        private Task<bool> TickTimerRunner_Single(TaskCycle itemTask, string logHeader)
        {
            // The task work starts on the thread pool as soon as this method is called.
            return Task.Run(async () =>
            {
                if (itemTask != null)
                {
                    if (string.IsNullOrEmpty(logHeader))
                    {
                        logHeader = EmptyTaskName;
                    }
                    using (var timeoutCancelation = new CancellationTokenSource())
                    {
                        TaskCycle asyncTask = itemTask;
                        Task workflowTask = asyncTask.IsAsync ? asyncTask.RunAsync() : asyncTask.RunSync();
                        Task taskCheckTimeout = TaskCheckTimeoutAsync(DateTime.Now, logHeader, timeoutCancelation.Token);
                        // After the first of the two finishes the timeout is cancelled and
                        // awaited, so an elapsed timeout surfaces as a TimeoutException and faults
                        // the returned task; the unfinished work is then not awaited.
                        await Task.WhenAny(workflowTask, taskCheckTimeout);
                        timeoutCancelation.Cancel();
                        await taskCheckTimeout;
                        if (workflowTask.IsCompleted)
                        {
                            // Awaiting the completed task rethrows its exception, so a failing
                            // task faults the returned task instead of reporting true.
                            await workflowTask;
                        }
                        return true;
                    }
                }
                // A null item yields false, which TickTask_CheckResult logs as an unexpected
                // result.
                return false;
            });
        }

        /// <summary>
        /// Cancelling the delay ends the method quietly, since TaskCanceledException derives from
        /// OperationCanceledException and is caught.
        /// </summary>
        private async Task TaskCheckTimeoutAsync(DateTime timestamp, string logHeader, CancellationToken cancellationToken)
        {
            try
            {
                TimeSpan delay = new TimeSpan(0, 0, 0, 0, TimeoutSingleTask_ms);
                Task delayTask = Task.Delay(delay, cancellationToken);
                await delayTask.ConfigureAwait(false);
                // A timeout is thrown only when the delay completed uncancelled and the full
                // interval has passed since the start timestamp.
                if (!cancellationToken.IsCancellationRequested && delayTask.IsCompleted)
                {
                    if (DateTime.Now - timestamp >= delay)
                    {
                        throw new TimeoutException(string.Format("Timeout {0} ms initializing Spectrometer component: {1}", TimeoutSingleTask_ms, logHeader));
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        //################################################
        // Workflow Task List modifier
        //################################################

        /// <summary>
        /// Add a pair of switchable logic branch of the tick timer into export list PagesControl of connection manager.
        /// When the branch isEnabled will be iterated in the regular tick timer switch function.
        /// </summary>
        /// <param name="taskItem">The logic process task to add into timer runner list</param>
        /// <returns>True if success</returns>
        public bool AddTask(TaskCycle taskItem)
        {
            // Null tasks are rejected; the same task can be added more than once and then runs
            // once per occurrence in each run.
            if (taskItem != null && _tasksWorkflow != null)
            {
                lock (_lockTasksList)
                {
                    var newTaskPair = new KeyValuePair<TaskCycle, bool>(taskItem, true);
                    // The new entry is seen by the next ContinueToNextTask call, so a run in
                    // progress also reaches it when its index has not passed the end.
                    _tasksWorkflow.Add(newTaskPair);
                    if (_tasksWorkflow.IndexOf(newTaskPair) >= 0)
                    {
                        TraceInfoLog("Added Task into Collection of Device Manager Workflow", taskItem.ToString());
                        return true;
                    }
                    TraceWarningLog("Unsuccessful attempt to add Task into Collection of Device Manager Workflow:\n" + taskItem.ToString());
                }
            }
            return false;
        }

        /// <summary>
        /// Remove a pair of switchable logic branch of the tick timer from connection manager.
        /// The switch function of ticker will not iterate the logic of the branch after removal.
        /// </summary>
        /// <param name="taskItem">The logic process task to remove out of timer runner</param>
        /// <returns>True if success</returns>
        public bool RemoveTask(TaskCycle taskItem)
        {
            bool isResult = false;
            // The header is built before locking so that logging happens outside the lock.
            string logHeader = (taskItem != null ? taskItem.ToString() : EmptyTaskName);
            lock (_lockTasksList)
            {
                if (taskItem != null && _tasksWorkflow != null)
                {
                    // Only the first entry whose task equals the given one is removed; further
                    // duplicates stay.
                    int pairIndex = _tasksWorkflow.FindIndex(x => x.Key.Equals(taskItem));
                    if (pairIndex >= 0)
                    {
                        try
                        {
                            // Removal shifts later indices, so a task about to start may no longer
                            // match its index and Workflow_StartTask then cancels the run.
                            _tasksWorkflow.RemoveAt(pairIndex);
                            isResult = true;
                        }
                        catch (ArgumentOutOfRangeException) { }
                    }
                }
            }
            if (isResult)
            {
                TraceInfoLog("Removed Task from Collection of Device Manager Workflow", logHeader);
                return true;
            }
            TraceWarningLog("Cannot remove Task from Collection of Device Manager Workflow:\n" + logHeader);
            return false;
        }

        #region Trace notices of this object into MS logging output

        private void TraceInfoLog(string message)
        {
            TraceLog(false, false, string.Empty, message);
        }

        private void TraceInfoLog(string header, string message)
        {
            TraceLog(false, false, header, message);
        }

        private void TraceWarningLog(string message)
        {
            TraceLog(false, true, string.Empty, message);
        }

        private void TraceErrorLog(string message)
        { 
            TraceLog(true, false, string.Empty, message);
        }

        private void TraceErrorLog(string header, string message)
        {
            TraceLog(true, false, header, message);
        }

        /// <summary>
        /// Levels are mapped one step down: errors go out as warnings, warnings as information and
        /// info messages as trace; each entry is written on the thread pool, so entries may appear
        /// out of order.
        /// </summary>
        private void TraceLog(bool isError, bool isWarning, string header, string message)
        {
            // Without an MS logger nothing is written; _loggerTl is not used by this method.
            if (_logger == null)
            {
                return;
            }
            Task.Run(() =>
            {
                string logMessage = TracedDeviceException.CombineHeaderWithMessage(header, message);
                if (isError)
                {
                    _logger?.LogWarning(logMessage);
                }
                else if (isWarning)
                {
                    _logger?.LogInformation(logMessage);
                }
                else
                {
                    _logger?.LogTrace(logMessage);
                }
            });
        }

        private void TraceContinuousRunsChanged(bool state)
        {
            TraceInfoLog(string.Format("Device Manager Workflow planned to be turned into {0} mode", (state ? "running" : "stand by")));
        }

        #endregion

        #region IDisposable Pattern

        private readonly object _disposeLock = new object();
        /// <summary>
        /// Three states: false means live, null means disposal in progress and true means disposed.
        /// </summary>
        private bool? _disposed = false;
        public void Dispose()
        {
            this.Dispose(true); // Dispose of the managed and unmanaged resources.
            GC.SuppressFinalize(this); // Be sure the garbage collector doesn't call Finalize.
        }

        private void Dispose(bool bDisposing)
        {
            bool wasDisposed = false;
            if (bDisposing)
            {
                // Using the locking object to make sure another thread 
                // is not trying to dispose the resources at the same time.
                lock (_disposeLock)
                {
                    // A second or concurrent call returns at once.
                    if (!_disposed.HasValue || (bool)_disposed)
                    {
                        return;
                    }
                    _disposed = null;
                }
                try
                {
                    // Close the requested resources of this session
                    Stop();
                    _workflowTimer.Dispose();
                    wasDisposed = true;
                }
                catch (Exception)
                {
                    // If stopping or disposing the timer throws, the state returns to false so
                    // Dispose can be tried again.
                    wasDisposed = false;
                }
                finally
                {
                    // Using the locking object to make sure another thread 
                    // is not trying at the same time.
                    lock (_disposeLock)
                    {
                        _disposed = wasDisposed;
                    }
                }
            }
        }

        #endregion
    }
}
