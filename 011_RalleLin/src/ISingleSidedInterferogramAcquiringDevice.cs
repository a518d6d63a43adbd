namespace RalleLin
{
    /// <summary>
    /// Marks a device that acquires single-sided interferograms.
    /// </summary>
    public interface ISingleSidedInterferogramAcquiringDevice
    {
    }
}
