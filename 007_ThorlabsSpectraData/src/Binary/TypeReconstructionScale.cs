namespace Thorlabs.SpectraData.Binary
{
    /// <summary>
    /// Type of data results on X axis
    /// </summary>
    public enum TypeReconstructionScale
    {
        /// <summary>
        /// Original energy scale of the measurement
        /// </summary>
        WavenumberSensor = 0,

        /// <summary>
        /// Original wavelength scale of the measurement
        /// </summary>
        WavelengthSensor = 32,

        /// <summary>
        /// Interpolated calibrated energy scale
        /// </summary>
        WavenumberChart = 64,

        /// <summary>
        /// Interpolated calibrated wavelength scale
        /// </summary>
        WavelengthChart = 96
    }
}
