namespace FTSGUI
{
    /// <summary>
    /// Whether the text typed beside an output trace becomes its name or its comment; the values
    /// are the indices of the "Name", "Comment" entries of the output panel.
    /// </summary>
    internal enum SetNameOrCommentOption
    {
        SETNAMEORCOMMENTOPTION_SET_NAME = 0,
        SETNAMEORCOMMENTOPTION_SET_COMMENT = 1
    }

    /// <summary>
    /// X axis of a generated spectrum: an even sampling over a custom range, or that of a trace.
    /// </summary>
    internal enum XAxisOptionForCalculation
    {
        Custom,
        XAxisTrace
    }
}
