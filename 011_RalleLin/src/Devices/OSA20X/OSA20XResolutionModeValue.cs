namespace RalleLin.Devices.OSA20X
{
    /// <summary>
    /// Resolutions supported by OSA 205 200.
    /// Note that these values are not exactly the same as they are on the OSA 300-Series.
    /// </summary>
    public enum OSA20XResolutionModeValue
    {
        /// <summary>
        /// Unknown marks a value that did not map to a known mode.
        /// </summary>
        Low = 0,
        High = 1,
        Unknown = 2
    }
}
