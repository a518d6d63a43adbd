using Thorlabs.SharedUtils.TraceLog;

namespace Thorlabs.CodedAperture.Runner
{
    /// <summary>
    /// Values mix hex and decimal: 0x208 is 520 and 0x230 is 560. Codes must stay unique and fit in
    /// a ushort.
    /// </summary>
    public enum CodeCodedApertureException : ushort
    {
        Default = 0x200,

        Reconstruction = 0x208,

        BaselineCorrection = 530,

        MixtureAnalysis = 540,

        MixtureStitching = 550,

        ExcitationWavelength = 0x230,

        ExcitationWavelengthValidation = 0x231,

        SpectralLamp = 570,

        SpectralLampNeon = 571,

        AlignAdjust = 580,

        CalibrationData = 590,

        /// <summary>
        /// 0x24F is 591, one above CalibrationData.
        /// </summary>
        CalibrationDataCSV = 0x24F,

        CalibrationDataXML = 0x250,

        CalibrationDataBinary = 0x251,

        ImageData = 0x258,

        AcquisitionParameters = 0x259,

        MatrixMath = 610,

        Solver = 620,

        NumericalAnalysis = 630
    }
}
