namespace RalleLin.Devices.OSA20X
{
    /// <summary>
    /// For OSA 205 200 the sensitivity modes are encoded into the instruments state.
    /// In addition, the instrument is responsible for determining which filter and
    /// which detector to use.
    /// So the modes in here are overall sensitivity modes and allow for the different
    /// use cases.
    /// </summary>
    public enum OSA20XSensitivityModeValue
    {
        /// <summary>
        /// Values are not ordered by sensitivity, so they must not be compared as numbers.
        /// </summary>
        MediumLow = 0,
        Low = 1,
        MediumHigh = 2,
        High = 3
    }
}
