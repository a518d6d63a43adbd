/*
 * Trace change event data that also carries one boolean value, set once at construction.
 */
using System;
using RalleLin;

namespace FTSUserInterface.MainWindow
{
    public class TraceBooleanEventArgs : TraceChangeEventArgs
    {
        public TraceBooleanEventArgs(UInt32 traceIndex, bool value) : base(traceIndex)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
