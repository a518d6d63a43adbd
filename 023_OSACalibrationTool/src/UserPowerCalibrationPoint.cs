/*
 * Holds one power calibration reading: the OSA's power at a wavelength beside a reference meter's
 * reading, its percent uncertainty, serial and time stamp.
 */
using System;
using System.Xml.Serialization;

namespace OSACalibrationTool
{
    public struct UserPowerCalibrationPoint
    {
        public double Wavelength { get; set; }
        public double OSAPowerReading_mW { get; set; }

        // Info on the reference power meter
        public double ReferencePowerReading_mW { get; set; }
        public double ReferencePowerUncertainty_percent { get; set; }
        public string ReferencePowerMeterSerial { get; set; }
        public DateTime TimeStamp { get; set; }

    }
}
