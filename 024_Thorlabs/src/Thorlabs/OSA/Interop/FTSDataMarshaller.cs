using System;
using System.Diagnostics;
using System.Runtime.InteropServices;


namespace Thorlabs.OSA.Interop;

/// <summary>
/// Two floats packed on a 4-byte boundary, so an array of these has the same layout as interleaved
/// real and imaginary float pairs on the native side.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct complex_f
{
    public float re;
    public float im;

    /// <summary>
    /// A parameterless struct constructor needs C# 10 or later; it sets both parts to zero.
    /// </summary>
    public complex_f()
    {
        this.re = 0.0F;
        this.im = 0.0F;
    }
    /// <summary>
    /// Builds a purely real value with the imaginary part set to zero.
    /// </summary>
    public complex_f(float real)
    {
        this.re = real;
        this.im = 0.0F;
    }
    public complex_f(float a, float b)
    {
        this.re = a;
        this.im = b;
    }
}

/// <summary>
/// Sequential layout with Pack 4 so the field offsets match the native structure it is marshalled
/// to.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct FTSData
{
    public system_settings_t system_settings;
}

/// <summary>
/// Integer constants that mirror native defines; the values travel across interop and into files,
/// so they must not be renumbered.
/// </summary>
public static class FTSDataConsts
{
    public const int MAX_GAINLEVELS_PER_SCAN_TEMP = (16);
    public const int MAX_OFFSETS_PER_SCAN_TEMP = (16);
    public const int MAX_CALIBRATION_COEFFICIENTS_TEMP = (32);
    public const int MAX_PHASE_POLY_ORDER_TEMP = (3);
    public const int MAX_SPECTROMETER_NUM_TEMP = (8);
    public const int MAX_SPECTROMETER_CHANNELS_TEMP = (6);
    public const int SOURCE_TYPE_UNKNOWN_TEMP = 3;
    /// <summary>
    /// Most "unknown" or "undefined" markers here are 65535 (0xFFFF), the largest 16-bit unsigned
    /// value; some fields use 128 or 255 instead, so check the matching constant rather than
    /// assuming one sentinel.
    /// </summary>
    public const int AUTOGAIN_STATUS_UNKNOWN_TEMP = 65535;
    public const int OSA200_SERIES_TEMP = 0;
    public const int REDSTONE_SERIES_TEMP = 1;
    public const int DETECTOR_TYPE_REF_TEMP = 1;
    public const int MAX_ZEROFILL_FACTOR_TEMP = 2;
    public const int SOURCE_TYPE_MONOCHROMATIC_TEMP = 0;
    public const int SOURCE_TYPE_BROADBAND_TEMP = 1;
    public const int SOURCE_TYPE_NOISE_TEMP = 2;
    public const int SOURCE_TYPE_BROADBAND_OUTSIDE_DETECTOR_RANGE_TEMP = 4;
    public const int SOURCE_TYPE_MONOCHROMATIC_OUTSIDE_DETECTOR_RANGE_TEMP = 5;
    public const int SOURCE_TYPE_UNDEFINED_TEMP = 65535;

    /// <summary>
    /// The 82xx values have bit 13 set; the virtual variants add 256 to the real model value, e.g.
    /// 8194 + 256 = 8450.
    /// </summary>
    public const int INSTRUMENT_REDSTONE302_TEMP = 8194;
    public const int INSTRUMENT_REDSTONE305_TEMP = 8197;
    public const int INSTRUMENT_VIRTUAL_REDSTONE302_TEMP = 8450;
    public const int INSTRUMENT_VIRTUAL_REDSTONE305_TEMP = 8453;

    /// <summary>
    /// Negative optical path difference in cm, i.e. -0.015 cm = -150 µm on the short side of the
    /// interferogram.
    /// </summary>
    public const double MIN_OPD_USED_FOR_A_RESAMPLED_SINGLESIDED_INTERFEROGRAM_CM_TEMP = (-0.015);    /*!< only used for a RESAMPLED_SINGLESIDED interferogram */

