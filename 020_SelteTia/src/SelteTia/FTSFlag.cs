/*
 * Status codes of the library: 0 is success, 0x40 to 0x51 form one block and 0x100 to 0x145
 * another, and many second names share a value. Since several names map to one value,
 * Enum.ToString on a status returns one of those names with no guarantee which, so compare by
 * value rather than by printed text.
 */
namespace SelteTia
{
    public enum FTSFlag
    {
        /// <summary>
        /// Only SUCCESS and its aliases are zero, so a test against 0 separates success from every
        /// other code here.
        /// </summary>
        SUCCESS = 0,
        /// <summary>
        /// Codes 0x40 to 0x4E run without a gap; 0x4F has no name, so that value prints as a plain
        /// number.
        /// </summary>
        NotImplemented = 0x40,
        NotWritable = 0x41,
        RangeError = 0x42,
        CommandIgnored = 0x43,
        InvalidConfiguration = 0x44,
        CommunicationFailure = 0x45,
        Timeout = 0x46,
        SpectrometerFailure = 0x47,
        SpectrometerBusy = 0x48,
        CommunicationNotOpened = 0x49,
        SpectrometerNotFound = 0x4A,
        ErrorInSettings = 0x4B,
        SpectrometerUnplugged = 0x4C,
        CarriageResetBegin = 0x4D,
        CarriageResetDone = 0x4E,
        BlockingAimingBeamOpened = 0x50,
        BlockingAimingBeamClosed = 0x51,
        /// <summary>
        /// Declared ahead of 0x100 though its value is higher; members are not in numeric order, so
        /// nothing may rely on declaration position.
        /// </summary>
        StitchingFailed = 0x0139,
        ParameterError = 0x0100,
        DataError = 0x0101,
        InvalidFFTLength = 0x0102,
        DimensionMismatch = 0x0103,
        OutOfMemory = 0x0104,
        FileIOError = 0x0105,
        FileError = 0x0106,
        SpectrumNotFound = 0x0107,
        Failure = 0x0108,
        AcquisitionAlreadyRunning = 0x0109,
        InstrumentStatusError = 0x010A,
        /// <summary>
        /// 0x12A sits among the 0x10x codes; 0x119 and 0x11A are declared near the end as Idle and
        /// AbortingOperation.
        /// </summary>
        StageStatusError = 0x012A,
        NoData = 0x010B,
        ConversionError = 0x010C,
        ConfigurationError = 0x010D,
        FitFailure = 0x010E,
        InvalidData = 0x010F,
        UnitMismatch = 0x0110,
        SpectrumCalculationFailure = 0x0111,
        EndOfFile = 0x0112,
        InterferogramSaturated = 0x0113,
        InterferogramIntensityTooLow = 0x0114,
        InterferogramHasIrregularStructure = 0x0115,
        WavelengthMeterErrorTooLarge = 0x0116,
        CoherenceLengthTooLarge = 0x011B,
        WavelengthMeterErrorOutOfRange = 0x011C,
        MissedPacket = 0x011F,
        FPGAMemoryOverflow = 0x0120,
        /// <summary>
        /// Cancel (0x117) and Progress (0x118) are listed after 0x120, yet their values fall inside
        /// the 0x11x run.
        /// </summary>
        Cancel = 0x0117,
        Progress = 0x0118,
        FINISHED = 0x0124,
        ResamplingFailed = 0x0125,
        RefNotMonochromatic = 0x0126,
        MultipleWavelengthsFound = 0x0127,
        PiezoFailedToFindMaximum = 0x0128,
        PiezoAcquisitionFailed = 0x0129,
        CantUnstuck = 0x0130,
        CantUnstuckAttenuationFilter = 0x0132,
        DetectorDACError = 0x0131,
        OPDRangeTooShort = 0x0134,
        ZPDTooClose = 0x0135,
        ZPDTooFar = 0x0136,
        ZPDCalculationError = 0x0137,
        BroadBandRefNotBroadband = 0x0133,
        AttenuatorTurnedOff = 0x0142,
        FailedToRelock = 0x0144,
        RestartingSweep = 0x0145,
        /// <summary>
        /// The overlay codes 0x140 and 0x141 follow 0x145 in the listing; 0x138 and 0x143 have no
        /// name.
        /// </summary>
        ShowOverlay = 0x0140,
        HideOverlay = 0x0141,
        /// <summary>
        /// Other names of the codes above, as callers use them.
        /// </summary>
        Success = SUCCESS,
        OK = SUCCESS,
        ParamError = ParameterError,
        TimeOut = Timeout,
        WAIT = SpectrometerBusy,
        ERROR_CALCULATION_FAILURE = Failure,
        AcquisitionCanceled = Cancel,
        AimingBeamOn = BlockingAimingBeamOpened,
        BLOCKING_AIMINGBEAM_ON = BlockingAimingBeamOpened,
        BLOCKING_AIMINGBEAM_OFF = BlockingAimingBeamClosed,
        CARRIAGE_RESET_START = CarriageResetBegin,
        CARRIAGE_RESET_STOP = CarriageResetDone,
        DACError = DetectorDACError,
        BroadbandReferenceNotBroadband = BroadBandRefNotBroadband,
        OPDRangeShort = OPDRangeTooShort,
        ZPDCalculationFailed = ZPDCalculationError,
        AttenuatorOff = AttenuatorTurnedOff,
        ReferenceFailedToRelock = FailedToRelock,
        PiezoCouldNotFindMaximum = PiezoFailedToFindMaximum,
        PiezoDataAcquisitionFailed = PiezoAcquisitionFailed,
        INTERFEROGRAM_CLIPPED = InterferogramSaturated,
        /// <summary>
        /// The last data update of an acquisition, which the library reports as FINISHED.
        /// </summary>
        ACQUISITION_TO_LOW_WARNING = FINISHED,
        /// <summary>
        /// Progress of asynchronous file input and output: IO_IN_PROGRESS while it runs, then one
        /// of the completion (0), cancel or error codes.
        /// </summary>
        IO_IN_PROGRESS = Progress,
        STATUS_COMPLETE = SUCCESS,
        /// <summary>
        /// Reading shares 0 with SUCCESS, OK, Success and STATUS_COMPLETE, so a received 0 cannot
        /// tell them apart.
        /// </summary>
        Reading = SUCCESS,
        CANCELLED = Cancel,
        FTS_ERROR = FileIOError,
        ErrorFileIO = FileIOError,
        FTS_FILE_NOT_FOUND = FileError,
        /// <summary>
        /// Codes of this library that have no other name.
        /// </summary>
        Idle = 0x0119,
        AbortingOperation = 0x011A,
        /// <summary>
        /// 0x11D and 0x11E fill the gap between WavelengthMeterErrorOutOfRange and MissedPacket;
        /// 0x121 to 0x123 fill the one after FPGAMemoryOverflow.
        /// </summary>
        INTERFEROGRAM_SATURATED_AUTO_GAIN = 0x011D,
        INTERFEROGRAM_IS_NON_LINEAR = 0x011E,
        INTERFEROGRAM_TOO_STRONG_WITH_FILTER = 0x0121,
        INTERFEROGRAM_IS_NON_LINEAR_WITH_FILTER = 0x0122,
        INTERFEROGRAM_IS_NON_LINEAR_NO_FILTER = 0x0123,
        AcquisitionMessage = 0x012B,
        FTS_APODIZATION_FAILED = 0x012C,
        FTS_NOT_CALIBRATED_FOR_POWER = 0x012D,
        /// <summary>
        /// 0x12E is the highest value in the 0x12x run; nothing is named 0x12F.
        /// </summary>
        DPA_OCT_TRIGGER_TIMEOUT = 0x012E,
    }
}
