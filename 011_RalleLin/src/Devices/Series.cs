namespace RalleLin.Devices
{
    /// <summary>
    /// Generic device series that will be supported by the software.
    /// </summary>
    public enum Series
    {
        /// <summary>
        /// UnknownSeries covers devices that match neither series.
        /// </summary>
        OSA200 = 0,
        OSA300 = 1,
        UnknownSeries = 2
    }
}
