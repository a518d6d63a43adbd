/*
 * Declares a handler delegate for execution-change notifications and a generic contract for a
 * startable operation. The contract exposes the operation's name, typed result, completion and
 * cancellation state and errors, plus a check whether a given change ends a sequence.
 */
using System;

namespace Thorlabs.SharedUtils.RunTask
{
    public delegate void ExecutionChangedEventHandler(object sender, ExecutionChangedEventArgs e);

    public interface INotifyTaskExecution<TResult>
    {
        event ExecutionChangedEventHandler ExecutionChanged;
        TResult Result { get; }
        string OperationName { get; }
        bool IsCompleted { get; }
        bool IsNotCompleted { get; }
        bool IsCanceled { get; }
        AggregateException Exception { get; }
        Exception InnerException { get; }
        string ErrorMessage { get; }
        void Start();
        bool IsLastMessageInSequence(ExecutionChangedEventArgs changed);
    }
}
