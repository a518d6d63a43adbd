using System;
using System.Linq;
using RalleLin;
using LinePlot;

namespace DataPlot
{
    #region Movable Markers

    /// <summary>
    /// Represents a coordinate (level) Marker in the Graph.
    /// Internally, this type wraps a pair of (horizontal) HorizontalBars.
    /// Keep in mind that a level Marker always refers to the primary axis
    /// to the left (position 0) of the graph as its value.
    /// </summary>
    public class LevelMarker : MovableMarker
    {
        /// <summary>
        /// Holds the subscriber for the Value changed event.
        /// </summary>
        public MovableLevelMarkerValueChanged OnLevelMarkerValueChanged;

        private LinePlot.HorizontalBar m_marker;

        #region constructor
        /// <summary>
        /// </summary>
        public LevelMarker(LevelMarker other)
        {
            // Shares the other marker's bar rather than copying it. The Value assignment copies
            // the bar's value onto itself.
            LinePlot.HorizontalBar value = other.m_marker;
            this.m_marker = value;
            this.m_marker.Value = value.Value;
        }

        /// <summary>
        /// </summary>
        public LevelMarker(LinePlot.HorizontalBar marker)
        {
            m_marker = marker;
        }
        #endregion

        /// <summary>
        /// Gets or sets all (Movable) markers at once.
        /// </summary>
        public LevelMarkerValue Setup
        {
            set
            {
                // Rebinds to the setup's bar, then either enables it with both values or disables
                // it.
                m_marker = value.marker;

                if (value.enabled)
                {
                    EnableAt(value.value1, value.value2);
                }
                else
                {
                    Disable();
                }
            }
            get
            {
                LevelMarkerValue value = default(LevelMarkerValue);
                value.enabled = IsEnabled;
                value.value1 = Value1;
                value.value2 = m_marker.SecondaryValue;
                value.marker = m_marker;
                return value;
            }
        }

        /// <summary>The type of this Marker</summary>
        public override RalleLin.MovableMarker Type
        {
            get { return RalleLin.MovableMarker.Level; }
        }

        /// <summary>
        /// Gets or sets the current Marker position
        /// This also reenables a disabled movable line Marker
        /// </summary>
        public override double Position
        {
            get
            {
                double value = m_marker.Value;
                GC.KeepAlive(this);
                return value;
            }
            // Setting Position always moves the secondary value to 0.0. Any previous secondary
            // level is lost.
            set
            {
                EnableAt(value, 0.0);
            }
        }

        /// <summary>
        /// Get the value of this Marker as interpreted by a specified axis.
        /// <seealso cref="IMarker.GetValue"/>
        /// </summary>
        /// <param name="axis">The axis whose value to retrieve</param>
        /// <returns>the value of the Marker as specified by the axis</returns>
        public override double GetValue(PlotAxis axis)
        {
            switch (axis)
            {
                case PlotAxis.Left:
                    return Value1;
                case PlotAxis.Right:
                    return Value2;
                default:
                    string secondPart = "\' passed to LevelMarker. ";
                    throw new ArgumentException(
                        "Invalid axis \'" + axis.ToString() +
                        secondPart);
            }
        }

        #region LockTo methods