    #region AutogainStatus
    public const int AUTOGAIN_STATUS_NOT_IN_USE_TEMP = 0;	/* no autogain                                        */
    public const int AUTOGAIN_STATUS_NOT_FINISHED_YET_TEMP = 1; /* autogain in use at the moment                      */
    public const int AUTOGAIN_STATUS_SATISFIED_TEMP = 2;	/* autogain not, because the dedicated detector       */
                                        /* performs well, i.e. voltages are excellent         */
    public const int AUTOGAIN_STATUS_INCREASING_GAIN_TEMP = 3;	/* autogain used and is increasing the gain at the    */
                                        /* moment                                             */
    public const int AUTOGAIN_STATUS_DECREASING_GAIN_TEMP = 4;	/* autogain used and is decreasing the gain at the    */
                                        /* moment                                             */
    public const int AUTOGAIN_STATUS_WANTS_TO_DECREASE_BUT_NO_SUITABLE_GAIN_WAS_FOUND_TEMP = 5;	/* the new gain would be expected to work, but we     */
                        /* have no suitable gain.     */
    public const int AUTOGAIN_STATUS_WANTS_TO_INCREASE_BUT_NO_SUITABLE_GAIN_WAS_FOUND_TEMP = 6; /* ... too, this gain had not enough sensitivity.     */
    #endregion

    #region Acquisition
    public const int ACQUISITION_UNKNOWN_TEMP = 128;
    #endregion

    #region APODIZATION
    public const int APODIZATION_UNKNOWN_TEMP = 128;
    #endregion

    #region INTERFEROGRAM_PROPERTY
    /// <summary>
    /// Interferogram properties are bit flags and may be combined; 255 marks the whole set as
    /// unchecked.
    /// </summary>
    public const int INTERFEROGRAM_PROPERTY_SATURATED_TEMP = (0x01);	/*!< Unreliable. Interferogram is corrupt. */
    public const int INTERFEROGRAM_PROPERTY_NONLINEAR_REGIME_TEMP = (0x02);	/*!< Warning. Interferogram is in the AC-nonlinear regime. */
    public const int INTERFEROGRAM_PROPERTY_TOO_STRONG_WITH_FILTER_TEMP = (0x04);	/*!< Warning. Interferogram is too strong,
													     but can be used because an optical filter is applied
													     and the intensity outside pass 
													     band is rather low. */
    public const int INTERFEROGRAM_PROPERTY_UNKNOWN_TEMP = 255; /*!< Unreliability not checked yet. */
    #endregion

    #region INSTRUMENT_UNKNOWN
    public const int INSTRUMENT_UNKNOWN_TEMP = 0;//!< Instrument is unknown.
    #endregion

    #region DETECTOR_COOLING_DISABLED
    public const int DETECTOR_COOLING_DISABLED_TEMP = (65535); //!< Detector cooling is disabled.
    #endregion

    #region SERIES_UNKNOWN
    public const int UNKNOWN_SERIES_TEMP = (65535);
    #endregion

    #region DETECTOR_TYPE_UNKNOWN
    public const int DETECTOR_TYPE_UNKNOWN_TEMP = (65535);
    #endregion

    #region DETECTOR_SORT
    public const int DETECTOR_SORT_UNKNOWN_TEMP = (65535); /*!< Unknown detector */
    #endregion

    #region AMP_TYPE
    public const int AMP_UNKNOWN_TEMP = (65535);/*!< AMP type is unknown. */
    #endregion

    #region CHANNEL_STATUS (Spectrometer)
    public const int CHANNEL_STATUS_UNKNOWN_TEMP = (0xFFFF); /*!< Unknown AMP channel status. */
    #endregion

    #region GAIN_INDEX_UNKNOWN
    public const int UNKNOWN_GAIN_INDEX_TEMP = (0xFFFF);
    #endregion


    #region OSA200_SERIES
    /// <summary>
    /// Null-terminated byte sequence in the form of a C string, for comparison with native buffers;
    /// returned as a span over constant data, so callers must copy it before changing it.
    /// </summary>
    public static ReadOnlySpan<byte> OSA200_SERIES_STRING_TEMP => [71, 79, 84, 95, 79, 83, 65, 50, 48, 48, 95, 83, 69, 82, 73, 69, 83, 0];
    #endregion

