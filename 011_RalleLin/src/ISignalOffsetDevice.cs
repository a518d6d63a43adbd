namespace RalleLin
{
    /// <summary>
    /// Marks a device whose detector signal offset can be set, on one or on several channels.
    /// </summary>
    public interface ISignalOffsetDevice
    {
    }
}
