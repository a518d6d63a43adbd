using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using RalleLin.Threading;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// One user interface thread for the tests of the main program, named as Module1.Main names
    /// the program's, so the plots and controllers that check for it take their UI-thread paths.
    /// </summary>
    internal static class MainGuiThread
    {
        private static readonly BlockingCollection<Action> s_work = Start();

        private static BlockingCollection<Action> Start()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                // Work posted back to the UI thread, such as a background worker's completion,
                // comes to this thread. Mono's WinForms context, which WinForms would install
                // here, sends it to the first thread that used WinForms, which in a test run may
                // be another one; the program itself has only its one UI thread.
                var marshal = new Control();
                marshal.CreateControl();
                var context = new ControlContext(marshal);
                foreach (Action action in work.GetConsumingEnumerable())
                {
                    bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
                    WindowsFormsSynchronizationContext.AutoInstall = false;
                    SynchronizationContext.SetSynchronizationContext(context);
                    try
                    {
                        action();
                    }
                    finally
                    {
                        WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                    }
                }
            });
            thread.Name = ThreadUtils.UserInterfaceThreadName;
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>
        /// Runs the test body on that thread and passes on what it throws.
        /// </summary>
        public static void Run(Action test)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                s_work.Add(() =>
                {
                    try
                    {
                        test();
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                });
                done.Wait();
            }
            if (null != error)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    /// <summary>
    /// Runs a body on a new STA thread of its own, as WinForms controls need, and passes on what it
    /// throws.
    /// </summary>
    internal static class StaThread
    {
        public static void Run(Action body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw new AggregateException(error);
        }
    }

    internal sealed class ControlContext : SynchronizationContext
    {
        private readonly Control _marshal;

        public ControlContext(Control marshal)
        {
            _marshal = marshal;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            _marshal.BeginInvoke(d, state);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            _marshal.Invoke(d, state);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