    #region REDSTONE_SERIES
    /// <summary>
    /// Null-terminated byte sequence in the form of a C string, held the same way as the one above.
    /// </summary>
    public static ReadOnlySpan<byte> REDSTONE_SERIES_STRING_TEMP => [71, 79, 84, 95, 82, 69, 68, 83, 84, 79, 78, 69, 95, 83, 69, 82, 73, 69, 83, 0];
    #endregion

    #region SPC_MAX_SPECTRUM_FILE_VERSION
    /// <summary>
    /// Highest spectrum file header version this code accepts.
    /// </summary>
    public const int spectrum_t_hdr_version = 15;
    #endregion

    #region FTS_LIB_VERSION_STRING
    /// <summary>
    /// Model codes: the low bits hold the model number, bit 4 marks a B variant and bit 5 a C
    /// variant. For example OSA203C = 3 | 32 = 35.
    /// </summary>
    public const int INSTRUMENT_OSA201_TEMP = (1);
    public const int INSTRUMENT_OSA201B_TEMP = (1 | (1 << 4));
    public const int INSTRUMENT_OSA201C_TEMP = (1 | (1 << 5));
    public const int INSTRUMENT_OSA202_TEMP = (2);
    public const int INSTRUMENT_OSA202C_TEMP = (2 | (1 << 5));
    public const int INSTRUMENT_OSA203_TEMP = (3);
    public const int INSTRUMENT_OSA203B_TEMP = (3 | (1 << 4));
    public const int INSTRUMENT_OSA203C_TEMP = (3 | (1 << 5));
    public const int INSTRUMENT_OSA205_TEMP = (5);
    public const int INSTRUMENT_OSA205C_TEMP = (5 | (1 << 5));
    public const int INSTRUMENT_OSA206_TEMP = (6);
    public const int INSTRUMENT_OSA206C_TEMP = (6 | (1 << 5));
    public const int INSTRUMENT_OSA207_TEMP = (7);
    public const int INSTRUMENT_OSA207C_TEMP = (7 | (1 << 5));
    /// <summary>
    /// Virtual instruments move the model number up by 8 bits and the variant flags to bits 12 and
    /// 13. For example virtual OSA203C = 768 | 8192 = 8960.
    /// </summary>
    public const int INSTRUMENT_VIRTUAL_OSA201_TEMP = (1 << 8);
    public const int INSTRUMENT_VIRTUAL_OSA201C_TEMP = ((1 << 8) | (1 << 13));
    public const int INSTRUMENT_VIRTUAL_OSA202_TEMP = (2 << 8);
    public const int INSTRUMENT_VIRTUAL_OSA202C_TEMP = ((2 << 8) | (1 << 13));
    public const int INSTRUMENT_VIRTUAL_OSA203_TEMP = (3 << 8);
    public const int INSTRUMENT_VIRTUAL_OSA203B_TEMP = ((3 << 8) | (1 << 12));
    public const int INSTRUMENT_VIRTUAL_OSA203C_TEMP = ((3 << 8) | (1 << 13));
    public const int INSTRUMENT_VIRTUAL_OSA205_TEMP = (5 << 8);
    public const int INSTRUMENT_VIRTUAL_OSA205C_TEMP = ((5 << 8) | (1 << 13));
    #endregion

    #region APODIZATION
    public const int APODIZATION_NONE_TEMP = 0;
    public const int APODIZATION_NORTON_BEER_WEAK_TEMP = 1; //!<Shoulder-to-peak amplitude ratio of first spectral sidelobe 0.78%.
    public const int APODIZATION_NORTON_BEER_MEDIUM_TEMP = 2;	//!<Shoulder-to-peak amplitude ratio of first spectral sidelobe 0.09%.
    public const int APODIZATION_NORTON_BEER_STRONG_TEMP = 3;	//!<Shoulder-to-peak amplitude ratio of first spectral sidelobe 0.005%.
    public const int APODIZATION_TRIANGULAR_TEMP = 4;
    public const int APODIZATION_COSINE_TEMP = 5;
    public const int APODIZATION_HANN_TEMP = 6;
    public const int APODIZATION_HAMMING_TEMP = 7;	//!<Hamming apodization.
    public const int APODIZATION_BLACKMANHARRIS3_TEMP = 8;	//!<Blackman-Harris apodization.
    public const int APODIZATION_BLACKMANHARRIS4_TEMP = 9;	//!<Blackman-Harris apodization.
    public const int APODIZATION_GAUSSIAN_TEMP = 10;
    public const int APODIZATION_TWO_PASS_HANN_TEMP = 11;
    /// <summary>
    /// Count of apodization types; valid values are 0 to 11.
    /// </summary>
    public const int APODIZATION_TYPE_NUM_TEMP = 12;
    #endregion

