/*
 * Callback type that receives the time series panel whose horizontal scale changed.
 */
namespace FTSGUI
{
    public delegate void LongTermPanelHorizontalScaleChange(TimeSeriesPanel panel);
}
