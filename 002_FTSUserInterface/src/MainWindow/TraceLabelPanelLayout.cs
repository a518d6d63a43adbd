/*
 * Layout modes for the trace label panel: fixed size, or compact and column-wise.
 */
namespace FTSUserInterface.MainWindow
{
    public enum TraceLabelPanelLayout
    {
        FixedSize,
        CompactColumnWise
    }
}