    #region PHASE_CORRECTION
    public const int PHASE_CORRECTION_NONE_TEMP = 0;	//!< No phase correction. 
    public const int PHASE_CORRECTION_OSA20X_MERTZ_TEMP = 1; //!< Fully phase corrected, Mertz correction.
    public const int PHASE_CORRECTION_OSA20X_FORMAN_TEMP = 2; //!< Fully phase corrected, Forman correction.
    public const int PHASE_CORRECTION_OSA30X_MERTZ_NO_FITTING_TEMP = 5; //!< Mertz phase correction without fitting the phase and retardation with a polynomial.
    public const int PHASE_CORRECTION_UNKNOWN_TEMP = 128;
    #endregion

    #region RESOLUTION_UNKNOWN
    public const int RESOLUTION_UNKNOWN_TEMP = (65535);
    #endregion

    #region SENSITIVITY_UNKNOWN
    public const int SENSITIVITY_UNKNOWN_TEMP = (65535);
    #endregion

    #region CHANNEL_INDEX_UNKNOWN
    public const int CHANNEL_INDEX_UNKNOWN_TEMP = (65535);
    #endregion

    #region DETECTOR_COOLING_ON
    public const int DETECTOR_COOLING_ON_TEMP = 0; //!< Detector cooling is switched on.
    public const int OSA30X_DETECTOR_COOLING_LOW_TEMP = 10;
    #endregion

    #region DETECTOR_SORT
    public const int DETECTOR_SORT_INAS_TEMP = (7);
    #endregion

    #region FTS_LIB_VERSION
    public const double FTS_LIB_VERSION = 3.36;
    #endregion

    #region spectrum_t (Datatype)
    /// <summary>
    /// Buffer and string lengths must match the sizes of the fixed native arrays, or marshalled
    /// structs lose their alignment.
    /// </summary>
    public const int SERIALNUMBER_LENGTH = 32;

    public const int GENERAL_FIRMWARE_REV_STRLENGTH = 30;

    public const int SOFTWARE_REV_LENGTH = 512;

    public const int INSTRUMENT_SERIES_IDENTIFIER_STRLENGTH = 32; //!< Length of the instrument series identifier string.

    public const int STRING_REDSTONE_MAX_LENGTH = 58;

    public const int SPECTRUM_COMMENT_LENGTH = (128);//!< Maximum number of characters of spectrum's comment.

    public const int SPECTRUM_COMMENT_LONG_LENGTH =(1024 * 4);//!< Maximum number of characters of spectrum's long comment.

    public const int SPECTRUM_NAME_LENGTH = 32;//!< Maximum number of characters of spectrum's name.

    public const int SPECTRUM_SOURCE_STRLENGTH = 24;//!< String length of spectrum source.

    public const int SPECTRUM_OPERATOR_STRLENGTH = 24;//!< String length of operator name.

    public const int SPECTRUM_MODEL_STRLENGTH = 24;//!< String length of Model name.

    public const int MAX_PATH_LENGTH = 512;//!< Maximum length of path strings.

    public const int MAX_TRACEBUFFER_NUM = 64;

    public const int MAX_SMOOTH_PARAMETERS = 4;//!< Maximum number of smooth filter parameters.

    public const int MAX_SPECTRA_PER_FILE = 256;

    public const int CSV_NEWLINE_STRLENGTH = 8;//!< String length of newline character used in .csv files.

    public const int SAMPLES_16380BYTES_NR = 7280;
    #endregion

