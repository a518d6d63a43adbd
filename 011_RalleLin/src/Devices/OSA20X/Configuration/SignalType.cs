namespace RalleLin.Devices.OSA20X.Configuration
{
    /// <summary>
    /// Source types offered by the basic settings panel; the values are the positions in its
    /// selector, where 0 stands for an unknown source or custom settings.
    /// </summary>
    public enum SignalType
    {
        Narrowband = 1,
        Broadband = 2
    }
}
