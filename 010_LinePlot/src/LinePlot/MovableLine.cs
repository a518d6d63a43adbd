using System;
using System.Drawing;
namespace LinePlot {
    /// <summary>
    /// Implements a movable line. In this version a tool tip may be displayed.
    /// <seealso cref="Line" />
    /// <seealso cref="IMovableShape" />
    /// </summary>
    public class MovableLine : Line, IMovableShape {
        /// <summary>
        /// Create a movable line with a tooltip.
        /// </summary>
        /// <param name="start">Start Point in meters</param>
        /// <param name="end">End Point in meters</param>
        /// <param name="allowedDragDirection">Allowed DragDirection</param>
        /// <param name="tooltip">Tooltip information, shown in extended shells</param>
        public MovableLine(PointD start, PointD end, DragDirection allowedDragDirection, string tooltip)
            : base(start, end, tooltip) {
            this.m_isMovable = true;
            this.m_dragDirection = allowedDragDirection;
            // Infinite bounds leave the allowed range unlimited.
            this.m_allowedRange = new RectangleD(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }

        /// <summary>
        /// Create a movable line.
        /// </summary>
        /// <param name="start">Start Point in meters</param>
        /// <param name="end">End Point in meters</param>
        /// <param name="allowedDragDirection">Allowed DragDirection</param>
        public MovableLine(PointD start, PointD end, DragDirection allowedDragDirection)
            : base(start, end) {
            this.m_isMovable = true;
            this.m_dragDirection = allowedDragDirection;
            this.m_allowedRange = new RectangleD(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }

        /// <inherit />
        public MovableLine(PointD start, PointD end)
            : base(start, end) {
            this.m_isMovable = true;
            this.m_dragDirection = DragDirection.MoveAny;
            this.m_allowedRange = new RectangleD(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }

        /// <inherit />
        public MovableLine()
            : base() {
            this.m_isMovable = true;
            this.m_dragDirection = DragDirection.MoveAny;
            this.m_allowedRange = new RectangleD(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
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
        /// <devdoc>This overwrites the normal Location of a Shape. It causes the OnMove event to be raised.</devdoc>
        public override PointD Location {
            get {
                return base.Location;
            }
            set {
                // The old point is kept so the event can report the old and new coordinate.
                PointD oldLocation = Location;
                // X is checked first; if both axes change, only the X change is reported, though
                // the whole point is stored. If neither changes, nothing is stored and no event is
                // raised.
                if (Math.Abs((double)(value.X - oldLocation.X)) > double.Epsilon) {
                    base.Location = value;
                    this.raise_OnMove(this, new MoveEventArgs(oldLocation.X, Location.X));
                } else if (Math.Abs((double)(value.Y - oldLocation.Y)) > double.Epsilon) {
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
                return this.m_isMovable;
            }
            set {
                this.m_isMovable = value;
            }
        }

        /// <inherit />
        public virtual DragDirection AllowedMoveDirection {
            get {
                return this.m_dragDirection;
            }
            set {
                this.m_dragDirection = value;
            }
        }

        /// <inherit />
        public virtual RectangleF ActiveRegion {
            get {
                return this.ScreenCoordinates;
            }
        }

        private bool m_isMovable;
        private DragDirection m_dragDirection;
        private RectangleD m_allowedRange;
    }
}