    #region FILE_FORMAT
    public const int FILE_FORMAT_SPC = (0);	//!< Save as .spc file.
    public const int FILE_FORMAT_CSV = (1);	//!< Save as .csv.
    public const int FILE_FORMAT_SPF2 = (2);	//!< Save as .spf2.
    public const int FILE_FORMAT_TXT = (3);	//!< Save as .txt.
    public const int FILE_FORMAT_MAT_V5 = (4);	//!< Save as .mat (V5).
    public const int FILE_FORMAT_CSV_ZIP = (5);	//!< Save as .csv.zip.
    public const int FILE_FORMAT_TXT_ZIP = (6);	//!< Save as .txt.zip.
    public const int FILE_FORMAT_JCAMPDX = (7);	//!< Save as JCAMP-DX.
    public const int FILE_FORMAT_HITRAN_XSC = (8); //!< Save as HITRAN xsc.
    public const int FILE_FORMAT_SPF2X = (9);  //!< Save as spf2x.
    public const int FILE_FORMAT_XML = (10);  //!< Save as xml.
    /// <summary>
    /// Count of file formats; valid values are 0 to 10.
    /// </summary>
    public const int FILE_FORMAT_NUM = (11);	//!< Number of available file formats to save spectra.
    public const int FILE_FORMAT_UNKNOWN = 65535;	//!< The data format of the file is not in the choice list.
    #endregion

    #region SMOOTHING
    public const int SMOOTHING_NONE = (0);	//!< Don't smooth spectrum.
    public const int SMOOTHING_BINOMIAL = (1); //!< Binominal smoothing of spectrum.
    public const int SMOOTHING_SAVITSKY_GOLAY = (2); //!< Savitzky-Golay smoothing of spectrum.
    public const int SMOOTHING_FOURIER = (3); //!< Fourier smoothing of spectrum.
    public const int SMOOTHING_MOVING_AVERAGE = (4);	//!< Moving Average smoothing of spectrum.
    public const int SMOOTHING_GAUSS = (5);//!< Gauss smoothing of spectrum.
    /// <summary>
    /// Count of smoothing types; 128 marks unknown.
    /// </summary>
    public const int SMOOTHING_TYPE_NUM = (6);//!< Number of available smoothing types.
    public const int SMOOTHING_UNKNOWN = (128);//!< Smoothing type unknown.
    #endregion

    #region DERIVATIVE
    public const int DERIVATIVE_FINITE_DIFFERENCE = (0);//!< Calculate derivatives with finite difference.
    public const int DERIVATIVE_SAVITSKY_GOLAY = (1);//!< Calculate derivatives with polynomial fitting in a window.
    public const int DERIVATIVE_TYPE_NUM = (2);//!< Number of derivative types.
    #endregion

    #region FTS_OPTION
    /// <summary>
    /// Option bits start at bit 8 so they do not collide with the low-bit flags below when combined
    /// into one mask.
    /// </summary>
    public const int FTS_OPTION_ARRAY_X = (1 << 8);//!< Option to get the x-array.
    public const int FTS_OPTION_MINMAX_X = (1 << 9);//!< Option to get the x-minmax.

    #region AIR ref_*
    /// <summary>
    /// Air measurement flags, one bit per quantity; the 255 value below marks the whole set as
    /// unknown.
    /// </summary>
    public const int FTS_AIR_MEASURE_TEMP = (1 << 0);
    public const int FTS_AIR_MEASURE_PRESS = (1 << 1);
    public const int FTS_AIR_MEASURE_RELHUM = (1 << 2);
    #endregion

    public const int FTS_AIR_MEASURE_UNKNOWN = (255);
    #endregion

    #region FTS_BUFFER_INDEX
    public const int FTS_BUFFER_INDEX_I = (0);	//!< Index of buffer_intensity_array
    public const int FTS_BUFFER_INDEX_X = (1);	//!< Index of buffer_xscale_array
    public const int FTS_BUFFER_INDEX_PHI = (2);	//!< Index of buffer_phase_array
    #endregion

