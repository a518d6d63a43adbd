namespace Thorlabs.SpectraData.Calibration
{
    /// <summary>
    /// Format versions of the device calibration XML files
    /// </summary>
    public static class DeviceCalibrationXMLs
    {
        /// <summary>
        /// First format version
        /// </summary>
        public const string VersionTrs1 = "TRS1";
    }
}
