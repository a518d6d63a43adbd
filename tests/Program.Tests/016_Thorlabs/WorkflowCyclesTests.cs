/*
 * Runs a one-task workflow on its timer and checks that the task is started exactly once. The
 * finish handler blocks for half a second while the timer keeps ticking, and a run that has
 * already reached the end of its list must not start the task again during that time. The handler
 * sets an event that the test waits on, up to thirty seconds, before it stops the workflow.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.SharedUtils.RunTask;
using Xunit;

namespace Program.Tests.SharedUtilsTests
{
    /// <summary>
    /// The timer-driven workflow that runs the device-manager tasks in list order.
    /// </summary>
    public class WorkflowCyclesTests
    {
        [Fact]
        public void RunThatReachedTheListEndStartsNoTaskWhileItsFinishIsStillHandled()
        {
            int started = 0;
            // The task body runs on the thread pool, so it counts starts with Interlocked. The
            // final check uses Volatile.Read to get the latest count.
            var scan = new TaskCycle(true, () => Task.Run(() => Interlocked.Increment(ref started)), "Scan");
            var workflow = new WorkflowCycles(new List<KeyValuePair<TaskCycle, bool>> { new KeyValuePair<TaskCycle, bool>(scan, true) }, null);
            using (var finished = new ManualResetEventSlim())
            {
                // The timer keeps ticking while the subscribers handle the end of the run.
                workflow.WorkflowRunFinished += (sender, nextDue) =>
                {
                    Thread.Sleep(500);
                    finished.Set();
                };
                workflow.Start();
                try
                {
                    Assert.True(finished.Wait(TimeSpan.FromSeconds(30)));
                }
                finally
                {
                    workflow.Stop();
                }
            }

            Assert.Equal(1, Volatile.Read(ref started));
        }
    }
}
