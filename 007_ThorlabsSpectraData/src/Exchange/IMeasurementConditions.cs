using Thorlabs.SpectraData.Spectrometer;

namespace Thorlabs.SpectraData.Exchange
{
    /// <summary>
    /// Metadata of environment of data acquisition
    /// </summary>
    public interface IMeasurementConditions
    {
        /// <summary>
        /// User defined string input
        /// </summary>
        string Operator { get; set; }

        /// <summary>
        /// Client defined string input
        /// </summary>
        string Software { get; set; }

        /// <summary>
        /// Metadata of photodetector used for data acquisition
        /// </summary>
        Camera Camera { get; set; }

        /// <summary>
        /// Metadata of driver used for data acquisition
        /// </summary>
        LaserDriver LaserDriver { get; set; }

    }
}
