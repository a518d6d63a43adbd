/*
 * An ISynchronizeInvoke that runs delegates synchronously on the calling thread and drops calls
 * that overlap a running one. A lock-guarded _isBusy flag is set on entry and cleared when the
 * call ends; an overlapping BeginInvoke or Invoke returns null without running the delegate.
 * BeginInvoke calls an ElapsedEventHandler directly with its sender and ElapsedEventArgs and sends
 * any other delegate through Invoke. It wraps the outcome or the thrown exception in an
 * already-completed DispatcherAsyncResult, which EndInvoke unwraps.
 */
using System;
using System.Timers;
using System.Reflection;
using System.ComponentModel;

namespace Thorlabs.SharedUtils.SyncContext
{
    public class DispatcherTimerElapsed : ISynchronizeInvoke
    {
        readonly object _syncObject = new object();
        bool _isBusy;

        public bool InvokeRequired
        {
            // Always true, so callers route every call through BeginInvoke or Invoke and the busy
            // check.
            get { return true; }
        }

        void InvokeElapsedEvent(ElapsedEventHandler method, object[] args)
        {
            try
            {
                // Arguments must be [sender, ElapsedEventArgs]. Anything else throws
                // ArgumentException, which BeginInvoke stores in its result.
                if (args != null && args.Length >= 2 && args[1] != null)
                {
                    ElapsedEventArgs e = args[1] as ElapsedEventArgs;
                    if (e != null)
                    {
                        method(args[0], e);
                        return;
                    }
                }
                throw new ArgumentException("ElapsedEventHandler invoked with invalid arguments");
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Clears the busy flag that BeginInvoke set, even when the handler throws.
                lock (_syncObject)
                {
                    _isBusy = false;
                }
            }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            lock (_syncObject)
            {
                // While busy, the call is dropped and null is returned instead of an IAsyncResult.
                if (_isBusy)
                {
                    return null;
                }
                else
                {
                    _isBusy = true;
                }
            }

            try
            {
                ElapsedEventHandler eventHandler = method as ElapsedEventHandler;

                if (eventHandler != null)
                {
                    InvokeElapsedEvent(eventHandler, args);
                    return new DispatcherAsyncResult(null);
                }

                // The flag is released before calling Invoke because Invoke claims it itself. Left
                // set, Invoke would see it busy and return null.
                lock (_syncObject)
                {
                    _isBusy = false;
                }
                return new DispatcherAsyncResult(Invoke(method, args));
            }
            catch (Exception ex)
            {
                // Exceptions from either path are captured and rethrown later by EndInvoke.
                return new DispatcherAsyncResult(ex, null);
            }
        }

        public object EndInvoke(IAsyncResult result)
        {
            return DispatcherAsyncResult.EndInvoke(result);
        }

        public object Invoke(Delegate method, object[] args)
        {
            lock (_syncObject)
            {
                if (_isBusy)
                {
                    // A dropped call returns null, which callers cannot tell apart from a delegate
                    // that returned null.
                    return null;
                }
                else
                {
                    _isBusy = true;
                }
            }

            try
            {
                // DynamicInvoke wraps exceptions thrown by the delegate in
                // TargetInvocationException.
                return method.DynamicInvoke(args);
            }
            catch (TargetInvocationException ex)
            {
                if (ex != null && ex.InnerException != null)
                {
                    // Throws the inner error so callers see the delegate's own exception.
                    throw ex.InnerException;
                }
                else
                {
                    throw;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Clears the flag on success and on failure.
                lock (_syncObject)
                {
                    _isBusy = false;
                }
            }

        }
    }
}
