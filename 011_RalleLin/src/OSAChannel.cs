/*
 * One channel of an optical spectrum analyzer. It exposes the calibrated wavelength limits,
 * interferogram and spectrum smoothing, and the spectrum crop bounds. It also holds its last
 * spectrum and interferogram with the time of the last acquisition, and gives access to its
 * SelteTia channel interface.
 */
using System;

namespace RalleLin
{
    /// <summary>
    /// Channel of an optical spectrum analyzer device.
    /// </summary>
    public interface OSAChannel : ISpectrumChannel, IChannel, IGainSwitchableChannel, IPowerCalibratedChannel, IChannelWithAttenuator, IChannelWithInterferogramSignalAnalyzer
    {
        double MinimumCalibratedWavelength();
        double MaximumCalibratedWavelength();
        void ClearCollectedData();
        ushort SpecIndex { get; }
        SmoothType InterferogramSmooth { get; set; }
        SmoothType SpectrumSmooth { get; set; }
        double CropSpectrumFrom { get; set; }
        double CropSpectrumTo { get; set; }
        ISpectrum LastSpectrum { get; }
        /// <summary>
        /// LastInterferogram is typed ISpectrum, the same type as LastSpectrum.
        /// </summary>
        ISpectrum LastInterferogram { get; }
        SelteTia.IChannelInterface ChannelInterface { get; }
        DateTime TimeStampOfLastAcquisition { get; }
    }
}
