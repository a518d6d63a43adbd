using RalleLin.Devices;
using RalleLin.Plugins;

namespace RalleLin
{
    /// <summary>
    /// Contrast value is only meaningful for bi-directionally scanning interferometers; treat it as
    /// undefined elsewhere.
    /// </summary>
    public interface IChannelWithContrastOfMeasurements
    {
        /// Returns the contrast of the last measurement.
        /// Only well defined for channels of bi-directionally scanning interferometers.
        double LastMeasurementContrast
        {
            get;
        }
    }
}
