using RalleLin;

namespace FTSGUIController
{
    /// <summary>
    /// Reads the threshold that a threshold selector shows.
    /// </summary>
    internal delegate PhysicalValue ThresholdGetter();

    /// <summary>
    /// Tells the owner of a threshold selector that the user chose a new threshold.
    /// </summary>
    internal delegate void ThresholdChangedNotification(PhysicalValue newThreshold);
}
