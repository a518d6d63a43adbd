/*
 * Declares what a power-calibration backend provides: reading and writing per-channel calibrations
 * with their work sets, to a file or to a device through an OSACommunicator, and applying a new
 * factor to a work set.
 */
using System;
using System.Collections.Generic;

namespace FTSCalibrationAssistant
{
    public abstract class IPowerCalibrationService
    {
        public abstract void WritePowerCalibration(String fileName, List<ChannelCalibrationAndWorkset> channels, Boolean isCalibration);
        public abstract void WritePowerCalibrationToDevice(OSACommunicator osaproxy, List<ChannelCalibrationAndWorkset> channels);
        public abstract List<ChannelCalibrationAndWorkset> ReadPowerCalibration(String fileName);
        public abstract List<ChannelCalibrationAndWorkset> ReadPowerCalibrationFromDevice(OSACommunicator osaproxy);
        public abstract Boolean UpdateWorkSet(float newFactor, WorkSet workSet);

        public IPowerCalibrationService()
        {
        }
    }
}
