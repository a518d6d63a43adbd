using DortaTo;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Drawable item that plots a MathFunction over the analyzed data.
    /// </summary>
    public class DrawableFunction : DrawableItem
    {
        /// <summary>
        /// Gets or sets the function data.
        /// </summary>
        public MathFunction Data
        {
            set;
            get;
        }

        public DrawableFunction()
            : base()
        {
        }
    }
}
