/*
 * Keeps a process-wide stack of cleanup handlers and runs them when the application domain unloads
 * or the process exits. The static constructor creates the lock and the single instance. The
 * private constructor subscribes SingletonDomainUnload to both events. AddHandler pushes handlers
 * under the lock. SingletonDomainUnload takes the same lock and calls every handler, in stack
 * order, so the most recently added handler runs first.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Threading;
using System.Collections;
using System.Security;

namespace CrtImplementationDetails
{
    class ModuleUninitializer : Stack
    {
        // Methods
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            // Prepares the region so that the finally block can run even under resource pressure.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                // lockTaken is set only if the lock is acquired, so the finally block releases
                // only a lock it holds.
                Monitor.Enter(_lock, ref lockTaken);
                // Prepares the delegate now, so that running it during unload does not need fresh
                // preparation.
                RuntimeHelpers.PrepareDelegate(handler);
                Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        [SecurityCritical]
        static ModuleUninitializer()
        {
            // The lock is created before the instance, so it exists before any AddHandler call can
            // reach it.
            _lock = new Object();
            _ModuleUninitializer = new ModuleUninitializer();
        }

        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // One delegate serves both events.
            EventHandler handler = new EventHandler(SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        [PrePrepareMethod, SecurityCritical]
        private void SingletonDomainUnload(Object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                Monitor.Enter(_lock, ref lockTaken);
                // Enumerating a Stack yields the top first: handlers added A then B run as B then
                // A.
                foreach (EventHandler handler in this)
                {
                    handler(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lock);
                }
            }
        }

        // Fields
        static Object _lock;
        /// <summary>
        /// The single instance, created once by the static constructor.
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;
    }
}
