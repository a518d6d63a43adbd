using System;
using System.Drawing;

namespace LinePlot {
    /// <summary>
    /// Implements a region that may be moved by the user. This is a base class. Subclasses must provide the allowed move direction and the active region. Otherwise this is a rectangle.
    /// </summary>
    public abstract class MovableRegion : RectangleShape, IMovableShape {
        /// <summary>
        /// Create a movable region area at the given location and with the given size in meters.
        /// </summary>
        /// <param name="x">X Coordinate for the bottom left corner of the region</param>
        /// <param name="y">Y Coordinate for the bottom left corner of the region</param>
        /// <param name="width">Region width</param>
        /// <param name="height">Region height</param>
        protected MovableRegion(double x, double y, double width, double height)
            : base(x, y, width, height) {
            this.m_IsUserMovable = true;
            // Unlike the other movable shapes, the range is a large finite box, starting at minus
            // one billion with width and height of ten billion.
            this.m_allowedRange = new RectangleD(-1000000000, -1000000000, 10000000000, 10000000000);
        }

        /// <inherit />
        [method: System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public virtual event EventHandler<MoveEventArgs> OnMove;

        /// <summary>
        /// Raised when the Movable shape is moved.
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event args</param>
        [System.Runtime.CompilerServices.SpecialName]
        protected virtual void raise_OnMove(object sender, MoveEventArgs e) {
            EventHandler<MoveEventArgs> hh = this.OnMove;
            if (hh != null) {
                hh(sender, e);
            }
        }

        /// <inherit />
        public override PointD Location {
            get {
                return base.Location;
            }
            set {
                PointD oldLocation = Location;
                // Same rule as MovableLine: an X change wins and reports only X; a Y-only change
                // reports Y; an unchanged point stores nothing and raises no event.
                if (Math.Abs((double)(value.X - oldLocation.X)) > double.Epsilon) {
                    base.Location = value;
                    this.raise_OnMove(this, new MoveEventArgs(oldLocation.X, Location.X));
                } else if (Math.Abs((double)(value.Y - Location.Y)) > double.Epsilon) {
                    base.Location = value;
                    this.raise_OnMove(this, new MoveEventArgs(oldLocation.Y, Location.Y));
                }
            }
        }

        /// <inherit />
        public virtual RectangleD AllowedRange {
            get {
                return this.m_allowedRange;
            }
            set {
                this.m_allowedRange = value;
            }
        }

        /// <inherit />
        public virtual bool IsUserMovable {
            get {
                return this.m_IsUserMovable;
            }
            set {
                this.m_IsUserMovable = value;
            }
        }

        /// <inherit />
        public abstract DragDirection AllowedMoveDirection { get; set; }

        /// <inherit />
        public abstract RectangleF ActiveRegion { get; }

        private bool m_IsUserMovable;
        private RectangleD m_allowedRange;
    }
}
