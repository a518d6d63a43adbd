/*
 * Carries a status text and a list of error messages; PowerReadingController refills both in its
 * setup and measurement callbacks.
 */
using System.Collections.Generic;
using SelteTia;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Devices.OSA20X;
using RalleLin.Formatting;
using DortaTo;

namespace OSACalibrationTool
{
    public struct OSAReadoutStatus
    {
        public string Status;
        public List<ErrorMessage> ErrorMessages;
    }
}
