/*
 * A background worker that can also be aborted and disposed.
 */
using System;
using RalleLin.Threading;

namespace FTSUserInterface.Scripting
{
    public interface IAbortableBackgroundWorker : IBackgroundWorker, IDisposable
    {
        void Abort();
    }
}
