/*
 * Models two groups of draggable marker bars on a plot: a vertical collection and a horizontal
 * collection, each building exactly two bars in its constructor and sharing one color. A bar holds
 * an enabled flag, an index, a cached screen pixel and a data value. The renderer writes Pixel,
 * and GetClosestEnabledBar reads it to pick the bar nearest a pointer position. Bars of the same
 * kind can be locked into pairs, with both sides of the link set and cleared together. The
 * horizontal collection derives each enabled bar's SecondaryValue from a zoom range and raises
 * BarPositionChange once per updated bar.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace LinePlot
{
    /// <summary>
    /// An abstract class for a BarCollection
    /// A BarCollection represents a group of movable bars that all share the same color and direction.
    /// </summary>
    public abstract class BarCollection : IBarCollection
    {
        /// <summary>
        /// Multicast handler list behind BarPositionChange; it is null until the first handler is
        /// added.
        /// </summary>
        private OnBarPositionChanged m_barPositionChange;
        private Color m_color;

        public abstract IBar GetBar(int idx);

        // Get a bar from this collection
        [SpecialName]
        public abstract IBar op_Subscript(int idx);

        /// <summary>
        /// Forwards to op_Subscript, so subclasses implement the lookup once and the indexer and
        /// GetBar stay consistent.
        /// </summary>
        public IBar this[int idx] => op_Subscript(idx);

        public virtual event OnBarPositionChanged BarPositionChange
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a handler while the immutable delegate list is replaced.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_barPositionChange = (OnBarPositionChanged)Delegate.Combine(m_barPositionChange, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_barPositionChange = (OnBarPositionChanged)Delegate.Remove(m_barPositionChange, value);
                GC.KeepAlive(this);
            }
        }
        [SpecialName]
        protected virtual void raise_BarPositionChange(int barNum)
        {
            // Reading the field into a local first means a handler removed on another thread
            // between the check and the call cannot cause a null invocation.
            OnBarPositionChanged barPositionChangedEventHandler = m_barPositionChange;
            barPositionChangedEventHandler?.Invoke(barNum);
        }
        public virtual Color Color
        {
            get
            {
                return m_color;
            }
            set
            {
                m_color = value;
            }
        }

        /// <summary>
        /// Fixed at two to match the two-element arrays the subclasses build; GetClosestEnabledBar
        /// and UpdateSecondaryValue both loop to this count.
        /// </summary>
        public virtual int Count()
        {
            return 2;
        }
        /// <summary>
        /// Returns the enabled bar whose cached pixel lies strictly within maxDistance of
        /// pixelPosition. When two bars qualify, the nearer bar wins.
        /// It returns null if no bar qualifies.
        /// </summary>
        public virtual IBar GetClosestEnabledBar(int pixelPosition, double maxDistance)
        {
            IBar closestBar = null;
            // The limit shrinks to each accepted distance, e.g. pixelPosition 100, maxDistance 10:
            // a bar at 95 is taken (5), then a bar at 103 replaces it (3).
            double closestDistance = maxDistance;
            for (int i = 0; i < Count(); i++)
            {
                IBar bar = GetBar(i);
                // The comparison is strict, so a bar exactly maxDistance away is rejected, and on
                // equal distances the lower index is kept.
                if (bar.Enabled &&
                    Math.Abs((int)bar.Pixel - pixelPosition) < closestDistance)
                {
                    closestDistance = Math.Abs((int)bar.Pixel - pixelPosition);
                    closestBar = bar;
                }
            }
            GC.KeepAlive(this);
            return closestBar;
        }
    }

    /// <summary>
    /// An abstract class for a basic movable bar
    /// </summary>
    public abstract class BasicMovableBar : IBar
    {
        private bool m_on;
        private uint m_index;
        private uint m_pixel;
        private double m_value;

        /// <summary>
        /// A new bar starts disabled and unlocked, with Pixel 0 and Value -1.
        /// </summary>
        public BasicMovableBar(uint idx)
        {
            m_index = idx;
            m_pixel = 0;
            m_value = -1;
            m_on = false;
        }
        // Methods to be implemented by sub-classes
        public abstract void EnableAt(double pos);

        public abstract void LockTo(IBar otherBar);

        public abstract IBar LockedTo();

        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsLocked();

        public abstract void Unlock();

        public abstract BarDirection Direction { get; }

        // Virtual methods implementation
        public virtual void Disable()
        {
            // Unlock also clears the partner's link, so disabling one bar frees both bars of a
            // locked pair.
            m_on = false;
            // A disabled bar should be left unlocked
            Unlock();
        }
        public virtual void Enable()
        {
            m_on = true;
        }

        public virtual bool Enabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_on;
            }
        }
        public virtual uint Index
        {
            get
            {
                return m_index;
            }
            set
            {
                m_index = value;
            }
        }
        /// <summary>
        /// Written by the renderer on each draw: the clamped screen coordinate, or uint.MaxValue
        /// when the value lies outside the zoom range.
        /// </summary>
        public virtual uint Pixel
        {
            get
            {
                return m_pixel;
            }
            set
            {
                m_pixel = value;
            }
        }
        /// <summary>
        /// Starts at -1; HorizontalBar.EnableAt stores its position here, while
        /// VerticalBar.EnableAt resets it to -1.
        /// </summary>
        public virtual double Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }

    /// <summary>
    /// A movable vertical bar
    /// </summary>
    public class VerticalBar : BasicMovableBar
    {
        /// <summary>
        /// Receives the argument of EnableAt; the renderer positions vertical bars from Value, not
        /// from this field.
        /// </summary>
        public double position;

        private VerticalBar lockedTo;

        public VerticalBar(uint idx)
            : base(idx)
        {
            position = -1;
            lockedTo = null;
        }
        public override void EnableAt(double pos)
        {
            Enable();
            position = pos;
            Value = -1;
            // Enabling through this method also drops this bar's side of any lock, without
            // touching the partner.
            lockedTo = null;
        }

        public override void LockTo(IBar otherBar)
        {
            if (null == otherBar)
            {
                throw new System.ArgumentNullException("otherBar", "Cannot lock a bar to a null bar. To unlock call Unlock instead. ");
            }
            // The as cast yields null for another bar type, so a type mismatch becomes the
            // ArgumentException below rather than a cast exception.
            VerticalBar bar = otherBar as VerticalBar;
            if (null == bar)
            {
                throw new System.ArgumentException("Cannot lock a bar to a bar of another type. ", "otherBar");
            }
            // Both links are set so LockedTo and IsLocked agree from either bar of the pair.
            lockedTo = bar;
            bar.lockedTo = this;
        }

        public override IBar LockedTo()
        {
            return lockedTo;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsLocked()
        {
            return !(null == lockedTo);
        }

        public override void Unlock()
        {
            // Clearing through the partner keeps the pair symmetric; on an unlocked bar this does
            // nothing.
            VerticalBar oldLock = lockedTo;
            if (null != oldLock)
            {
                oldLock.lockedTo = null;
                lockedTo = null;
            }
        }

        public override BarDirection Direction
        {
            get
            {
                return BarDirection.BAR_VERTICAL;
            }
        }
    }

    /// <summary>
    /// A collection of vertical bars
    /// </summary>
    public class VerticalBarCollection : BarCollection
    {
        private VerticalBar[] m_bar;

        public VerticalBarCollection()
        {
            // Bar indices 0 and 1 match their array slots and the count of two from Count.
            m_bar = new VerticalBar[2];
            for (int i = 0; i < 2; ++i)
                m_bar[i] = new VerticalBar((uint)i);
        }

        public override IBar GetBar(int idx)
        {
            return op_Subscript(idx);
        }
        [SpecialName]
        public override IBar op_Subscript(int idx)
        {
            return m_bar[idx];
        }
    }

    /// <summary>
    /// A horizontal bar
    /// </summary>
    public class HorizontalBar : BasicMovableBar
    {
        /// <summary>
        /// Either derived from Value by UpdateSecondaryValue or given directly by the two-argument
        /// EnableAt; -1 means unset.
        /// </summary>
        public double SecondaryValue;

        private HorizontalBar lockedTo;

        public HorizontalBar(uint idx)
            : base(idx)
        {
            SecondaryValue = -1;
        }
        /// <summary>
        /// Unlike the one-argument form, this leaves SecondaryValue as given instead of resetting
        /// it, and neither form changes the lock.
        /// </summary>
        public virtual void EnableAt(double pos1, double pos2)
        {
            Enable();
            Value = pos1;
            SecondaryValue = pos2;

        }
        public override void EnableAt(double pos)
        {
            Enable();
            Value = pos;
            SecondaryValue = -1;
        }

        public override void LockTo(IBar otherBar)
        {
            if (null == otherBar)
            {
                throw new System.ArgumentNullException("otherBar", "Cannot lock a bar to a null bar. To unlock call Unlock instead. ");
            }
            // The type pattern tests and casts in one step; a bar of another type throws instead
            // of locking.
            if (!(otherBar is HorizontalBar bar))
            {
                throw new System.ArgumentException("Cannot lock a bar to a bar of another type. ", "otherBar");
            }
            lockedTo = bar;
            bar.lockedTo = this;
        }

        public override IBar LockedTo()
        {
            return lockedTo;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool IsLocked()
        {
            return !(null == lockedTo);
        }

        public override void Unlock()
        {
            HorizontalBar oldLock = lockedTo;
            if (null != oldLock)
            {
                oldLock.lockedTo = null;
                lockedTo = null;
            }
        }

        public override BarDirection Direction
        {
            get
            {
                return BarDirection.BAR_HORIZONTAL;
            }
        }
    }

    /// <summary>
    /// A collection of horizontal bars
    /// </summary>
    public class HorizontalBarCollection : BarCollection
    {
        private HorizontalBar[] m_bar;

        public HorizontalBarCollection()
        {
            m_bar = new HorizontalBar[2];
            for (int i = 0; i < 2; ++i)
                m_bar[i] = new HorizontalBar((uint)i);
        }
        /// <summary>
        /// Linearly maps each enabled bar's Value from the range in row 0 to the range in row 1,
        /// e.g. x range [0,10], y range [100,200], Value 5 gives (5-0)*100/10+100 = 150.
        /// </summary>
        public void UpdateSecondaryValue(double[,] zoomRange)
        {
            for (int i = 0; i < Count(); i++)
            {
                if (m_bar[i].Enabled)
                {
                    double deltaX = zoomRange[0, 1] - zoomRange[0, 0];
                    double deltaY = zoomRange[1, 1] - zoomRange[1, 0];

                    double xStart = zoomRange[0, 0];
                    double yStart = zoomRange[1, 0];

                    double tmp = (m_bar[i].Value - xStart) * deltaY;
                    // With doubles, a zero-width x range gives infinity or NaN here instead of
                    // throwing.
                    tmp = tmp / deltaX;

                    double yPos = tmp + yStart;

                    m_bar[i].SecondaryValue = yPos;

                    // Raised per bar after its value is stored, so a handler reading
                    // SecondaryValue sees the new value; disabled bars raise nothing.
                    this.raise_BarPositionChange(i);
                }
            }
        }
        public override IBar GetBar(int idx)
        {
            return op_Subscript(idx);
        }

        [SpecialName]
        public override IBar op_Subscript(int idx)
        {
            // An idx outside 0 and 1 throws IndexOutOfRangeException.
            return m_bar[idx];
        }
    }
}
