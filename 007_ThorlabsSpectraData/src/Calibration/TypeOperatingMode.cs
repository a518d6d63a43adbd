namespace Thorlabs.SpectraData.Calibration
{
    /// <summary>
    /// Type of laser current control loop
    /// </summary>
    public enum TypeOperatingMode
    {
        /// <summary>
        /// Standard test procedure
        /// </summary>
        Default = 0,

        /// <summary>
        /// 'EMC Test Mode' in accordance to CISPR 11 / EN IEC 61326-1 standard requirement
        /// </summary>
        EMCTest = 10,

        /// <summary>
        /// Stand-alone continuous excitement
        /// </summary>
        Continuous = 11,

        /// <summary>
        /// 'EMC Test Mode'  with value from Trace
        /// </summary>
        EMCTestLaserTrace = 12
    }
}
