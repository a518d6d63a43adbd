namespace LinePlot
{
    /// <summary>
    /// Indices into the range arrays of PlotProperties: the row of the horizontal axis and the
    /// columns of a range's minimum and maximum.
    /// </summary>
    internal enum AxisConstants
    {
        AXIS_MIN = 0,
        AXIS_MAX = 1,
        X_AXIS = 2
    }
}
