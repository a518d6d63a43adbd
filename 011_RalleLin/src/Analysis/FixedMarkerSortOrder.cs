namespace RalleLin.Analysis
{
    /// <summary>
    /// Order in which fixed markers are sorted.
    /// </summary>
    public enum FixedMarkerSortOrder
    {
        /// <summary>
        /// Values are stored, so existing numbers must stay as they are.
        /// </summary>
        SortByPosition = 0,
        SortByIntensity = 1,
        /// <summary>
        /// The markers keep the order in which they were set.
        /// </summary>
        NoSort = 2
    }
}
