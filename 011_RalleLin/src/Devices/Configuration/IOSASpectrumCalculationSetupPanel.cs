/*
 * Settings panel for calculating spectra. It covers acquisition mode, zero fill factor, phase
 * correction, phase spectrum calculation, apodization, smoothing, a noise floor file and a
 * spectrum crop range.
 */
namespace RalleLin.Devices.Configuration
{
    public interface IOSASpectrumCalculationSetupPanel
    {
        ushort AcquisitionMode { get; set; }
        int ZeroFillFactor { get; set; }
        /// <summary>
        /// Each Setup call takes the option names and an initial index, and is paired with an
        /// integer Selected property for the choice.
        /// </summary>
        void SetupPhaseCorrection(string[] availableTypes, int initialValue);
        void SetupSpectrumSmoothing(string[] availableTypes, int initialValue);
        int SelectedPhaseCorrectionType { get; set; }
        bool CalculatePhaseSpectrum { get; set; }
        string NoiseFloorFile { get; set; }
        void SetupApodization(string[] availableTypes, int initialValue);
        bool EnabledApodization { get; set; }
        int SelectedApodization { get; set; }
        /// <summary>
        /// Takes three ranges: the current crop, the full measurable range and the calibrated
        /// range. SpectrumCropRange has only a getter, so the result is read back from the panel.
        /// </summary>
        void SetupPossibleCropRange(XAxisRange currentCropRange, XAxisRange fullMeasurableXAxisRange, XAxisRange calibratedXAxisRange);
        XAxisRange SpectrumCropRange { get; }
        SmoothType SpectrumSmooth { get; set; }
    }
}
