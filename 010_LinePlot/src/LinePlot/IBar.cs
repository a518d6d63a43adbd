/*
 * Contract for a single plot bar: enabling it, optionally at a position, locking it to another
 * bar, and reading its pixel, value, index and direction.
 */
using System.Runtime.InteropServices;

namespace LinePlot
{
    public interface IBar
    {
        void Disable();

        void Enable();

        void EnableAt(double pos);

        bool Enabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
        }

        uint Index { get; set; }

        void LockTo(IBar otherBar);

        IBar LockedTo();

        [return: MarshalAs(UnmanagedType.U1)]
        bool IsLocked();

        void Unlock();

        uint Pixel { get; set; }

        double Value { get; set; }

        BarDirection Direction { get; }
    }
}
