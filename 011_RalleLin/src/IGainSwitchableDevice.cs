namespace RalleLin
{
    /// <summary>
    /// Marks a device whose detector gain can be switched, on one or on several channels.
    /// </summary>
    public interface IGainSwitchableDevice
    {
    }
}
