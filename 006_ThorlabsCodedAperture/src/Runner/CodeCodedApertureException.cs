/*
 * Numbers CodedAperture error categories as 16-bit codes written in mixed hex and decimal.
 * Converted, the codes fall into blocks of ten from 512 to 630, e.g. BaselineCorrection 530 is
 * 0x212.
 */
using Thorlabs.SharedUtils.TraceLog;

namespace Thorlabs.CodedAperture.Runner
{
    public enum CodeCodedApertureException : ushort
    {
        Default = 0x200,

        Unknown = 0x201,

        ApertureEngineNotReady = 0x202,

        InvalidProperty = 0x203,

        DataOperationsFail = 0x204,

        Reconstruction = 0x208,

        ReconstructionFailed = 0x209,

        ConfigurationForBinningIsNotDefined = 0x20A,

        BaselineCorrection = 530,

        BASELINE_CORRECTION_FAILED = 531,

        MixtureAnalysis = 540,

        Err200_MixtureAnalysisFailed = 541,

        MixtureStitching = 550,

        H256 = 0x256,

        ExcitationWavelength = 0x230,

        ExcitationWavelengthValidation = 0x231,

        ECL_Unexpected = 0x232,

        ECWCL_IncorrectSampleShift = 0x233,

        LaserWavelengthCalibrationProcessingError = 0x234,

        SpectralLamp = 570,

        SpectralLampNeon = 571,

        CannotGetPeaksRange = 572,

        AlignAdjust = 580,

        AutoAdjustAlignment = 581,

        CalibrationData = 590,

        /// <summary>
        /// 0x24F is 591, directly after CalibrationData 590; the XML and binary codes follow at 592
        /// and 593.
        /// </summary>
        CalibrationDataCSV = 0x24F,

        CalibrationDataXML = 0x250,

        CalibrationDataBinary = 0x251,

        /// <summary>
        /// 0x258 is 600; the next two codes are 602 and 601, listed out of numeric order.
        /// </summary>
        ImageData = 0x258,

        ImageDataNotValid = 0x25A,

        AcquisitionParameters = 0x259,

        MatrixMath = 610,

        Solver = 620,

        NumericalAnalysis = 630
    }
}
