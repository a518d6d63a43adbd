using RalleLin;
using RalleLin.Devices;

namespace FTSCalibrationAssistant
{
    /// <summary>
    /// Chooses the power calibration service that converts the calibration table of an instrument.
    /// </summary>
    public static class PowerCalibrationService
    {
        /// <summary>
        /// OSA200 instruments get the single-table service; every other series the OSA300 service,
        /// which reads the detectors of the given instrument.
        /// </summary>
        public static IPowerCalibrationService GetService(OSA instrument)
        {
            if (instrument.DeviceSerie == Series.OSA200)
                return new OSA200PowerCalibrationService();

            return new OSA300PowerCalibrationService(instrument);
        }
    }
}
