/*
 * Names the integer status codes as compile-time constants: zero for success, one block starting
 * at 0x40 (64) and another starting at 0x100 (256). Because they are const, each value is copied
 * into any assembly that uses it, so changing a number here reaches that assembly only after it is
 * rebuilt. Not every nonzero code has ERROR in its name: FTS_FAIL, FTS_CANCEL, FTS_PROGRESS,
 * FTS_FINISHED and the overlay codes share the same number space.
 */
#pragma warning disable 1591, 1573

namespace Thorlabs.OSA.Interop
{
    /// <summary>
    /// The values are not contiguous, so finding a code between two named values does not prove
    /// that a name exists for it.
    /// </summary>
    public static class FTSErrorCodesConsts
    {
        /// <summary>
        /// The only success value; every other constant in this class is nonzero.
        /// </summary>
        public const int FTS_SUCCESS = 0;

        /// <summary>
        /// First code of the low block; 0x40 is 64 in decimal, and this block runs up to 0x51 (81).
        /// </summary>
        public const int FTS_ERROR_NOT_IMPLEMENTED = 0x40;

        public const int FTS_ERROR_NOT_WRITABLE = 0x41;

        public const int FTS_ERROR_RANGE_ERROR = 0x42;

        public const int FTS_ERROR_CMD_IGNORED = 0x43;

        public const int FTS_ERROR_INVALID_CONFIGURATION = 0x44;

        public const int FTS_ERROR_COMMUNICATION_FAILURE = 0x45;

        public const int FTS_ERROR_TIMEOUT = 0x46;

        public const int FTS_ERROR_SPECTROMETER_FAILURE = 0x47;

        public const int FTS_ERROR_SPECTROMETER_BUSY = 0x48;

        public const int FTS_ERROR_COMMUNICATION_NOT_OPENED = 0x49;

        public const int FTS_ERROR_SPECTROMETER_NOT_FOUND = 0x4A;

        public const int FTS_ERROR_IN_SETTINGS = 0x4B;

        public const int FTS_ERROR_SPECTROMETER_UNPLUGGED = 0x4C;

        public const int FTS_ERROR_CARRIAGE_RESET = 0x4D;

        public const int FTS_ERROR_CARRIAGE_RESET_COMPLETE = 0x4E;

        public const int FTS_ERROR_BLOCKING_AIMING_BEAM_OPENED = 0x50;

        public const int FTS_ERROR_BLOCKING_AIMING_BEAM_CLOSED = 0x51;

        /// <summary>
        /// Start of the high block: 0x100 is 256, so these codes never collide with the 0x40 to
        /// 0x51 range.
        /// </summary>
        public const int FTS_ERROR_PARAMETER_ERROR = 0x100;

        public const int FTS_ERROR_DATA_ERROR = 0x101;

        public const int FTS_ERROR_INVALID_FFT_LENGTH = 0x102;

        public const int FTS_ERROR_DIMENSION_MISMATCH = 0x103;

        public const int FTS_ERROR_OUTOFMEMORY = 0x104;

        public const int FTS_ERROR_FILEIO = 0x105;

        public const int FTS_ERROR_FILEERROR = 0x106;

        public const int FTS_ERROR_SPECTRUM_NOT_FOUND = 0x107;

        /// <summary>
        /// A generic failure value, 0x108 or 264, that sits among the specific errors rather than
        /// apart from them.
        /// </summary>
        public const int FTS_FAIL = 0x108;

        public const int FTS_ERROR_ACQUISITION_ALREADY_RUNNING = 0x109;

        public const int FTS_ERROR_INSTRUMENT_STATUS = 0x10A;

        public const int FTS_ERROR_NODATA = 0x10B;

        public const int FTS_ERROR_CONVERSION_ERROR = 0x10C;

        public const int FTS_ERROR_CONFIGURATION_ERROR = 0x10D;

        public const int FTS_ERROR_FIT_FAILED = 0x10E;

        public const int FTS_ERROR_INVALID_DATA = 0x10F;

        public const int FTS_ERROR_UNIT_MISMATCH = 0x110;

        public const int FTS_ERROR_SPECTRUM_CALCULATION_FAILURE = 0x111;

