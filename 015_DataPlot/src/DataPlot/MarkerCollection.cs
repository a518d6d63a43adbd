using System;
using System.Linq;
using RalleLin;
using LinePlot;

namespace DataPlot
{
    #region Movable Markers

    /// <summary>
    /// Represents a user settable and movable Marker. The marker can be moved by the user
    /// or by the programm via the Position property.
    /// If you manipulate the plot you are encouraged to manipulate the markers via this
    /// class only. It wraps (hides) internals of the actual plot and provides
    /// a more stable interface in case we need to manipulate the plot control.
    /// </summary>
    public abstract class MovableMarker : IMarker
    {
        /// <summary>
        /// Subclasses wrap a plot bar through CurMarker, and IsEnabled, IsLocked and Unlock all
        /// read that bar.
        /// </summary>
        public MovableMarker()
        {
        }

        #region Marker Interface
        /// <summary>
        /// The type of this marker is in ourselves.
        /// <seealso cref="IMarker.Type"/>
        /// </summary>
        public abstract RalleLin.MovableMarker Type { get; }

        /// <summary>
        /// A <b>MovableMarker</b> may be <b>Enabled</b> (default state)
        /// or <b>Disabled</b> meening that the Marker is currently
        /// not visible in the plot display. The method <b>Disable</b> temporarily
        /// disables the Marker.
        /// Call <b>Disable</b> to make the Marker vanish from the plot display.
        /// Set the Position to an appropriate value to make it appear again and
        /// enable the default state of this Marker.
        /// </summary>
        public virtual bool IsEnabled
        {
            get
            {
                bool value = CurMarker().Enabled;
                GC.KeepAlive(this);
                return value;
            }
        }

        /// <summary>
        /// The position of the Marker, if enabled.
        /// <seealso cref="IMarker.Position"/>
        /// </summary>
        public abstract double Position { get; set; }

        /// <summary>
        /// Get the value of this Marker as interpreted by a specified axis.
        /// <seealso cref="IMarker.GetValue"/>
        /// </summary>
        /// <param name="axis">The axis whose value to retrieve</param>
        /// <returns>the value of the Marker as specified by the axis</returns>
        public abstract double GetValue(PlotAxis axis);

        /// <summary>
        /// Locks this <b>MovableMarker</b>'s value to the specified one of
        /// the same type.
        /// <seealso cref="MovableMarker.Position"/>
        /// </summary>
        /// <param name="other">the other Marker to lock to or
        /// null to unlock from another Marker</param>
        public abstract void LockTo(IMarker other);

        /// <summary>
        /// is this marker locked to another one, which one?
        /// <seealso cref="IMarker.IsLocked"/>
        /// </summary>
        public virtual bool IsLocked
        {
            get
            {
                bool val = CurMarker().IsLocked();
                GC.KeepAlive(this);
                return val;
            }
        }

        /// <summary>
        /// unlock from another Marker (if locked)
        /// <seealso cref="MovableMarker.LockTo"/>
        /// </summary>
        public virtual void Unlock()
        {
            CurMarker().Unlock();
        }

        #endregion

        /// <summary>
        /// Temporarily disable this marker to "remove" it from the Plot
        /// display. You should set the Position to cause the movable marker
        /// to (re)appear in the plot display but there is no need to call
        /// Enable in order to get a Marker, which was recently disabled
        /// with a call to Disable, visible (and appear in its last state)
        /// in the plot display.
        /// </summary>
        public abstract void Disable();

        /// <summary>
        /// The plot bar wrapped by this marker.
        /// </summary>
        protected abstract IBar CurMarker();

        /// <summary>
        /// Check if the value is not comparable, i.e. it is "NaN" or "Infinity".
        /// </summary>
        /// <param name="value">the value to check for comparability</param>
        /// <returns>true if not comparable (i.e. NaN or infinity), false if comparable</returns>
        protected bool IsNotComparable(double value)
        {
            bool retVal = (double.IsNaN(value) || double.IsInfinity(value));
            GC.KeepAlive(this);
            return retVal;
        }
    }
    #endregion
}
