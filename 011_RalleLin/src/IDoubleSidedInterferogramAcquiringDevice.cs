namespace RalleLin
{
    /// <summary>
    /// Marks a device that acquires double-sided interferograms.
    /// </summary>
    public interface IDoubleSidedInterferogramAcquiringDevice
    {
    }
}
