namespace Thorlabs.SpectraData.Calibration
{
    /// <summary>
    /// Result of a calibration test
    /// </summary>
    public enum TypeTestResult
    {
        /// <summary>
        /// Test failed
        /// </summary>
        Fail,

        /// <summary>
        /// Test passed
        /// </summary>
        Pass
    }
}
