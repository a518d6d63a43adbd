namespace FTSGUI
{
    /// <summary>
    /// Names the views of QuerySelectionDialog by the kind of value that is asked for.
    /// </summary>
    internal static class QueryView
    {
        /// <summary>
        /// A ratio in dB is typed as a number, so it uses the number view (2).
        /// </summary>
        public const int PowerRatioDB = 2;
    }
}
