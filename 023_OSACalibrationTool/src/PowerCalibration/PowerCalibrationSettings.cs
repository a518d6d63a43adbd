/*
 * Supplies power calibration settings; the only one is a fixed minimum of two calibration points.
 */
namespace OSACalibrationTool.PowerCalibration
{
    public class PowerCalibrationSettings
    {
        public PowerCalibrationSettings()
        {
        }

        public int MinimumNumberOfCalibrationPoints
        {
            get { return 2; }
        }
    }
}
