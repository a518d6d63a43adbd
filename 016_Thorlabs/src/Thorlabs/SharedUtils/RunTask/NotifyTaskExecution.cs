/*
 * Wraps a Task<TResult> so that callers can read its state (completion, cancellation, result,
 * flattened exception and user-facing error text) and be told of changes through ExecutionChanged.
 * Start launches a background watcher that awaits the task, records cancellation and logs failures
 * through the optional logger. It then raises notifications in a fixed order: IsCompleted first,
 * then IsCanceled, or Exception and ErrorMessage, or Result. The Exception getter lazily caches
 * the flattened exception together with the derived ErrorMessage and InnerException under a lock,
 * and those two properties fall back to that getter to fill the cache. IsLastMessageInSequence
 * lets subscribers recognise the closing notification of a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Thorlabs.SharedUtils.TraceLog;

namespace Thorlabs.SharedUtils.RunTask
{
    public class NotifyTaskExecution<TResult> : INotifyTaskExecution<TResult>
    {
        private readonly Task<TResult> _task;
        /// <summary>
        /// Set by WatchTaskAsync when awaiting the task throws a cancellation exception. IsCanceled
        /// ORs it with the task's own flag, so a task that ended faulted with a cancellation inside
        /// still reports as canceled.
        /// </summary>
        private bool _cancelledFromOperation = false;
        private readonly string _operationName;

        /// <summary>
        /// Optional. When it is null or not initialized, failures are not logged and LogMessage
        /// appends a note to every compiled error message.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Additional information to Error Message, if Logger is switched off
        /// </summary>
        private string LogMessage
        {
            get
            {
                if (_logger == null || !(_logger.IsInitialized))
                {
                    return ". Log was not created, because this Setting is switched off";
                }
                return string.Empty;
            }
        }

        #region ITask Members

        /// <summary>
        /// Current Result of Task
        /// </summary>
        public TResult Result
        {
            get
            {
                // Returns default unless the task ran to completion, so reading Result never
                // blocks on a running task or throws for a faulted or canceled one.
                if (_task != null && _task.Status == TaskStatus.RanToCompletion) { return _task.Result; }
                else { return default(TResult); }
            }
        }

        /// <summary>
        /// Name of the operation
        /// </summary>
        public string OperationName
        {
            get { return _operationName ?? "Operation without Name"; }
        }

        /// <summary>
        /// Task is Done and Result was Returned
        /// </summary>
        public bool IsCompleted
        {
            get { return _task != null && _task.IsCompleted; }
        }

        /// <summary>
        /// Task is not completed
        /// </summary>
        public bool IsNotCompleted
        {
            get { return !IsCompleted; }
        }

        /// <summary>
        /// Get information about cancellation of the Task
        /// </summary>
        public bool IsCanceled
        {
            get { return _cancelledFromOperation || (_task != null && _task.IsCanceled); }
        }

        /// <summary>
        /// Guards the lazy filling of _exception, _errorMessage and _innerException so the three
        /// are always written together.
        /// </summary>
        private readonly object _exceptionLock = new object();
        /// <summary>
        /// Becomes true once the getter has seen the task completed. After that a task that
        /// finished without error is not consulted again and the getter keeps returning null.
        /// </summary>
        private bool _exceptionAssigned = false;
        private AggregateException _exception = null;
        private string _errorMessage = null;
        private Exception _innerException = null;

        /// <summary>
        /// Task faulted 
        /// </summary>
        public AggregateException Exception
        {
            get
            {
                lock (_exceptionLock)
                {
                    AggregateException exception = _exception;
                    // The task is only inspected while nothing is cached. A still-running task is
                    // re-read on each call until it completes or faults.
                    if (!_exceptionAssigned && _task != null && exception == null)
                    {
                        _exceptionAssigned = _task.IsCompleted;
                        // Flatten merges nested AggregateExceptions, so InnerExceptions holds only
                        // the leaf errors used for the message and the inner exception.
                        if (_task.Exception != null) { exception = _task.Exception.Flatten(); }
                        if (exception != null)
                        {
                            _exception = exception;
                            _errorMessage = CompileErrorMessage(exception);
                            _innerException = CompileInnerException(exception);
                        }
                    }
                    return exception;
                }
            }
        }

        /// <summary>
        /// Inner error for real cause of exception (extracted from LINQ)
        /// </summary>
        public Exception InnerException
        {
            get
            {
                Exception innerException = _innerException;
                // Reading Exception fills _innerException as a side effect, so the field is read
                // again after the call.
                if (innerException == null && Exception != null)
                {
                    innerException = _innerException;
                }
                return innerException;
            }
        }

        /// <summary>
        /// Message for the end User (extracted from LINQ)
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                string message = _errorMessage;
                // Same pattern as InnerException: touching Exception compiles and caches the
                // message, then the field is re-read.
                if (message == null && Exception != null)
                {
                    message = _errorMessage;
                }
                return message;
            }
        }

        private string CompileErrorMessage(AggregateException ex)
        {
            string message = null;
            if (ex != null)
            {
                // Example: leaf messages "A" and "B" with logging off give "A. B. Log was not
                // created, because this Setting is switched off".
                IEnumerable<string> enumMessages = ex.InnerExceptions.Where(y => !string.IsNullOrEmpty(y.Message)).Select(x => x.Message);
                // When no leaf has a non-empty message, the aggregate's own message is used
                // instead.
                if (enumMessages != null && enumMessages.Count() > 0) { message = string.Join(". ", enumMessages); }
                else { message = ex.Message ?? "Empty Error Message"; }
                message += LogMessage;
            }
            return message;
        }

        private Exception CompileInnerException(AggregateException ex)
        {
            Exception exception = null;
            if (ex != null)
            {
                var enumExceptions = ex.InnerExceptions;
                // The first leaf of the flattened aggregate is taken as the real cause. The
                // aggregate itself is used when there are no leaves.
                if (enumExceptions != null && enumExceptions.Count > 0) { exception = ex.InnerExceptions.FirstOrDefault(); }
                if (exception == null) { exception = ex; }
            }
            return exception;
        }

        #endregion

        #region Construction

        public NotifyTaskExecution(Task<TResult> measurementTask) : this(measurementTask, null) { }

        public NotifyTaskExecution(Task<TResult> measurementTask, ILogger logger) : this(measurementTask, logger, string.Empty) { }

        public NotifyTaskExecution(Task<TResult> measurementTask, ILogger logger, string header)
        {
            // An empty or null header is replaced, so OperationName is never empty for instances
            // built here.
            if (string.IsNullOrEmpty(header)) { header = "Operation with unknown Name"; }
            _operationName = header;

            // A null task leaves _task null, and every member tolerates that: Result is default,
            // IsCompleted and IsCanceled are false, and Exception is null.
            if (measurementTask != null) { _task = measurementTask; }
            _logger = logger;
        }

        #endregion

        #region ITask methods

        public void Start()
        {
            // Only a task that is still running gets a watcher. A completed or null task is
            // reported synchronously on the caller's thread.
            if (_task != null && !_task.IsCompleted)
            {
                // Fire-and-forget. Notifications for a running task are raised on a thread-pool
                // thread, so subscribers that touch a UI must marshal the call themselves.
                Task.Run(async () =>
                {
                    Task runner = WatchTaskAsync();
                    await runner.ConfigureAwait(false);

                    // Notifications are raised only after the watcher has finished, so
                    // _cancelledFromOperation already reflects any caught cancellation.
                    if (runner.IsCompleted) { CompileWatchTaskAsyncResult(); }
                });
            }
            else { CompileWatchTaskAsyncResult(); }
        }

        public override string ToString() { return OperationName; }

        private async Task WatchTaskAsync()
        {
            string taskName = "empty";
            try
            {
                if (_task != null)
                {
                    taskName = _task.ToString();
                    // Awaiting rethrows the task's first exception rather than its
                    // AggregateException. The AggregateException branch therefore only sees tasks
                    // whose stored exception is itself an aggregate.
                    await _task;
                }
            }
            catch (AggregateException ex)
            {
                // A cancellation anywhere among the flattened leaves marks the run canceled and
                // skips logging.
                foreach (Exception fexp in ex.Flatten().InnerExceptions)
                {
                    if (fexp is OperationCanceledException)
                    {
                        _cancelledFromOperation = true;
                        return;
                    }
                }
                if (_logger != null && _logger.IsInitialized)
                {
                    _logger.WriteErrorLog($"Error in execution of Task {taskName}", ex.ToString());
                }
            }
            catch (TaskCanceledException) { _cancelledFromOperation = true; }
            catch (OperationCanceledException) { _cancelledFromOperation = true; }
            catch (TimeoutException tex)
            {
                if (_logger != null && _logger.IsInitialized)
                {
                    _logger.WriteErrorLog($"Timeout in execution of Task {taskName}", tex.ToString());
                }
            }
            catch (Exception iex)
            {
                if (_logger != null && _logger.IsInitialized)
                {
                    _logger.WriteErrorLog($"Error in execution of Task {taskName}", iex.ToString());
                }
            }
        }

        //API Notification
        public event ExecutionChangedEventHandler ExecutionChanged;

        /// <summary>
        /// Protected raise helper for derived classes. The class's own notifications are sent by
        /// CompileWatchTaskAsyncResult.
        /// </summary>
        protected void OnPropertyChanged(ExecutionChangedEventArgs e)
        {
            ExecutionChanged?.Invoke(this, e);
        }

        private void CompileWatchTaskAsyncResult()
        {
            // The handler is copied to a local so that an unsubscribe between the check and the
            // calls cannot null it. With no subscribers nothing is raised.
            ExecutionChangedEventHandler ece = ExecutionChanged;
            if (ece == null) { return; }

            ece(this, new ExecutionChangedEventArgs("IsCompleted"));
            // IsCompleted always goes first, then exactly one branch. Cancellation is checked
            // before fault, so a canceled and faulted run reports only IsCanceled. A null task
            // falls through to Result.
            if (IsCanceled) { ece(this, new ExecutionChangedEventArgs("IsCanceled")); }
            else if (_task != null && _task.IsFaulted)
            {
                // Exception precedes ErrorMessage so that ErrorMessage is the closing
                // notification, as IsLastMessageInSequence expects.
                ece(this, new ExecutionChangedEventArgs("Exception"));
                ece(this, new ExecutionChangedEventArgs("ErrorMessage"));
            }
            else { ece(this, new ExecutionChangedEventArgs("Result")); }
        }

        /// <summary>
        /// Check if arrived message is the last message in the queue
        /// </summary>
        /// <param name="changed">Message</param>
        /// <returns>Is Last</returns>
        public bool IsLastMessageInSequence(ExecutionChangedEventArgs changed)
        {
            // For a null task IsCompleted is false, so this returns false even for the Result
            // notification that Start raises in that case.
            if (IsCompleted && changed != null)
            {
                if (changed.PropertyName == "Result"
                    || changed.PropertyName == "ErrorMessage"
                    || changed.PropertyName == "IsCanceled")
                { return true; }
            }
            return false;
        }

        #endregion
    }
}
