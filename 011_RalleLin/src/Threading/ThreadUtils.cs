using System;
using System.Threading;
using System.Diagnostics.Contracts;

namespace RalleLin.Threading
{
    /// <summary>
    /// Includes some utilties for tracking threads.
    /// </summary>
    public static class ThreadUtils
    {
        /// <summary>
        /// The thread name that we look for when checking if we are on the user interface thread.
        /// </summary>
        public readonly static string UserInterfaceThreadName = "MainGUI";

        /// <summary>
        /// Access the name of the current thread
        /// </summary>
        public static string CurrentThreadName
        {
            get
            {
                return Thread.CurrentThread.Name;
            }
            set
            {
                Thread.CurrentThread.Name = value;
            }
        }

        /// <summary>
        /// Determine whether the current code is running on the user interface thread.
        /// </summary>
        public static bool IsUiThread
        {
            get
            {
                // The check compares thread names, so it only works if the UI thread was named
                // with UserInterfaceThreadName at startup.
                return UserInterfaceThreadName.Equals(Thread.CurrentThread.Name);
            }
        }

        /// <summary>
        /// Wait until the specified condition is fulfilled or the timeout expires.
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="timeout"></param>
        public static void WaitForCondition(Func<bool> condition, int timeout)
        {
            // Elapsed time is estimated as 50 ms per poll and ignores time spent in the condition,
            // so real waits can exceed timeout.
            int counter = 0;
            while (!condition.Invoke())
            {
                counter += 50;

                // The timeout is in milliseconds; a timeout of 50 or less returns after a single
                // failed check without sleeping.
                if (counter >= timeout)
                {
                    return;
                }

                Thread.Sleep(50);
            }
        }
    }
}
