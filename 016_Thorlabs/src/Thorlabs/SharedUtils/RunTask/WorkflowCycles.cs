/*
 * Runs a list of task cycles one at a time in repeated runs, driven by one recurring timer whose
 * interval is at most 10 ms. On each tick a run may start, parking a control thread on wait
 * handles until the run ends or Stop terminates it. The same tick then polls the current task's
 * result, or takes the next list entry, wraps it in a notifying execution and starts it from a
 * second control thread that waits until the result is seen. Each run start switches continuous
 * runs off, so another run follows only if something turns them back on.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Thorlabs.SharedUtils.SyncContext;
using Thorlabs.SharedUtils.TraceLog;
using Timer = System.Timers.Timer;

namespace Thorlabs.SharedUtils.RunTask
{
    public class WorkflowCycles
    {
        /// <summary>
        /// Upper bound on the timer interval; the constructor lowers any larger latency to this
        /// value.
        /// </summary>
        public const int MaxLatencyItemTick_ms = 10;
        private const string EmptyTaskName = "Empty Task Name";
        private readonly int _latencyItemTick_ms;
        private readonly ILogger _logger;
        private Timer _workflowTimer;

        private readonly object _lockTasksList = new object();

        /// <summary>
        /// True while a new run may start on a tick; every run start sets it false, and Start,
        /// ExternalControlOfContinuousRuns or a failed task start set it true again.
        /// </summary>
        private bool _continuousRuns = true;
        public bool ContinuousRuns => _continuousRuns;
        private bool _workflowIsRunning;
        private bool _workflowRunEndSignaled;
        /// <summary>
        /// Static, so run numbers keep counting across all instances; starting at -1 makes the
        /// first run number 0.
        /// </summary>
        private static int _workflowRunNumber = -1;
        /// <summary>
        /// The run control thread waits on this pair: the reset event marks the normal end of a
        /// run, and the terminate event is set by Stop.
        /// </summary>
        private AutoResetEvent _workflowRunResetEvent = new AutoResetEvent(false);
        private AutoResetEvent _workflowRunTerminateEvent = new AutoResetEvent(false);
        private Thread _workflowRunControlThread;
        private bool _workflowCycleIsActive;
        /// <summary>
        /// The same pair for the task control thread: the reset event is set once
        /// TickTask_CheckResult sees the task finished, and the terminate event is set by Stop.
        /// </summary>
        private AutoResetEvent _workflowCycleResetEvent = new AutoResetEvent(false);
        private AutoResetEvent _workflowCycleTerminateEvent = new AutoResetEvent(false);
        private Thread _workflowCycleControlThread;
        /// <summary>
        /// Index of the entry last taken from _tasksWorkflow; -1 means no entry has been taken yet
        /// in the current pass through the list.
        /// </summary>
        private int _currentTimerTick = -1;

        private readonly List<KeyValuePair<TaskCycle, bool>> _tasksWorkflow =
            new List<KeyValuePair<TaskCycle, bool>>();

        /// <summary>
        /// Execution of the current task, replaced for each task by Workflow_StartTask and read
        /// under _lockTasksList by the task thread and the result check.
        /// </summary>
        private INotifyTaskExecution<bool> _tickTask;
        /// <summary>
        /// 3 * 60 * 1000 = 180000 ms, i.e. three minutes per task before TaskCheckTimeoutAsync
        /// raises a TimeoutException.
        /// </summary>
        private const int TimeoutSingleTask_ms = 3 * 60 * 1000;

        /// <summary>
        /// Returns true only when the flag actually changes, so callers raise events and log only
        /// on a real transition; for example, setting true when it is already true returns false.
        /// </summary>
        private bool ControlOfContinuousRuns(bool needProcessDevices)
        {
            var success = false;
            if (_continuousRuns != needProcessDevices)
            {
                _continuousRuns = needProcessDevices;
                success = true;
            }
            return success;
        }

        /// <summary>
        /// Changes the flag from outside and only logs the change; unlike
        /// InternalControlOfContinuousRuns, it does not raise ContinueWorkflowAfterCurrentRun.
        /// </summary>
        public void ExternalControlOfContinuousRuns(bool needProcessDevices)
        {
            if (ControlOfContinuousRuns(needProcessDevices)) TraceContinuousRunsChanged(needProcessDevices);
        }

        private void InternalControlOfContinuousRuns(bool needProcessDevices)
        {
            if (ControlOfContinuousRuns(needProcessDevices))
            {
                InvokeContinueWorkflowAfterCurrentRun(needProcessDevices);
                TraceContinuousRunsChanged(needProcessDevices);
            }
        }

        public event EventHandler<bool> ContinueWorkflowAfterCurrentRun;

        private void InvokeContinueWorkflowAfterCurrentRun(bool e)
        {
            ContinueWorkflowAfterCurrentRun?.Invoke(this, e);
        }

        /// <summary>
        /// Raised by the run control thread when a run ends. Its argument is the continuous-runs
        /// flag at that moment, which is true only if something switched it back on during the run,
        /// meaning another run will start.
        /// </summary>
        public event EventHandler<bool> WorkflowRunFinished;

        private void InvokeWorkflowRunFinished()
        {
            var e = _continuousRuns;
            WorkflowRunFinished?.Invoke(this, e);
        }

        private string CurrentWorkflowRunName
        {
            get
            {
                if (_workflowRunControlThread == null)
                    return "Run without code number";
                return _workflowRunControlThread.Name ?? "Empty name of Run";
            }
        }

        /// <summary>
        /// Starts a run only when continuous runs are on and no run is active. It switches
        /// continuous runs off at once, so this run is the last unless something turns them back
        /// on. The incremented number goes into the thread name, giving run 0, then run 1.
        /// </summary>
        private void WorkflowRunTimer_Tick()
        {
            if (_continuousRuns && !_workflowIsRunning)
            {
                _workflowIsRunning = true;
                _workflowRunEndSignaled = false;
                _workflowRunNumber++;
                InternalControlOfContinuousRuns(false);
                _workflowRunControlThread = new Thread(WorkflowRun_Control)
                {
                    Name = $"Device Manager Workflow Run number {_workflowRunNumber:D}"
                };
                _workflowRunControlThread.Start();
            }
        }

        private void WorkflowRunTimer_Tick(object sender, ElapsedEventArgs e)
        {
            WorkflowRunTimer_Tick();
        }

        /// <summary>
        /// Blocks until the task tick or Workflow_StartTask signals the end of the run, or Stop
        /// sets the terminate event, then reports the end and clears the running flag.
        /// </summary>
        private void WorkflowRun_Control()
        {
            WaitHandle.WaitAny(new WaitHandle[] { _workflowRunResetEvent, _workflowRunTerminateEvent });
            // Clears any reset signal still pending, so it cannot end the next run at once.
            _workflowRunResetEvent.Reset();

            InvokeWorkflowRunFinished();

            // Cleared last, so WorkflowRunTimer_Tick cannot start a new run before the finish
            // event has been raised.
            _workflowIsRunning = false;
        }

        private string CurrentTaskName
        {
            get
            {
                if (_workflowCycleControlThread == null)
                    return "No Device Manager Task is running";
                return _workflowCycleControlThread.Name ?? "Empty name of Task";
            }
        }

        /// <summary>
        /// Acts only while a run is active and its end is not yet signalled. While a task is active
        /// it just polls the result; otherwise it takes the next task, or signals the end of the
        /// run through the reset event once the list is exhausted.
        /// </summary>
        private void WorkflowTaskTimer_Tick()
        {
            if (_workflowIsRunning && !_workflowRunEndSignaled)
                if (_workflowCycleIsActive)
                {
                    TickTask_CheckResult();
                }
                else
                {
                    TaskCycle task;
                    if (ContinueToNextTask(out task))
                    {
                        // Set before the start, so the following ticks poll instead of taking
                        // another task; it is cleared again when no execution could be built.
                        _workflowCycleIsActive = true;
                        string logHeader;
                        if (Workflow_StartTask(task, out logHeader))
                        {
                            _workflowCycleControlThread = new Thread(WorkflowTask_Control)
                            {
                                Name = $"Device Manager Task {logHeader ?? "empty task"}"
                            };

                            // The header is passed as the thread parameter, so
                            // WorkflowTask_Control can name the task in its log messages.
                            _workflowCycleControlThread.Start(logHeader);
                        }
                        else
                        {
                            _workflowCycleIsActive = false;
                        }
                    }
                    else
                    {
                        // Keeps this handler idle for the rest of the run, while the run control
                        // thread wakes and ends the run.
                        _workflowRunEndSignaled = true;
                        _workflowRunResetEvent.Set();
                    }
                }
        }

        private void WorkflowTaskTimer_Tick(object sender, ElapsedEventArgs e)
        {
            WorkflowTaskTimer_Tick();
        }

        /// <summary>
        /// Advances the shared index under the lock and returns the task at that position. With
        /// three tasks the index goes from -1 to 0, 1 and 2; at 2 there is no next task, so it
        /// resets to -1 and returns false, which ends the run. An empty list returns false on every
        /// call.
        /// </summary>
        private bool ContinueToNextTask(out TaskCycle cycleTask)
        {
            bool success;

            lock (_lockTasksList)
            {
                if (_tasksWorkflow != null && _tasksWorkflow.Count > 0 && _currentTimerTick < _tasksWorkflow.Count - 1)
                {
                    _currentTimerTick++;
                    cycleTask = _tasksWorkflow[_currentTimerTick].Key;
                    success = true;
                }
                else
                {
                    _currentTimerTick = -1;
                    cycleTask = null;
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Runs on the task control thread: it starts the prepared execution under the lock, blocks
        /// until TickTask_CheckResult signals completion or Stop terminates, and then clears the
        /// active flag so a later tick takes the following task. A missing execution, or an
        /// exception from Start, is logged and also clears the flag.
        /// </summary>
        private void WorkflowTask_Control(object param)
        {
            var stringParam = param as string;
            // A non-string or empty parameter falls back to the fixed placeholder name.
            var logHeader = stringParam != null && !string.IsNullOrEmpty(stringParam) ? stringParam : EmptyTaskName;

            try
            {
                bool success;
                lock (_lockTasksList)
                {
                    if (_tickTask != null)
                    {
                        _tickTask.Start();
                        success = true;
                    }
                    else
                    {
                        success = false;
                    }
                }

                if (success)
                {
                    WaitHandle.WaitAny(new WaitHandle[] { _workflowCycleResetEvent, _workflowCycleTerminateEvent });
                    _workflowCycleResetEvent.Reset();
                }
                else
                {
                    TraceErrorLog($"Cannot start Device Manager Workflow item: {logHeader}");
                }
            }
            catch (Exception ex)
            {
                TraceErrorLog($"Error occurred starting Device Manager Workflow item: {logHeader}", ex.ToString());
            }

            _workflowCycleIsActive = false;
        }

        /// <summary>
        /// Uses the maximum 10 ms latency and no supplied synchronizing object.
        /// </summary>
        public WorkflowCycles(List<KeyValuePair<TaskCycle, bool>> cycles, ILogger logger)
            : this(cycles, MaxLatencyItemTick_ms, logger, null)
        {
        }

        /// <summary>
        /// Copies the given entries into its own list, so later changes to the caller's list are
        /// not seen; only AddTask and RemoveTask change the workflow afterwards. A null list throws
        /// ArgumentNullException.
        /// </summary>
        public WorkflowCycles(List<KeyValuePair<TaskCycle, bool>> cycles, int cycleLatency, ILogger logger,
            System.ComponentModel.ISynchronizeInvoke syncObject)
        {
            if (cycles == null)
                throw new ArgumentNullException(nameof(cycles));
            // Caps the interval: 50 gives 10 and 5 stays 5. A value of zero or below is kept, and
            // the System.Timers.Timer constructor rejects it with ArgumentException.
            if (cycleLatency <= MaxLatencyItemTick_ms)
                _latencyItemTick_ms = cycleLatency;
            else
                _latencyItemTick_ms = MaxLatencyItemTick_ms;

            foreach (var cycle in cycles)
                _tasksWorkflow.Add(cycle);

            _logger = logger;

            if (syncObject == null)
            {
                syncObject = new DispatcherTimerElapsed();
            }

            // Elapsed events are marshalled through the synchronizing object, and AutoReset keeps
            // the timer firing. The handlers run in subscription order, so a tick that starts a
            // run can also take that run's first task.
            _workflowTimer = new Timer(_latencyItemTick_ms) { AutoReset = true, SynchronizingObject = syncObject };
            _workflowTimer.Elapsed += WorkflowRunTimer_Tick;
            _workflowTimer.Elapsed += WorkflowTaskTimer_Tick;
        }

        /// <summary>
        /// Clears all four wait handles first, because a terminate signal left by an earlier Stop
        /// with no waiting thread stays set and would end the first run or task at once. Turning
        /// continuous runs on then lets the next tick start a run.
        /// </summary>
        public void Start()
        {
            ResetAllWaitHandles();
            InternalControlOfContinuousRuns(true);

            _workflowTimer.Start();
            TraceInfoLog("Started Device Manager Workflow",
                $"Type: Timer based, with step latency up to {_latencyItemTick_ms:D} ms");
        }

        /// <summary>
        /// Sets both terminate events to release any waiting control thread, turns continuous runs
        /// off, and stops the timer only if it is running; a second Stop logs nothing.
        /// </summary>
        public void Stop()
        {
            TriggerTerminationWaitHandles();
            InternalControlOfContinuousRuns(false);
            if (_workflowTimer != null && _workflowTimer.Enabled)
            {
                _workflowTimer.Stop();
                TraceInfoLog("Stopped Device Manager Workflow");
            }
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
            _workflowCycleTerminateEvent.Set();
            _workflowRunTerminateEvent.Set();
        }

        /// <summary>
        /// Accepts the task only if the index is in range and the entry there is the same object
        /// ContinueToNextTask returned, because the list may change between the two calls, which
        /// each take the lock separately. On a mismatch it clears the execution, switches
        /// continuous runs back on and signals the end of the run, so the current run finishes and
        /// a new one can start on a later tick.
        /// </summary>
        private bool Workflow_StartTask(TaskCycle cycleTask, out string logHeader)
        {
            lock (_lockTasksList)
            {
                var timerTick = _currentTimerTick;

                if (_tasksWorkflow != null && _tasksWorkflow.Count > 0
                                          && timerTick >= 0 && timerTick < _tasksWorkflow.Count
                                          && cycleTask != null && ReferenceEquals(cycleTask, _tasksWorkflow[timerTick].Key)
                                          )
                {
                    logHeader = cycleTask.ToString();
                    // The Task.Run inside TickTimerRunner_Single begins the work as soon as this
                    // line runs, before WorkflowTask_Control calls Start on the wrapper.
                    _tickTask = new NotifyTaskExecution<bool>(TickTimerRunner_Single(cycleTask, logHeader), _logger,
                        logHeader);
                }
                else
                {
                    _tickTask = null;
                    logHeader = "Cancel Execution, Tasks collection changed";
                    InternalControlOfContinuousRuns(true);
                    _workflowRunResetEvent.Set();
                }

                return _tickTask != null;
            }
        }

        /// <summary>
        /// Runs on each tick while a task is active. A missing or completed execution counts as
        /// finished, and the outcome is set in order so that later checks win: a false result gives
        /// 1, an exception gives 3 and cancellation gives 2. For example, a cancelled task that
        /// also reports an exception is logged as aborted. Only non-zero outcomes are logged, and
        /// any exception here also counts as finished, so a failing check still releases the task
        /// thread.
        /// </summary>
        protected void TickTask_CheckResult()
        {
            var taskCompleted = false;
            uint executionResult = 0;
            var resultMessage = string.Empty;
            const uint expectedExecution = 0,
                unexpectedExecution = 1,
                abortedExecution = 2,
                exceptionExecution = 3;

            try
            {
                lock (_lockTasksList)
                {
                    if (_tickTask == null)
                    {
                        taskCompleted = true;
                    }
                    else if (_tickTask.IsCompleted)
                    {
                        taskCompleted = true;

                        if (!_tickTask.Result)
                        {
                            executionResult = unexpectedExecution;
                            resultMessage = "Unexpected Result: false";
                        }

                        if (_tickTask.Exception != null)
                        {
                            executionResult = exceptionExecution;
                            resultMessage = _tickTask.Exception.ToString();
                        }

                        if (_tickTask.IsCanceled) executionResult = abortedExecution;
                    }
                }

                if (executionResult > expectedExecution)
                {
                    var operationName = CurrentTaskName;

                    switch (executionResult)
                    {
                        case unexpectedExecution:
                            TraceInfoLog($"Execution finished: {operationName}", resultMessage); break;
                        case abortedExecution:
                            TraceWarningLog($"Aborted execution: {operationName}"); break;
                        case exceptionExecution:
                            TraceErrorLog($"Exception occurred in execution: {operationName}", resultMessage); break;
                    }
                }
            }
            catch
            {
                taskCompleted = true;
            }

            if (taskCompleted)
            {
                _workflowCycleResetEvent.Set();
            }
        }

        /// <summary>
        /// Wraps one task in Task.Run. A null task yields false; otherwise the task's sync or async
        /// form runs against a three-minute timeout watcher.
        /// </summary>
        private Task<bool> TickTimerRunner_Single(TaskCycle itemTask, string logHeader)
        {
            //NOTE: Task.Run is used to move computation "off the UI thread"
            return Task.Run(async () =>
            {
                bool success;
                if (itemTask != null)
                {
                    if (string.IsNullOrEmpty(logHeader)) logHeader = EmptyTaskName;
                    using (var timeoutCancelation = new CancellationTokenSource())
                    {
                        {
                            var taskAsyncRun = itemTask.IsAsync ? itemTask.RunAsync() : itemTask.RunSync();
                            var taskCheckTimeout = TaskCheckTimeoutAsync(DateTime.Now, logHeader, timeoutCancelation.Token);

                            // Whichever task finishes first, the watcher is cancelled next. If the
                            // watcher finished first by timing out, awaiting it rethrows the
                            // TimeoutException and the wrapper faults before the work task is
                            // awaited; otherwise the watcher ends quietly.
                            await Task.WhenAny(taskAsyncRun, taskCheckTimeout);
                            timeoutCancelation.Cancel();

                            await taskCheckTimeout;
                            // The task's own exception is passed on; a task that finishes
                            // normally is reported as true.
                            await taskAsyncRun;
                            return true;
                        }
                    }
                }
                else
                {
                    success = false;
                }

                return success;
            });
        }

        /// <summary>
        /// Waits three minutes unless cancelled. Cancellation, whether it comes before or during
        /// the delay, ends the wait without error, while a delay that fully elapses throws a
        /// TimeoutException, which the catch does not handle.
        /// </summary>
        private async Task TaskCheckTimeoutAsync(DateTime timestamp, string logHeader,
            CancellationToken cancellationToken)
        {
            try
            {
                var delay = new TimeSpan(0, 0, 0, 0, TimeoutSingleTask_ms);

                var delayTask = Task.Delay(delay, cancellationToken);

                await delayTask.ConfigureAwait(false);

                // Covers cancellation that arrives just after the delay completed, so a task that
                // has just finished is not reported as timed out.
                if (cancellationToken.IsCancellationRequested) return;

                if (delayTask.IsCompleted && DateTime.Now - timestamp >= delay)
                    throw new TimeoutException(
                        $"Timeout {TimeoutSingleTask_ms} ms initializing Spectrometer component: {logHeader}");
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
        }

        /// <summary>
        /// Appends the task under the lock with the flag set to true, and returns false for a null
        /// task. Because ContinueToNextTask reads the count on each call, a task added during a run
        /// is still taken in that run if the index has not yet passed the end.
        /// </summary>
        public bool AddTask(TaskCycle taskItem)
        {
            if (taskItem != null && _tasksWorkflow != null)
            {
                lock (_lockTasksList)
                {
                    KeyValuePair<TaskCycle, bool> newItem =
                        new KeyValuePair<TaskCycle, bool>(taskItem, true);
                    _tasksWorkflow.Add(newItem);

                    if (_tasksWorkflow.IndexOf(newItem) >= 0)
                    {
                        TraceInfoLog("Added Task into Collection of Device Manager Workflow", $"{taskItem}");
                        return true;
                    }

                    TraceWarningLog(
                        $"Unsuccessful attempt to add Task into Collection of Device Manager Workflow:\n{taskItem}");
                    return false;
                }
            }

            return false;
        }

        public bool RemoveTask(TaskCycle taskItem)
        {
            var success = false;
            var taskMessage = taskItem != null ? $"{taskItem}" : EmptyTaskName;

            lock (_lockTasksList)
            {
                if (taskItem != null && _tasksWorkflow != null)
                {
                    // Finds the first entry whose key equals the task and removes only that entry,
                    // so a task added twice needs two calls.
                    var foundIndex = _tasksWorkflow.FindIndex(x => x.Key.Equals(taskItem));
                    if (foundIndex >= 0)
                        try
                        {
                            _tasksWorkflow.RemoveAt(foundIndex);
                            success = true;
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // ignore
                        }
                }
            }

            if (success)
                TraceInfoLog("Removed Task from Collection of Device Manager Workflow", $"{taskMessage}");
            else
                TraceWarningLog($"Cannot remove Task from Collection of Device Manager Workflow:\n{taskMessage}");
            return success;
        }

        /// <summary>
        /// Each log helper writes only when a logger is set and initialized and every text is
        /// non-empty; for example, the two-part form with an empty message writes nothing.
        /// </summary>
        private void TraceInfoLog(string message)
        {
            if (_logger != null && _logger.IsInitialized && !string.IsNullOrEmpty(message))
                _logger.WriteInfoLog(message);
        }

        private void TraceInfoLog(string header, string message)
        {
            if (_logger != null && _logger.IsInitialized && !string.IsNullOrEmpty(header) &&
                !string.IsNullOrEmpty(message)) _logger.WriteInfoLog(header, message);
        }

        private void TraceWarningLog(string message)
        {
            if (_logger != null && _logger.IsInitialized && !string.IsNullOrEmpty(message))
                _logger.WriteWarningLog(message);
        }

        private void TraceErrorLog(string message)
        {
            if (_logger != null && _logger.IsInitialized && !string.IsNullOrEmpty(message))
                _logger.WriteErrorLog(message);
        }

        private void TraceErrorLog(string header, string message)
        {
            if (_logger != null && _logger.IsInitialized && !string.IsNullOrEmpty(header) &&
                !string.IsNullOrEmpty(message)) _logger.WriteErrorLog(header, message);
        }

        private void TraceContinuousRunsChanged(bool state)
        {
            TraceInfoLog($"Device Manager Workflow planned to be turned into {(state ? "running" : "stand by")} mode");
        }
    }
}
