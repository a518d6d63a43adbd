namespace RalleLin.Analysis
{
    /// <summary>
    /// Lets the graph ask any result for drawable items of a given kind and check if it belongs in
    /// the current view.
    /// </summary>
    public interface IDrawableAnalysisResult
    {
        /// <summary>
        /// Returns items to draw for this..
        /// </summary>
        T[] Get<T>() where T : DrawableItem;

        /// <summary>
        /// Determines if this item is valid adding to a specific view
        /// </summary>
        bool IsValidInDisplayView(DisplayView view);
    }
}