        public const int FTS_ERROR_END_OF_FILE = 0x112;

        public const int FTS_ERROR_SATURATED_INTERFEROGRAM = 0x113;

        public const int FTS_ERROR_INTERFEROGRAM_INTENSITY_LOW = 0x114;

        public const int FTS_ERROR_WAVELENGTHMETER_IRREGULAR_STRUCTURE = 0x115;

        public const int FTS_ERROR_WAVELENGTHMETER_ERROR_TOO_LARGE = 0x116;

        /// <summary>
        /// FTS_CANCEL, FTS_PROGRESS and FTS_FINISHED are nonzero like the errors, so testing a
        /// result only against FTS_SUCCESS puts them in the same group as failures.
        /// </summary>
        public const int FTS_CANCEL = 0x117;

        public const int FTS_PROGRESS = 0x118;

        public const int FTS_ANALYSIS_REGION_TOO_SMALL = 0x119;

        public const int FTS_ERROR_INVALID_TIMESTAMP = 0x11A;

        public const int FTS_ERROR_COHERENCE_LENGTH_TOO_LARGE = 0x11B;

        public const int FTS_ERROR_WAVELENGTHMETER_OUT_OF_RANGE = 0x11C;

        public const int FTS_ERROR_WRONG_TABLE = 0x11E;

        public const int FTS_ERROR_MISSED_PACKET = 0x11F;

        public const int FTS_ERROR_FPGA_MEMORY_OVERFLOW = 0x120;

        public const int FTS_ERROR_LIMIT_REACHED = 0x122;

        public const int FTS_ERROR_ABORT_ACQUISITION = 0x123;

        public const int FTS_FINISHED = 0x124;

        public const int FTS_ERROR_RESAMPLING_FAILED = 0x125;

        public const int FTS_ERROR_REF_NOT_MONOCHROMATIC = 0x126;

        public const int FTS_ERROR_MULTIPLE_WAVELENGTHS_FOUND = 0x127;

        public const int FTS_ERROR_PIEZO_FAILED_TO_FIND_MAXIMUM = 0x128;

        public const int FTS_ERROR_PIEZO_DATA_RETRIEVAL_FAILED = 0x129;

        public const int FTS_ERROR_STAGE_STATUS = 0x12A;

        public const int FTS_ERROR_STAGE_STATUS_WARNING = 0x12B;

        public const int FTS_ERROR_SHUTTER_STUCK_CANT_UNSTUCK = 0x130;

        public const int FTS_ERROR_DAC_ERROR = 0x131;

        public const int FTS_ERROR_ATTENUATIONFILTER_STUCK = 0x132;

        public const int FTS_ERROR_BBREF_NOT_BROADBAND = 0x133;

        public const int FTS_ERROR_MEASURED_OPD_RANGE_TOO_SHORT = 0x134;

        public const int FTS_ERROR_ZERO_PATH_DIFFERENCE_POSITION_TOO_CLOSE = 0x135;

        public const int FTS_ERROR_ZERO_PATH_DIFFERENCE_POSITION_TOO_FAR = 0x136;

        public const int FTS_ERROR_ZERO_PATH_DIFFERENCE_CALCULATION_FAILED = 0x137;

        public const int FTS_ERROR_GAIN_LEVEL_HIGHER_THAN_ALLOWED = 0x138;

        public const int FTS_ERROR_SPECTRUM_STITCHING_FAILED = 0x139;

        /// <summary>
        /// The overlay codes 0x140 (320) and 0x141 (321) have no ERROR in their names, yet they
        /// share the range of the error values.
        /// </summary>
        public const int FTS_START_OVERLAY = 0x140;

        public const int FTS_CLOSE_OVERLAY = 0x141;

        public const int FTS_ERROR_FILTER_TURNED_OFF = 0x142;

        public const int FTS_ERROR_NO_ZPD_FOUND = 0x143;

        public const int FTS_ERROR_FAILED_TO_RELOCK = 0x144;

        /// <summary>
        /// Highest value in the class: 0x145, or 325 in decimal.
        /// </summary>
        public const int FTS_ERROR_RESTARTING_SWEEP = 0x145;
    }
}
