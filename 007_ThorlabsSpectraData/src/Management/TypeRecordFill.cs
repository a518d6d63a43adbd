namespace Thorlabs.SpectraData.Management
{
    /// <summary>
    /// Textual entities in the tile-spaced representational style
    /// </summary>
    public enum TypeRecordFill
    {
        /// <summary>
        /// No information - step is not evaluated yet
        /// </summary>
        Circle = 0,

        /// <summary>
        /// Approved information - step is done
        /// </summary>
        Check,

        /// <summary>
        /// Missing information - need to proceed with next step
        /// </summary>
        Question,

        /// <summary>
        /// Neutral information - filled regardless of user confirmation
        /// </summary>
        Point,

        /// <summary>
        /// Any other gathered information
        /// </summary>
        Info
    }

}
