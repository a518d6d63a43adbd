namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Sample rates supported by OSA 305
    /// </summary>
    public enum OSA30XSampleRateValue
    {
        /// <summary>
        /// Lower number means higher sample rate.
        /// </summary>
        VeryHigh = 0,
        High = 1,
        Medium = 2,
        Low = 3,
        VeryLow = 4
    }
}
