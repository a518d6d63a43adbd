/*
 * Event data carrying a progress value fixed by the constructor, readable but not settable from
 * outside.
 */
using System;

namespace SelteTia
{
    public class OperationProgressEventArgs : EventArgs
    {
        public OperationProgressEventArgs(double percentProgress)
        {
            PercentProgress = percentProgress;
        }

        public double PercentProgress { get; private set; }
    }
}
