/*
 * Mirrors the members of System.Diagnostics.Stopwatch as an internal interface, so a different
 * timer can stand in for it.
 */
using System;

namespace RalleLin
{
    internal interface IStopwatch
    {
        TimeSpan Elapsed { get; }
        long ElapsedMilliseconds { get; }
        long ElapsedTicks { get; }
        bool IsRunning { get; }

        void Reset();
        void Restart();
        void Start();
        void Stop();
    }
}
