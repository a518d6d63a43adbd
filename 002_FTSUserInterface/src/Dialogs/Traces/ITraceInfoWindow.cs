/*
 * Declares a trace info window that raises close and trace-change events and can be closed by
 * callers.
 */
using System;
using RalleLin;

namespace FTSUserInterface.Dialogs.Traces
{
    public interface ITraceInfoWindow
    {
        event EventHandler CloseCallback;
        event EventHandler<TraceChangeEventArgs> OnChangeTrace;
        void CloseWindow();
    }
}