    #region SPEC 
    public const int SPEC_INTERFEROGRAM = 0;//!<Interferogram
    public const int SPEC_EMISSION = 1;//!<Emission
    public const int SPEC_TRANSMITTANCE = 2;//!<Transmittance
    public const int SPEC_ABSORBANCE = 3;//!<Absorbance
    public const int SPEC_KUBELKA_MUNK = 4;//!<Kubelka-Munk
    public const int SPEC_REFLECTANCE = 5;//!<Reflectance
    public const int SPEC_LOG_1_R = 6;//!<log 1/r
    public const int SPEC_INTERFEROGRAM_ENVELOPE = 7;//!<Interferogram envelope
    public const int SPEC_PHASE = 8;//!<Phase
    public const int SPEC_CROSSSECTION = 9;//!<Crosssection
    public const int SPEC_RAW_INTERFEROGRAM = 10;//!<Raw interferogram
    public const int SPEC_OSCILLOSCOPE_SAMPLING = 11;//!<Oscilloscope sampling
    /// <summary>
    /// The value 12 is not assigned.
    /// </summary>
    public const int SPEC_SPECTRUM_RAW = 13;//!<Spectrum raw
    public const int SPEC_RAMAN = 14; //!< Raman spectrum
    public const int SPEC_UNKNOWN = 99;//!<unknown
    #endregion

    #region INSTRUMENT_TYPE
    public const int INSTRUMENT_TYPE_FOURIER_TRANSFORM = 0;//!< Fourier Transform instrument, e. g. OSA20X & OSA30X.
    public const int INSTRUMENT_TYPE_FABRY_PEROT = 1;//!< Fabry-Perot instrument.
    public const int INSTRUMENT_TYPE_CCD_GRATING = 2;//!< CCD Grating spectrometer.
    public const int INSTRUMENT_TYPE_RAMAN = 3; //!< Raman spectrometer.
    public const int INSTRUMENT_TYPE_UNKNOWN = 0xFFFF; //!< Instrument type is unknown.
    #endregion

    #region TERNARY
    public const int TERNARY_FALSE = (0);
    public const int TERNARY_TRUE = (1);
    public const int TERNARY_UNDEFINED = (65535);
    #endregion

    #region TRIGGER
    public const int TRIGGER_NONE = (0);//!< Motorized Michelson move is triggered by time.
    public const int TRIGGER_EXTERNAL = (1);//!< Motorized Michelson move is triggered externally.
    public const int TRIGGER_UNKNOWN = (65535); //!< Unknown trigger mode.
    #endregion

    #region X_VAL
    public const int X_VAL_MINMAX = (0); //!< X file with minimum and maximum values.
    public const int X_VAL_ARRAY = (1);//!< X file contains an array of x values.
    public const int X_VAL_UNKNOWN = (255); //!< Unknown x file.
    #endregion

    #region PHI_VAL
    public const int PHI_VAL_NONE = (0); //!< No phi file is assumed to exist.
    public const int PHI_VAL_ARRAY = (1);//!< PHI file containing an array of phi values.
    public const int PHI_VAL_IMAGINARY = (2); //!< PHI file containing the real part of the phase correction data and corresponding data points in the imaginary part.
    public const int PHI_VAL_UNKNOWN = (255); //!< Unknown phase format.
    #endregion

