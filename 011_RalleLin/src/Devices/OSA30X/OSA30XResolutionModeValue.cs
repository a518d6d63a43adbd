namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Resolutions supported by OSA 305 and OSA 307
    /// </summary>
    public enum OSA30XResolutionModeValue
    {
        /// <summary>
        /// Test and Test2 come after the regular modes; Unknown is last.
        /// </summary>
        Low = 0,
        MediumLow = 1,
        MediumHigh = 2,
        High = 3,
        Test = 4,
        Test2 = 5,
        Unknown =6
    }
}
