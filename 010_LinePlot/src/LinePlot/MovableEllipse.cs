using System;
using System.Drawing;
namespace LinePlot {
    /// <summary>
    /// Represents a circle or ellipse of a given center, horizontal and vertical radii in meters. This is a moveable variant of the ellipse.
    /// <seealso cref="Ellipse" />
    /// <seealso cref="IMovableShape" />
    /// </summary>
    public class MovableEllipse : Ellipse, IMovableShape {
        /// <summary>
        /// Create an ellipse at the given center with the given horizontal and vertictical radius that may be moved by the user.
        /// </summary>
        /// <param name="center">Center of the ellipse</param>
        /// <param name="horizontalRadius">Horizontal radius of them eellipse in meters</param>
        /// <param name="verticalRadius">Vertical radius of the ellipse in meters</param>
        /// <param name="allowedDragDirection">Allowed dragdirection of the ellipse</param>
        public MovableEllipse(PointD center, double horizontalRadius, double verticalRadius, DragDirection allowedDragDirection)
            : base(center, horizontalRadius, verticalRadius) {
            this.m_isMovable = true;
            this.m_dragDirection = allowedDragDirection;
            // Infinite bounds leave the allowed range unlimited; note the third and fourth values
            // are width and height.
            this.m_allowedRange = new RectangleD(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }

        /// <summary>
        /// Create a circle of the given radius at the given center position that may be moved by the user.
        /// </summary>
        /// <param name="center">Center of the circle</param>
        /// <param name="radius">Radius of the circle in meters</param>
        /// <param name="allowedDragDirection">Allowed dragdirection of the ellipse</param>
        public MovableEllipse(PointD center, double radius, DragDirection allowedDragDirection)
            : base(center, radius) {
            this.m_isMovable = true;
            this.m_dragDirection = allowedDragDirection;
            this.m_allowedRange = new RectangleD(double.NegativeInfinity, double.NegativeInfinity, double.PositiveInfinity, double.PositiveInfinity);
        }

        /// <inherit />
        public MovableEllipse()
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
            // Copies the delegate first so a handler removed between the check and the call cannot
            // cause a null call.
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
                // Unlike MovableLine, the event is raised on every set, even with an unchanged
                // value, and the args are null, so handlers must not read them.
                base.Location = value;
                this.raise_OnMove(this, null);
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
                // The hit area is the last screen rectangle stored on the shape, so it is only
                // current after a draw has set ScreenCoordinates.
                return this.ScreenCoordinates;
            }
        }

        private bool m_isMovable;
        private DragDirection m_dragDirection;
        private RectangleD m_allowedRange;
    }
}
