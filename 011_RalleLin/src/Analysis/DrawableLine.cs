namespace RalleLin.Analysis
{
    public class DrawableLine : DrawableItem
    {

        /// <summary>
        /// Creates a new instance and allows horizontal dragging only.
        /// </summary>
        public DrawableLine()
            : base()
        {
            // Dashes and gaps of 2 device units each.
            Pattern = new float[] { 2f, 2f, 2f, 2f };
            AllowedDragDirection = DragDirection.HorizontalOnly;
        }

        /// <summary>
        /// Creates a new instance and sets the drag direction accordingly.
        /// </summary>
        /// <param name="dragDirection">Determines how the line can be dragged by the user.</param>
        public DrawableLine(DragDirection dragDirection)
            : base()
        {
            Pattern = new float[] { 2f, 2f, 2f, 2f };
            AllowedDragDirection = dragDirection;
        }

        /// <summary>
        /// Gets or sets the x value the line starts at.
        /// </summary>
        public double StartX
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the x value the line ends at.
        /// </summary>
        public double EndX
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the y value the line starts at.
        /// </summary>
        public double StartY
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the y value the line ends at.
        /// </summary>
        public double EndY
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the pattern. The pattern is defined by a list of floating point numbers with
        /// values greater than 0.0f. These numbers give the length of the dashes in device units.
        /// </summary>
        /// <example>
        /// For a floating point list like this: { 2f, 3f }, the resulting pattern will be a dash 
        /// with length "2", followed by a space with length 3, repetitive.
        /// </example>
        /// <remarks>
        /// Setting the value to null results in no pattern.
        /// </remarks>
        public float[] Pattern
        {
            get;
            set;
        }
    }
}
