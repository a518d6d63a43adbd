namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Device values of the detector temperature modes of OSA 30X instruments.
    /// </summary>
    public enum DetectorTemperatureModes
    {
        Low = 0,
        High = 1
    }
}
