namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Motor speeds supported by OSA 305 and OSA 307
    /// </summary>
    public enum OSA30XMotorSpeedValue
    {
        /// <summary>
        /// Lower number means higher speed.
        /// </summary>
        High = 0,
        Medium = 1,
        Low = 2
    }
}