        #region LevelMarker specific methods and properties
        /// <summary>
        /// lock another LineMarker's position value to this Markers value
        /// <seealso cref="MovableMarker.LockTo"/>
        /// </summary>
        /// <param name="otherBar"></param>
        public void LockTo(LevelMarker otherBar)
        {
            this.m_marker.LockTo(otherBar.m_marker);
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// lock another LineMarker's position value to this Markers value or
        /// free from LockTo state if Value is null
        /// <seealso cref="MovableMarker.LockTo"/>
        /// </summary>
        /// <param name="other"></param>
        public override void LockTo(IMarker other)
        {
            // Same rules as the line marker: null unlocks, a marker locked to itself is ignored,
            // and a marker of a different type throws ArgumentException.
            if (null == other)
            {
                Unlock();
            }
            else if (other != this)
            {
                if (other.Type != Type)
                {
                    throw new System.ArgumentException(
                        "Invalid type of marker passed in LevelMarker.LockTo. ");
                }
                else
                {
                    LevelMarker o = other as LevelMarker;
                    if (null != o)
                    {
                        this.m_marker.LockTo(o.m_marker);
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        /// <summary>is this marker locked to another one, whcih one?</summary>
        public override bool IsLocked
        {
            get
            {
                bool val = m_marker.IsLocked();
                GC.KeepAlive(this);
                return val;
            }
        }

        /// <summary>
        /// the level Marker's Value of its primary bar
        /// </summary>
        /// <returns>value as a real number</returns>
        public double Value1
        {
            get
            {
                double val = m_marker.Value;
                GC.KeepAlive(this);
                return val;
            }
        }

        /// <summary>
        /// the level Marker's Value of its secondary bar
        /// </summary>
        /// <returns>value as a real number</returns>
        public double Value2
        {
            get
            {
                return m_marker.SecondaryValue;
            }
        }

        #region Movable Markers interface methods in a line Marker

        /// <summary>
        /// Move an enabled line Marker to value1 and value2 or enable
        /// line Marker and set its position at the same time
        /// </summary>
        /// <param name="value1">the position primary (left axis) position  to enable at</param>
        /// <param name="value2">the position of the secondary (left axis) position to enable at</param>
        public void EnableAt(double value1, double value2)
        {
            // The bar is always enabled, even if the values below are rejected. Example:
            // EnableAt(NaN, 1) shows the bar with its old values and raises no event.
            m_marker.Enable();
            if (!IsNotComparable(value1) && !IsNotComparable(value2))
            {
                // Both values are written, but the event fires only when at least one of them
                // actually changed.
                if (value1 != m_marker.Value || value2 != m_marker.SecondaryValue)
                {
                    m_marker.Value = value1;
                    m_marker.SecondaryValue = value2;
                    if (null != OnLevelMarkerValueChanged)
                    {
                        LinePlot.HorizontalBar bar = m_marker;
                        double secondaryValue = bar.SecondaryValue;
                        OnLevelMarkerValueChanged(bar.Value, secondaryValue);
                    }
                    GC.KeepAlive(this);
                }
            }
        }

        /// <summary>
        /// Enable line Marker and set its position at the same time
        /// </summary>
        /// <param name="value">the position  to enable at</param>
        public void EnableAt(double value, PlotAxis axis)
        {
            // Changes only one of the two bar values, selected by axis. Any axis other than
            // Secondary writes the primary value.
            m_marker.Enable();
            double val;
            if (axis == PlotAxis.Right)
            {
                val = m_marker.SecondaryValue;
            }
            else
            {
                val = m_marker.Value;
            }

            // A NaN or infinite input is ignored, leaving the bar enabled with its previous value.
            if (value != val && !IsNotComparable(value))
            {
                if (PlotAxis.Right == axis)
                {
                    m_marker.SecondaryValue = value;
                }
                else
                {
                    m_marker.Value = value;
                }
                if (null != OnLevelMarkerValueChanged)
                {
                    LinePlot.HorizontalBar bar = m_marker;
                    double secondaryValue = bar.SecondaryValue;
                    OnLevelMarkerValueChanged(bar.Value, secondaryValue);
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Enable the line Marker and set its position
        /// at the same time as in <b>moveTo MarkerPosition</b>
        /// </summary>
        /// <param name="value">the position to enable at</param>
        public void MoveTo(double value, PlotAxis axis)
        {
            EnableAt(value, axis);
        }

        /// <summary>
        /// Temporarily disables the line Marker to not appear on the plot.
        /// </summary>
        public override void Disable()
        {
            // The primary value is set to NaN, but the secondary value is kept. Because of that
            // NaN, the next EnableAt always sees a change and raises the event.
            m_marker.Disable();
            // use non comparable value to avoid calling the event function in the setter
            m_marker.Value = System.Double.NaN;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The wrapped horizontal bar.
        /// </summary>
        protected override LinePlot.IBar CurMarker()
        {
            return m_marker;
        }

        #endregion
    }
    #endregion
}
