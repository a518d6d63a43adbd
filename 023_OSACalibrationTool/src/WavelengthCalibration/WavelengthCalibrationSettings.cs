namespace OSACalibrationTool.WavelengthCalibration
{
    public class WavelengthCalibrationSettings
    {
        /// <summary>
        /// This sets the minimum number of individual reading at a wavelength point that needs to be performed
        /// before declaring that that particular nominal wavelength is calibrated.
        /// </summary>
        public int MinimumNumberOfWavelengthReadings;

        public WavelengthCalibrationSettings()
        {
            MinimumNumberOfWavelengthReadings = 50;
        }

        /// <summary>
        /// One reading is enough to enable Next, because the generator uses only the first.
        /// </summary>
        public int MinimumNumberOfCalibrationPoints { get { return 1;} }
    }
}