    #region UNIT
    /// <summary>
    /// X units are numbered from 0 upward. Y units start at 32769 (0x8001), so the high bit of a
    /// 16-bit value separates the two groups. The value 0 is shared as "no unit".
    /// </summary>
    public const int UNIT_NO_UNIT = (0);//!<No unit
    public const int X_UNIT_CM = (1);//!<cm
    public const int X_UNIT_CM_1 = (2);//!<cm-1
    public const int X_UNIT_THZ = (3);//!<THz
    public const int X_UNIT_NM_VAC = (4);//!<nm (vacuum)
    public const int X_UNIT_NM_AIR = (5);//!<nm (air) 
    public const int X_UNIT_EV = (6);//!<eV
    public const int X_UNIT_INDEX = (7);//!<index
    public const int X_UNIT_SECONDS = (8);//!<seconds
    public const int X_UNIT_PIXEL = (9);//!<pixel number
    public const int X_UNIT_HERTZ = (10);  //!< Hz
    public const int X_UNIT_RAMANSHIFT_WAVENUMBER = (11);	//!<cm-1 with offset (e.g. with in the case of a Raman spectrum)
    public const int X_UNIT_UNKNOWN = (65534);//!<Unit is unknown.
    public const int Y_UNIT_AU = (32769);//!<Arbitrary units
    public const int Y_UNIT_COUNTS = (32770);//!<Counts
    public const int Y_UNIT_DBM = (32771);//!<dBm
    public const int Y_UNIT_DBM_NORM = (32772);//!<dBm normalized
    public const int Y_UNIT_MW = (32773);//!<mW
    public const int Y_UNIT_MW_NORM = (32774);//!<mW normalized
    public const int Y_UNIT_PERCENT = (32775);//!<%
    public const int Y_UNIT_RADIANS = (32776);//!<rad
    public const int Y_UNIT_DEGREES = (32777);//!<degrees
    public const int Y_UNIT_CELSIUS = (32778);//!<deg. Celsius
    public const int Y_UNIT_KELVIN = (32779);//!<K
    public const int Y_UNIT_HPA = (32780);//!<hPa
    public const int Y_UNIT_LOG = (32781);//!<log[x]
    public const int Y_UNIT_DB = (32782);//!<dB
    public const int Y_UNIT_PP = (32783);//!<parts per
    public const int Y_UNIT_MIXED = (32784);//!<There are multiple units of y-scales in the y-array
    public const int Y_UNIT_INTENSITY = (32785);//!<Spectrum intensity on linear scale.
    public const int Y_UNIT_LOGINTENSITY = (32786);//!<Spectrum intensity on log scale.
    public const int Y_UNIT_CAL_I = (32787);//!<Spectrum intensity in CAL unit on linear scale
    public const int Y_UNIT_CAL_LOGI = (32788);//!<Spectrum intensity in CAL unit on log scale
    public const int Y_UNIT_ATMOSPHERE = (32789);//!<atm
    public const int Y_UNIT_TORR = (32790);//!<torr
    public const int Y_UNIT_PSI = (32791);//!<pounds per squared inch
    public const int Y_UNIT_LOG_COUNTS = (32792);//!<Log of Counts
    public const int Y_UNIT_CM2_MOLEC = (32793);//!<cm2/molecule (absorption cross section)
    public const int Y_UNIT_MOLEC_CM2 = (32794);//!<molecule/cm2 (columnar density)
    public const int Y_UNIT_GRAMS_CM2 = (32795);//!<gram/centimeter squared
    public const int Y_UNIT_MOLEC_CM3 = (32796);//!<molecule/cm3
    public const int Y_UNIT_GRAMS_CM3 = (32797);//!<gram/centimeter cubed
    public const int Y_UNIT_MOL_DM3 = (32798);//!<mol/decimeter3
    public const int Y_UNIT_TRANSMITTANCE = (32799);//!<Transmittance [-]
    public const int Y_UNIT_UNKNOWN = (65535);//!<Unit is unknown.
    #endregion
}

#region NativeAnnotationAttribute
/// <summary>
/// Marks declarations with native annotation text; being conditional on DEBUG, uses are dropped
/// from builds without that symbol.
/// </summary>
[AttributeUsage(
    AttributeTargets.Struct |
    AttributeTargets.Enum |
    AttributeTargets.Property |
    AttributeTargets.Field |
    AttributeTargets.Parameter |
    AttributeTargets.ReturnValue,
    AllowMultiple = true,
    Inherited = false)]
[Conditional("DEBUG")]
public sealed class NativeAnnotationAttribute(string annotation) : Attribute
{
    private readonly string _annotation = annotation;

    public string Annotation => _annotation;
}
#endregion

#region NativeTypeNameAttribute
/// <summary>Indicates the native type name of the attributed declaration.</summary>
[AttributeUsage(
    AttributeTargets.Struct |
    AttributeTargets.Enum |
    AttributeTargets.Property |
    AttributeTargets.Field |
    AttributeTargets.Parameter |
    AttributeTargets.ReturnValue,
    AllowMultiple = false,
    Inherited = true)]
[Conditional("DEBUG")]
public sealed class NativeTypeNameAttribute(string name) : Attribute
{
    private readonly string _name = name;

    public string Name => _name;
}
#endregion
