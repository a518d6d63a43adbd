/*
 * Settings panel for interferogram processing: choice of apodization type, an optional cut range
 * and a smoothing type.
 */
namespace RalleLin.Devices.Configuration
{
    public interface IOSAInterferogramProcessingSetupPanel
    {
        void SetupApodization(string[] availableTypes, int initialValue);
        int SelectedApodizationType { get; set; }
        /// <summary>
        /// Receives the current crop range, the full measurable range, the spectral unit and the
        /// wavelength limits. InterferogramCutRange has only a getter, so the chosen range is read
        /// back from the panel and never set through it.
        /// </summary>
        void SetupPossibleCropRange(XAxisRange currentCropRange, XAxisRange fullMeasurableXAxisRange, Unit spectralUnit, double minWavelength, double maxWavelength);
        XAxisRange InterferogramCutRange { get; }
        bool EnableCuttingTheInterferogram { get; set; }
        SmoothType InterferogramSmooth { get; set; }
    }
}
