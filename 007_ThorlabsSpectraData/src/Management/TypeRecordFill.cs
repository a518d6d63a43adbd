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
        Info,

        /// <summary>
        /// Record generated automatically by the application
        /// </summary>
        Auto,

        /// <summary>
        /// Record that can not be changed
        /// </summary>
        TypeReadOnlyFixed,

        /// <summary>
        /// Record known to the user, highlighted when created or edited
        /// </summary>
        TypeRecordKnown
    }

    /// <summary>
    /// Highlight of a known record
    /// </summary>
    public enum TypeRecordFillHighlight
    {
        /// <summary>
        /// Not highlighted
        /// </summary>
        RecordNormal,

        /// <summary>
        /// Record unchanged since its creation
        /// </summary>
        RecordCreated,

        /// <summary>
        /// Record edited after its creation
        /// </summary>
        RecordWasEdited
    }

}
