namespace RalleLin.Analysis
{
    /// <summary>
    /// Base for items drawn over analyzed data. By default an item is not user-movable and is drawn
    /// on the left axis.
    /// </summary>
    public abstract class DrawableItem
    {
        /// <summary>
        /// Transfer data sets how a drawable item can be dragged by a user.
        /// </summary>
        public enum DragDirection
        {
            /// <summary>
            /// The drawable item can be dragged up and down only.
            /// </summary>
            VerticalOnly,
            /// <summary>
            /// The drawable item can be dragged left and right only.
            /// </summary>
            HorizontalOnly,
            /// <summary>
            /// The drawable item can be dragged in any direction.
            /// </summary>
            Any
        }

        protected DrawableItem()
        {
            IsUserMovable = false;
            Axis = PlotAxis.Left;
        }

        /// <summary>
        /// Gets or sets the setting of the drag direction in case the item is user movable.
        /// </summary>
        public DragDirection AllowedDragDirection
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the color of the line.
        /// </summary>
        public System.Drawing.Color ForegroundColor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the vertical axis to display the line on.
        /// </summary>
        public PlotAxis Axis
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets whether the user can move the drawable item.
        /// </summary>
        /// <remarks>
        /// Default setting is false. Supported with WPF applications only.
        /// </remarks>
        public bool IsUserMovable
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <remarks>
        /// The tag is set to null by default.
        /// </remarks>
        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the drawable item.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tool tip that gets shown when hovering over the drawable item.
        /// </summary>
        /// <remarks>
        /// Only supported with WPF applications.
        /// </remarks>
        public string Tooltip
        {
            get;
            set;
        }
    }
}
