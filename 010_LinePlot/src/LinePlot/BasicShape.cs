using System.Drawing;

namespace LinePlot {
    /// <summary>
    /// Base class that is common across several shapes and there for can thus be shared. This is an object-oriented decision mainly. The alternative would be functional code that caters to the lowest common denominator. In this case and for the other shapes as well, this may quickly become impratical.
    /// </summary>
    public abstract class BasicShape : IShape {
        /// <inherit />
        public abstract void Draw(Graphics destination, Brush interiorBrush, Pen outlinePen, RectangleF boundingRect, Size screenSize);

        /// <summary>
        /// Constructor creates a BasicShape that has tooltip information that can be displayed to the user.
        /// </summary>
        /// <param name="tooltip">Text to be displayed when the user hovers over the shape.</param>
        public BasicShape(string tooltip) {
            // Both constructors set the same defaults; keep them in step when one changes. Only
            // the tooltip differs, and it is null here unless passed in.
            this.m_axis = VerticalAxis.Primary;
            this.m_bgColor = Color.Black;
            this.m_foregroundColor = Color.Black;
            this.m_fixedSize = false;
            this.m_lineWidth = 1.0f;
            this.Tag = null;
            this.Name = "None";
            this.m_tooltip = tooltip;
        }

        /// <summary>
        /// Basic constructor sets up the minimum set of member variables.
        /// </summary>
        public BasicShape() {
            this.m_bgColor = Color.Black;
            this.m_foregroundColor = Color.Black;
            this.m_axis = VerticalAxis.Primary;
            this.m_fixedSize = false;
            this.m_lineWidth = 1.0f;
            this.Tag = null;
            this.Name = "None";
            this.m_tooltip = null;
        }

        /// <summary>
        /// Define the center point of the shape. In most cases this will also provide the physical location.
        /// </summary>
        public virtual PointD Location {
            get {
                return this.m_location;
            }
            set {
                this.m_location = value;
            }
        }


        /// <summary>
        /// Definethe size of the shape. In most cases this will also provide the physical size.
        /// </summary>
        public virtual SizeD Size {
            get {
                return this.m_size;
            }
            set {
                this.m_size = value;
            }
        }


        /// <summary>
        /// If this property is true then switching plotting areas will not result in a scaling of the shape.
        /// </summary>
        public virtual bool FixedSize {
            get {
                return this.m_fixedSize;
            }
            set {
                this.m_fixedSize = value;
            }
        }


        /// <summary>
        /// Color used to paint the interior of the shape. May be ignored.
        /// </summary>
        public virtual Color BackgroundColor {
            get {
                return this.m_bgColor;
            }
            set {
                this.m_bgColor = value;
            }
        }


        /// <summary>
        /// Color used to paint the outline of the shape.
        /// </summary>
        public virtual Color ForegroundColor {
            get {
                return this.m_foregroundColor;
            }
            set {
                this.m_foregroundColor = value;
            }
        }


        /// <summary>
        /// Line width of the outline of the shape.
        /// </summary>
        public virtual float LineWidth {
            get {
                return this.m_lineWidth;
            }
            set {
                this.m_lineWidth = value;
            }
        }


        /// <summary>
        /// A primary shape is associated with the primary vertical axis, a secondary shape with the secondary.
        /// </summary>
        public virtual VerticalAxis Axis {
            get {
                return this.m_axis;
            }
            set {
                this.m_axis = value;
            }
        }


        /// <summary>
        /// Is this shape in the visible region of the plot?
        /// </summary>
        /// <param name="xMin">Minimum visible X value</param>
        /// <param name="xMax">Maximim visible X value</param>
        /// <param name="yMin">Minimum visible Y value</param>
        /// <param name="yMax">Maximim visible Y value</param>
        /// <returns>True or false depending on if the shape is visible in the visible region.</returns>
        public virtual bool IsVisible(double xMin, double xMax, double yMin, double yMax) {
            // Only the center point is tested, so a large shape whose center lies just outside the
            // range counts as invisible even when part of it would show.
            if (((this.Location.X >= xMin) &&
                        (this.Location.X <= xMax)) &&
                        (this.Location.Y >= yMin)) {
                return (this.Location.Y <= yMax);
            } else {
                return false;
            }

        }

        /// <inherit />
        public virtual RectangleD GetArea() {
            // Location is the center, so the area starts half a size back on each axis. Example:
            // center (10, 4), size 6 by 2 gives a rectangle from (7, 3), 6 wide and 2 high.
            return new RectangleD((this.Location.X - (this.Size.Width * 0.5)), (this.Location.Y - (this.Size.Height * 0.5)), this.Size.Width, this.Size.Height);
        }

        /// <inherit />
        public virtual RectangleF ScreenCoordinates {
            get {
                return this.m_screenCoord;
            }
            set {
                this.m_screenCoord = value;
            }
        }


        /// <inherit />
        public virtual object Tag {
            get {
                return this.tag;
            }
            set {
                this.tag = value;
            }
        }


        /// <inherit />
        public virtual string Name {
            get {
                return this.name;
            }
            set {
                this.name = value;
            }
        }


        /// <inherit />
        public virtual string Tooltip {
            get {
                return this.m_tooltip;
            }
            set {
                this.m_tooltip = value;
            }
        }


        /// <summary>
        /// The implementing class should use this method wheneever allowing a user to change the location of a shape.
        /// </summary>
        /// <param name="x">New X location</param>
        /// <param name="y">New Y location</param>
        protected void SetLocation(double x, double y) {
            // Writes the field directly, so an overridden Location setter in a subclass is not run
            // and no move event is raised.
            this.m_location = new PointD(x, y);
        }


        /// <summary>
        /// The impementing class should use this method to set the shape Size.
        /// </summary>
        /// <param name="width">New width</param>
        /// <param name="height">New height</param>
        protected void SetSize(double width, double height) {
            // Width and height are stored as given; no sign or range check happens here.
            this.m_size = new SizeD(width, height);
        }


        /// <summary>
        /// Use this method to mark the shape as fixed or not fixed scaling.
        /// </summary>
        /// <param name="fixed">true or false depending on if the shape should be resized when moving around</param>
        protected void SetToFixed(bool @fixed) {
            // Like SetSize, this writes the field and bypasses any override of FixedSize.
            this.m_fixedSize = @fixed;
        }

        /// <summary>
        /// Location, size and screen coordinates are structs left at their default until set; a
        /// shape made with the parameterless constructor sits at the origin with zero size.
        /// </summary>
        private PointD m_location;
        private SizeD m_size;
        private Color m_bgColor;
        private Color m_foregroundColor;
        private float m_lineWidth;
        private VerticalAxis m_axis;
        private bool m_fixedSize;
        private RectangleF m_screenCoord;
        private object tag;
        private string name;
        private string m_tooltip;
    }
}
