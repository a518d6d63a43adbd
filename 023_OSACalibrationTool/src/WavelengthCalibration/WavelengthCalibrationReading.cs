using System;

namespace OSACalibrationTool.WavelengthCalibration
{
    /// <summary>
    /// Value type, so a copy taken from the Calibration list does not change the stored reading.
    /// </summary>
    public struct WavelengthCalibrationReading
    {
        /// <summary>
        /// This is the actual wavelength, as measured with a power meter.
        /// </summary>
        public double NominalWavelength_nm_vac { get; set; }

        /// <summary>
        /// This is what the OSA reported after the power meter, reference laser, etc., were measured to record this reading.
        /// </summary>
        public double OSAWavelength_nm_vac { get; set; }

        /// <summary>
        /// THis is a calculated value of the error in picometer.
        /// </summary>
        public double OSAReadingError_pm_vac { get { return 1000 * (this.NominalWavelength_nm_vac - this.OSAWavelength_nm_vac); } }

        /// <summary>
        /// Timestamp at the recording of this reading.
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }
}
