using RalleLin.Devices;
using RalleLin.Plugins;

namespace RalleLin
{
    /// <summary>
    /// Signal-quality figures of the last measurement. They are replaced by each new measurement
    /// and are not a history.
    /// </summary>
    public interface IChannelWithInterferogramSignalAnalyzer: IGainSwitchableChannel
    {
        /// Returns the position of the maximum peak to peak signal in mm, if it was calculated in the last measurement and NaN otherwise.
        double LastMeasurementMaxPeakToPeakPosition { get; }

        /// Returns the magnitude of the maximum peak to peak signal in counts.
        double LastMeasurementMaxPeakToPeakSignal_counts { get; }

        /// Returns the relative strength of the maximum peak to peak signal in percent relative to the detector saturation level.
        double LastMeasurementMaxPeakToPeakSignal_percent { get; }

        /// True, if the detector of this channel is saturated for
        /// interferograms. Else false.
        bool IsLastMeasurementSaturated { get; }

        /// True, if the detector of this channel is non-linear for interferograms.
        /// Else false.
        bool IsLastMeasurementNonLinear { get; }

        /// True, if the last caclulated spectrum was deemed monochromatic by the software. Else false.
        /// Note: This does not imply that the calculated spectrum is correct. For instance,
        /// many spectrometers produce spectra with a characteristic line sinus with a
        /// height of about half the maximum spectral intensity, which can be deceiving
        bool IsLastSpectrumMonochromatic { get; }

        /// True, if the last caclulated spectrum was deemed broadband by the software. Else false.
        /// Note: This does not neccessarily mean that the spectrum is correct. In fact, a monochromatic spectrum
        /// whose position wavelength roughly coincides with the beginning of the spectral range may be considered as
        /// broadband by this software.
        bool IsLastSpectrumBroadband { get; }
    }
}
