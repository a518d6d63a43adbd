namespace RalleLin.Analysis
{
    /// <summary>
    /// Drawable single point at X and Y.
    /// </summary>
    public class DrawablePoint : DrawableItem
    {
        public DrawablePoint()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the X value of this point.
        /// </summary>
        public double X
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the Y value of this point.
        /// </summary>
        public double Y
        {
            get;
            set;
        }
    }
}
