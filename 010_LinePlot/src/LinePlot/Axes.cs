namespace LinePlot
{
    /// <summary>
    /// Row index of an axis in the per-axis arrays of PlotProperties (zoomRange, fullPlotRange,
    /// m_fixed, m_scaleY); Left and Right match VerticalAxis.Primary and Secondary.
    /// </summary>
    internal enum Axes
    {
        Left = 0,
        Right = 1,
        Bottom = 2
    }
}
