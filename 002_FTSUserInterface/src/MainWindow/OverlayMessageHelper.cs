/*
 * Runs a piezo realignment or an overlay wait on a background task and reports the outcome through
 * a callback on the UI thread. Each public method captures the current synchronization context as
 * a task scheduler and builds a task that has not yet started. It attaches the callback as a
 * continuation on that scheduler, then starts the task. The overlay wait ends only once IsFinished
 * is set to true from elsewhere.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RalleLin;

namespace FTSUserInterface.MainWindow
{
    public class OverlayMessageHelper
    {
        public OverlayMessageHelper()
        {
        }

        /// <summary>
        /// Polled every 10 ms by the overlay task; setting it true lets that task finish and the
        /// close callback run.
        /// </summary>
        public bool IsFinished
        {
            get { return _isFinished; }
            set { _isFinished = value; }
        }

        public void RedoPiezo(IDeviceWithPiezoAlignment device, ushort indexSource, bool automaticCheck, EventHandler<DeviceInitializationEventArgs> callback)
        {
            // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
            // when the calling thread has no synchronization context, so this must be called from
            // the UI thread.
            var showOverlayTask = RedoPiezo(null, device, indexSource, TaskScheduler.FromCurrentSynchronizationContext(), automaticCheck, callback);
            showOverlayTask.Start();
        }

        public void ShowOverlay(EventHandler<DeviceInitializationEventArgs> callback)
        {
            var showOverlayTask = ShowOverlay(null, TaskScheduler.FromCurrentSynchronizationContext(), callback);
            showOverlayTask.Start();
        }

        /// <summary>
        /// When previousTask is given, realignment becomes a continuation of it instead of a fresh
        /// task.
        /// </summary>
        private Task RedoPiezo(Task previousTask, IDeviceWithPiezoAlignment device, ushort indexSource, TaskScheduler UISyncContext, bool automaticCheck, EventHandler<DeviceInitializationEventArgs> callback)
        {
            var task = CreateRedoPiezoTask(previousTask, device, indexSource);

            // The callback runs on the UI scheduler after realignment, even if it faulted, and
            // then reports failure and one error instead of success and no error.
            task.ContinueWith(antecedentTask =>
            {
                if (callback != null)
                {
                    int success = antecedentTask.IsFaulted ? 0 : 1, errors = antecedentTask.IsFaulted ? 1 : 0;
                        DeviceInitializationEventArgs args = new DeviceInitializationEventArgs(automaticCheck, success, errors);
                    callback(this, args);
                }
            }, UISyncContext);

            return task;
        }

        private static Task CreateRedoPiezoTask(Task previousTask, IDeviceWithPiezoAlignment device, ushort indexSource)
        {
            if (previousTask != null)
            {
                return previousTask.ContinueWith(antecedentTask =>
                {
                    device.RedoPiezoAlignment(indexSource);
                });
            }

            return new Task(() => device.RedoPiezoAlignment(indexSource));
        }

        private Task ShowOverlay(Task previousTask, TaskScheduler UISyncContext, EventHandler<DeviceInitializationEventArgs> closeOverlayCallback)
        {
            var task = CreateShowOverlayTask(previousTask);

            task.ContinueWith(antecedentTask =>
            {
                if (closeOverlayCallback != null)
                {
                    // The overlay callback always reports zero successes and zero errors, with
                    // automaticCheck false.
                    const int noError = 0;
                    int closeOverlay = 0;
                    DeviceInitializationEventArgs args = new DeviceInitializationEventArgs(false, closeOverlay, noError);
                    closeOverlayCallback(this, args);
                }
            }, UISyncContext);            

            return task;
        }

        private Task CreateShowOverlayTask(Task previousTask)
        {
            if (previousTask != null)
            {
                return previousTask.ContinueWith(antecedentTask =>
                {
                    // Being a do-while, the loop sleeps at least once, so the task takes about 10
                    // ms even when IsFinished is already true.
                    do
                    {
                        Thread.Sleep(10);
                    }
                    while (!_isFinished);
                });
            }

            return new Task(() => 
            { 
                do
                {
                    Thread.Sleep(10);
                }
                while (!_isFinished);
            });
        }
        private bool _isFinished;
    }
}
