using System;
using System.Linq;
using RalleLin;
using LinePlot;

namespace DataPlot
{
    #region Movable Markers

    /// <summary>
    /// Represents a line Marker ("vertical Marker") in the Graph.
    /// Internally this type wraps an instance of a 
    /// <b>LinePlot.BasicBar</b>.
    /// Keep in mind that a line Marker always refers to the <b>primary</b>
    /// X axis on the <b>bottom</b> (position 0) of the graph.
    /// </summary>
    public class LineMarker : MovableMarker
    {
        /// <summary>
        /// Holds the subscriber for the Value changed event.
        /// </summary>
        public MovableLineMarkerValueChanged OnLineMarkerValueChanged;

        private LinePlot.VerticalBar m_marker;

        #region LockTo methods

            /// <summary>
            /// </summary>
        public LineMarker(LineMarker other)
        {
            LinePlot.VerticalBar value = other.m_marker;
            m_marker = value;
            m_marker.Value = other.m_marker.Value;
            m_value = other.m_value;
        }

        /// <summary>
        /// </summary>
        public LineMarker(LinePlot.VerticalBar marker)
        {
            m_marker = marker;
        }

        /// <summary>
        /// lock another LineMarker's position value to this Markers value
        /// <seealso cref="MovableMarker.LockTo"/>
        /// </summary>
        /// <param name="otherBar"></param>
        public void LockTo(LineMarker otherBar)
        {
            this.m_marker.LockTo(otherBar.m_marker);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// lock another LineMarker's position value to this Markers value or
        /// free from LockTo state if Value is null
        /// <seealso cref="MovableMarker.LockTo"/>
        /// </summary>
        /// <param name="other"></param>
        public override void LockTo(IMarker other)
        {
            // Null unlocks. Locking a marker to itself is silently ignored. A marker of another
            // type throws ArgumentException.
            if (null == other)
            {
                Unlock();
            }
            else if (other != this)
            {
                if (other.Type != Type)
                {
                    throw new System.ArgumentException(
                        "Invalid type of marker passed in LineMarker.LockTo. ");
                }
                else
                {
                    LineMarker o = other as LineMarker;
                    if (null != o)
                    {
                        this.m_marker.LockTo(o.m_marker);
                    }
                }
                GC.KeepAlive(this);
            }
        }
        #endregion

        /// <summary>
        /// </summary>
        public LineMarkerValue Setup
        {
            set
            {

                // Rebinds this wrapper to the bar carried in the setup before applying the state.
                LinePlot.VerticalBar bar = value.marker;
                m_marker = bar;

                if (value.enabled)
                {
                    bar.Enable();
                    // The bar is enabled before Position is set, so the value-changed event fires
                    // only for a visible marker.
                    this.Position = value.position;
                }
                else
                {
                    Disable();
                }
            }
            get
            {
                LineMarkerValue value = default(LineMarkerValue);
                value.enabled = IsEnabled;
                value.position = this.Position;
                value.marker = m_marker;
                return value;
            }
        }
        /// <summary>The type of this Marker</summary>
        public override RalleLin.MovableMarker Type
        {
            get { return RalleLin.MovableMarker.Line; }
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
            set
            {
                // The event fires only on a real change. If the stored value is NaN, the
                // comparison is always unequal, so setting any value raises the event.
                if (m_marker.Value != value)
                {
                    m_marker.Value = value;
                    if (null != OnLineMarkerValueChanged)
                    {
                        OnLineMarkerValueChanged(value);
                    }
                    GC.KeepAlive(this);
                }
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
            // Both axes return the Value property. That is the separate m_value field, not the
            // bar's position, and only the copy constructor ever sets it.
            switch (axis)
            {
                case PlotAxis.Left:
                    return Value;
                case PlotAxis.Right:
                    return Value;
                default:
                    string secondPart = "\' passed to LevelMarker. ";
                    throw new ArgumentException(
                        "Invalid axis \'" + axis.ToString() +
                        secondPart);
            }
        }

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

        private double m_value;
        public double Value
        {
            get
            {
                return this.m_value;
            }
            set
            {
                this.m_value = value;
            }
        }

        #region Movable Markers interface methods in a line Marker
        /// <summary>enable the line Marker and set its position</summary>
        /// <param name="position">the position  to enable at</param>
        public void EnableAt(double position)
        {
            m_marker.Enable();
            this.Position = position;
        }

        /// <summary>
        /// enable the line Marker and set its position
        /// at the same time as in <b>moveTo MarkerPosition</b>
        /// </summary>
        /// <param name="position">the position to enable at</param>
        public void MoveTo(double position)
        {
            m_marker.Enable();
            this.Position = position;
        }

        /// <summary>
        /// Disable this Marker to not appear on the plot.
        /// </summary>
        public override void Disable()
        {
            // The bar's value is written directly rather than through Position, so disabling never
            // raises OnLineMarkerValueChanged.
            m_marker.Disable();
            // use non comparable value to avoid calling the event function in the setter
            m_marker.Value = System.Double.NaN;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The wrapped vertical bar.
        /// </summary>
        protected override LinePlot.IBar CurMarker()
        {
            return m_marker;
        }

        #endregion
    }
    #endregion
}
