/*
 * Wraps a WorkflowCycles runner behind start and stop calls and re-raises its two events to
 * subscribers of this class. Start and Stop are serialized through static flags shared by every
 * instance: while one call is switching, another Start or Stop on any instance returns at once
 * without acting. Run-finished notices update WorkflowIsRunning before they are forwarded, and
 * UpdateWorkflowContinuousMode passes an outside request for more runs on to the runner.
 */
using System;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Trace;
using Microsoft.Extensions.Logging;
using Thorlabs.SharedUtils.RunTask;
using TLogger = Thorlabs.SharedUtils.TraceLog.ILogger;

namespace Thorlabs.ManagedDevice.Workflow
{
    public class DmWorkflow
    {
        /// <summary>
        /// Static, so the lock and both flags are shared by every DmWorkflow instance in the
        /// process, not kept per object.
        /// </summary>
        private static Object s_lockWorkflowStartStop = new Object();
        private static bool s_isSwitching = false;
        private static bool s_isRunning = false;

        /// <summary>
        /// Also true while a Start or Stop is switching, so callers see the workflow as busy during
        /// the change.
        /// </summary>
        public bool IsRunning { get { return s_isSwitching || s_isRunning; } }
        public event EventHandler<bool> WorkflowRunFinished;
        private void InvokeForwardWorkflowRunFinished(bool nexWillBeStarted)
        {
            // The flag is updated before subscribers are called, so a handler reading
            // WorkflowIsRunning already sees whether another run follows.
            WorkflowIsRunning = nexWillBeStarted;
            WorkflowRunFinished?.Invoke(this, nexWillBeStarted);
        }
        public event EventHandler<bool> ContinueWorkflowAfterCurrentRun;
        private void InvokeContinueWorkflowAfterCurrentRun(bool e)
        {
            ContinueWorkflowAfterCurrentRun?.Invoke(this, e);
        }

        /// <summary>
        /// Starts as true before any run has finished; it changes only on a run-finished notice or
        /// an UpdateWorkflowContinuousMode call.
        /// </summary>
        public bool WorkflowIsRunning { get; private set; } = true;

        private readonly ILogger _logger;
        private readonly TLogger _loggerTl;
        private readonly WorkflowCycles _workflowCycles;

        public DmWorkflow(ILogger logger)
        {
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
            // The runner starts with an empty task list; tasks arrive later through
            // AddTaskDeviceManager.
            _workflowCycles = new WorkflowCycles(new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<TaskCycle, bool>>(), _loggerTl);
            _workflowCycles.ContinueWorkflowAfterCurrentRun += ChangeNeedProcessDevices;
            _workflowCycles.WorkflowRunFinished += ForwardWorkflowCyclesRunFinished;
        }

        public bool Start()
        {
            bool isResult = false;
            lock (s_lockWorkflowStartStop)
            {
                // A concurrent Start or Stop is in progress, so this call returns false without
                // starting anything.
                if (s_isSwitching)
                {
                    return isResult;
                }
                else
                {
                    s_isSwitching = true;
                }
            }
            // Nothing starts until DmCommon reports it is initialized; the call then returns false
            // and clears the running flag.
            if (_workflowCycles != null && DmCommon.IsInitialized)
            {
                _workflowCycles.Start();
                isResult = true;
            }
            s_isRunning = isResult;
            lock (s_lockWorkflowStartStop)
            {
                s_isSwitching = false;
            }
            return isResult;
        }

        public void Stop()
        {
            lock (s_lockWorkflowStartStop)
            {
                // If a Start is still switching, this Stop does nothing at all and the workflow
                // keeps running.
                if (s_isSwitching)
                {
                    return;
                }
                else
                {
                    s_isSwitching = true;
                }
            }
            if (_workflowCycles != null)
            {
                _workflowCycles.Stop();
                s_isRunning = false;
            }
            lock (s_lockWorkflowStartStop)
            {
                s_isSwitching = false;
            }
            return;
        }

        private void ChangeNeedProcessDevices(object sender, bool state)
        {
            InvokeContinueWorkflowAfterCurrentRun(state);
        }

        private void ForwardWorkflowCyclesRunFinished(object sender, bool nextDue)
        {
            InvokeForwardWorkflowRunFinished(nextDue);
            // The log entry is written on the thread pool, so the finished notice is forwarded
            // without waiting for logging.
            if (!nextDue && _logger != null)
            {
                Task.Run(() =>
                {
                    _logger.LogInformation("Finished Connection Manager Workflow");
                });
            }
        }

        public void UpdateWorkflowContinuousMode(bool needProcessDevices)
        {
            if (_workflowCycles != null)
            {
                _workflowCycles.ExternalControlOfContinuousRuns(needProcessDevices);
                WorkflowIsRunning = needProcessDevices;
            }
        }

        private void DeviceDetected(object sender, EventArgs e)
        {
            UpdateWorkflowContinuousMode(true);
        }

        public bool AddTaskDeviceManager(TaskCycle taskItem)
        {
            return (_workflowCycles != null && _workflowCycles.AddTask(taskItem));
        }

        public bool RemoveTaskDeviceManager(TaskCycle taskItem)
        {
            return (_workflowCycles != null && _workflowCycles.RemoveTask(taskItem));
        }
    }
}
