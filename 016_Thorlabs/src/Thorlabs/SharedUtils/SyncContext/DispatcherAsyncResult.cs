/*
 * An IAsyncResult that is already complete when it is created and carries either a state object or
 * an exception captured from an operation that ran synchronously. EndInvoke checks the result's
 * type, allows ending it only once, rethrows any captured exception with its original stack trace,
 * and otherwise returns the state object. DispatcherTimerElapsed uses that state object to carry
 * an Invoke return value.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

using Thorlabs.SharedUtils.ErrorHandle;

namespace Thorlabs.SharedUtils.SyncContext
{
    public class DispatcherAsyncResult : IAsyncResult
    {
        readonly object _stateObject;

        ManualResetEvent _waitHandle;
        bool _endCalled;

        readonly ExceptionDispatchInfo _exceptionInfo;

        #region Properties

        public bool IsCompleted
        {
            get { return true; }
        }

        public WaitHandle AsyncWaitHandle
        {
            // The wait handle is created only on first access and starts signaled, since the
            // operation finished before this result existed.
            get { return LazyInitializer.EnsureInitialized(ref _waitHandle, () => new ManualResetEvent(true)); }
        }

        public object AsyncState
        {
            get { return _stateObject; }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        #endregion

        internal DispatcherAsyncResult(object asyncStateObject)
        {
            _stateObject = asyncStateObject;
        }

        internal DispatcherAsyncResult(Exception ex, object asyncStateObject)
        {
            // Capture keeps the original stack trace for the later rethrow in ThrowIfError.
            _exceptionInfo = ExceptionDispatchInfo.Capture(ex);
            _stateObject = asyncStateObject;
        }

        void ThrowIfError()
        {
            _exceptionInfo?.Throw();
        }

        internal static object EndInvoke(IAsyncResult asyncResult)
        {
            DispatcherAsyncResult dispatcherAsyncResult = asyncResult as DispatcherAsyncResult;
            // A null or foreign IAsyncResult, including the null BeginInvoke returns while busy,
            // ends up here as a CustomException.
            if (!(asyncResult is DispatcherAsyncResult))
            {
                throw new CustomException("Wrong result of synced operation");
            }
            if (dispatcherAsyncResult._endCalled)
            {
                throw new CustomException("Result of synced operation called twice");
            }
            // The flag is set before any captured error is rethrown, so a failed result also
            // cannot be ended twice.
            dispatcherAsyncResult._endCalled = true;
            dispatcherAsyncResult.ThrowIfError();

            return dispatcherAsyncResult.AsyncState;
        }
    }
}
