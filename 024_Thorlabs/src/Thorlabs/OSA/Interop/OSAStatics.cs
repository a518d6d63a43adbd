namespace Thorlabs.OSA.Interop
{
    using System;

    /// <summary>
    /// A laser spectrum.
    /// </summary>
    public struct spectrum_t
    {
        /// <summary>
        /// Field order, types and fixed-buffer sizes follow the native record byte for byte, so
        /// reordering, inserting or resizing a field shifts every later field.
        /// </summary>
        public ushort hdrsize;
        public ushort hdrversion;
        /// <summary>
        /// Length of x and y arrays.
        /// </summary>
        public uint length;
        /// <summary>
        /// X axis unit.
        /// </summary>
        public ushort xAxisUnit;
        /// <summary>
        /// Y axis unit.
        /// </summary>
        public ushort yAxisUnit;
        /// <summary>
        /// Single byte, so any stored code lies in 0 to 255.
        /// </summary>
        public byte acquisitionMode;
        public byte xValueFormat;
        /// <summary>
        /// X axis wavenumber minimal value.
        /// </summary>
        public float x_minWnr;
        /// <summary>
        /// X axis wavenumber max Value.
        /// </summary>
        public float x_maxWnr;
        /// <summary>
        /// X axis wavelength minimal value.
        /// </summary>
        public float x_min;
        /// <summary>
        /// X axis wavelength maximal value.
        /// </summary>
        public float x_max;
        /// <summary>
        /// y minimum amplitude.
        /// </summary>
        public float y_min;
        /// <summary>
        ///  Y maximum amplitude.
        /// </summary>
        public float y_max;
        /// <summary>
        /// Hardware gains used for each samples.
        /// </summary>
        public unsafe fixed double gainLevel[16];
        /// <summary>
        /// Channel gain positions of electronics settings.
        /// </summary>
        public unsafe fixed uint gainPos[16];
        /// <summary>
        /// Resolution of data in nm (for LD and BB-measurement only).
        /// </summary>
        public float resolution;
        /// <summary>
        /// Kept at this position with its 16-bit width, whatever its meaning, because the layout is
        /// positional.
        /// </summary>
        public ushort type;
        /// <summary>
        /// Serial number of interferometer used for this spectrum.
        /// </summary>
        public unsafe fixed sbyte interferometerSerial[32];
        /// <summary>
        /// Reference wavelength [nm, vacuum] (I.E.)  for wavenumber calc.
        /// </summary>
        public double referenceWavelength_nm_vac;
        /// <summary>
        /// Sampling distance [cm, vacuum] for wavenumber calc.
        /// </summary>
        public double samplingDistance_cm_vac;
        /// <summary>
        /// Date and time are raw 32-bit values copied from the native record; no conversion happens
        /// in this struct.
        /// </summary>
        public uint date;
        public uint time;
        public uint gmtTime;
        /// <summary>
        /// Number of averages for measurement.
        /// </summary>
        public uint averageNum;
        /// <summary>
        /// Fixed buffers are inline storage, so these four values sit inside the struct rather than
        /// behind a pointer.
        /// </summary>
        public unsafe fixed ushort smoothParam[4];
        /// <summary>
        /// Type of smoothing used: 0 = NONE, 1 = interferogram smoothing, 2 = spectrum smoothing.
        /// </summary>
        public ushort smoothType;
        public unsafe fixed ushort igramSmoothParam[4];
        /// <summary>
        /// Type of interfergram smoothing: 0 = none, 1 = sinc, 2 = three-term Blackman-Harris.
        /// </summary>
        public ushort igramSmoothType;
        public byte phaseCorrection;
        public byte apodization;
        /// <summary>
        /// The extension factor to calculate the output spec, where the real collected data is zero.
        /// </summary>
        public float zeroFillFactor;
        /// <summary>
        /// Air temperature as measured by Site GPU Monitoring Card.
        /// </summary>
        public float air_temp;
        /// <summary>
        /// Air pressure as measured by Site GPU Monitoring Card.
        /// </summary>
        public float air_press;
        /// <summary>
        /// Air humidity as measured by Site GPU Monitoring Card.
        /// </summary>
        public float air_relHum;
        /// <summary>
        /// Fixed sbyte buffers hold text as signed bytes of a set width; readers must stop at the
        /// buffer end when no terminator is present.
        /// </summary>
        public unsafe fixed sbyte name[32];
        public unsafe fixed sbyte comment[128];
        /// <summary>
        /// Paired with the pointer arrays at the end of the struct; the pointed-to buffers are not
        /// owned by this struct.
        /// </summary>
        public uint __allocatedLengthI;
        public uint __allocatedLengthx;
        public byte adcBits;
        public ushort sensitivityMode;
        public ushort resolutionMode;
        public byte rollingAverage;
        public unsafe fixed sbyte source[24];
        /// <summary>
        /// Up to 32 entries; calibCoeffNum below gives how many are in use, so entries past that
        /// count are not meaningful.
        /// </summary>
        public unsafe fixed float calibWaveNr[32];
        public unsafe fixed float calib_Coeff[32];
        /// <summary>
        /// A byte count of 32-entry buffers, so values above 32 would index past the calibration
        /// arrays.
        /// </summary>
        public byte calibCoeffNum;
        public byte samplesPerReference;
        public float minOPD_cm;
        public float maxOPD_cm;
        public uint air_measureOption;
        public unsafe fixed float phasePolynomial[4];
        public int interferogramProperty;
        public unsafe fixed sbyte instr_operator[24];
        public float interferogramOffset;
        public float apodizationPowerCompensation;
        public ushort instrument_model;
        public byte phiValueFormat;
        public uint __allocatedLengthPhi;
        public ushort instrumentType;
        public ushort triggerMode;
        public double integrationTime_ms;
        public unsafe fixed sbyte instr_model_str[24];
        public uint __allocatedLengthLog;
        /// <summary>
        /// Four-entry buffers; the struct fixes the width but not how the entries are combined.
        /// </summary>
        public unsafe fixed double wavelength_correction[4];
        public unsafe fixed double wavenr_shift[4];
        public unsafe fixed double wavelength_shift[4];
        public float detector_temperature_C;
        public float external_temperature_C;
        public float external_pressure_hPa;
        public float external_relHum_percent;
        public ushort detectorCoolingState;

        /// <summary>
        /// "Instrument Status at Data Collection"
        /// </summary>
        public uint instrumentStatus;
        public byte calculatedWithCUDA;
        public ushort series;
        public ushort channelIndex;
        public uint channelStatus;
        public ushort detectorType;
        public ushort detectorOffset;
        public float samplingRate_MHz;
        public double fractionalIdxZeroPathDifference;
        public double halfRange_DoubleSidedLowRes_cm;
        public double halfRange_SingleSidedFullRes_cm;
        public ushort sourceType;
        public ushort DoNotUse_usedToBeIsBroadband;
        /// <summary>
        /// 4096-byte inline buffer, by far the largest field, so copying this struct by value
        /// copies several kilobytes.
        /// </summary>
        public unsafe fixed sbyte commentLong[4096];
        public ushort refLaserLocked;
        public ushort refLaserLowPower;
        public ushort refLaserHighPower;
        public double contrast;
        public ushort approximateSamplesPerRefInRawIgram;
        public ushort attenuationFilterUsed;
        public float x_minHz;
        public float x_maxHz;
        public ushort gainIndex;
        public ushort noiseAmplitudeCutoffTimes10;
        public double offsetPlot;
        public ushort isPulsed;
        public double approximatePulseFrequency;
        public ushort detectorSort;
        public ushort amplifierSort;

        /// <summary>
        /// Actual interferogram averages number.
        /// </summary>
        public uint interferogramAverageNum;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public double extra_for_temporary_debugging_double_1;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public double extra_for_temporary_debugging_double_2;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public double extra_for_temporary_debugging_double_3;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public double extra_for_temporary_debugging_double_4;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public double extra_for_temporary_debugging_double_5;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public int extra_for_temporary_debugging_int_1;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public int extra_for_temporary_debugging_int_2;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public int extra_for_temporary_debugging_int_3;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public int extra_for_temporary_debugging_int_4;

        /// <summary>
        /// For temporary debugging
        /// </summary>
        public int extra_for_temporary_debugging_int_5;

        /// <summary>
        /// Determine if the laser is stitched.
        /// </summary>
        public ushort isStitched;

        /// <summary>
        /// X axis wavenumber minimal value.
        /// </summary>
        public unsafe fixed float stitched_x_minWnr[6];

        /// <summary>
        /// X axis wavenumber max Value.
        /// </summary>
        public unsafe fixed float stitched_x_maxWnr[6];
        /// <summary>
        /// Each stitched_* buffer holds six slots, one per stitched segment; the six-slot width is
        /// fixed by the layout.
        /// </summary>
        public unsafe fixed ushort stitched_detectorType[6];
        public unsafe fixed double stitched_gainLevel[6];
        public unsafe fixed float stitched_detector_temperature_C[6];
        public unsafe fixed uint stitched_channelStatus[6];
        public unsafe fixed ushort stitched_detectorOffset[6];
        public unsafe fixed double stitched_contrast[6];
        public unsafe fixed ushort stitched_attenuationFilterUsed[6];
        public unsafe fixed ushort stitched_detectorSort[6];
        public unsafe fixed ushort stitched_amplifierSort[6];
        public unsafe fixed ushort stitched_gainIndex[6];
        /// <summary>
        /// Signed 32-bit micrometre positions, so a negative value is representable.
        /// </summary>
        public int startPos_um;
        public int endPos_um;
        public int trigPos_um;
        public float distanceFromStagePosAtoZPD_cm;
        public ushort gainOrOffsetHasChangedSignificantly;
        public float speedFactor;
        public float maxInterferogram;
        public float minInterferogram;
        public unsafe fixed float stitched_maxInterferogram[6];
        public unsafe fixed float stitched_minInterferogram[6];
        public unsafe fixed ushort stitched_detectorCoolingState[6];
        public double fractionalIdxZeroPathDifference_BBRef;
        public double fractionalIdxZeroPathDifference_Ref;
        public double fractionalIdxZeroPathDifference_DUT1;
        public double fractionalIdxZeroPathDifference_DUT2;
        public int idxAtMaxP2Pin200interferogramOr300RawInterferogram;
        public int maxControlLoopError;
        public uint stageStatus;
        public uint latchedStageStatus;
        public uint latchedChannelStatus;
        public uint latchedInstrumentStatus;
        public unsafe fixed uint stitched_latchedChannelStatus[6];

        /// <summary>
        /// "Instrument Driver Software (CPU) revision"
        /// </summary>
        public unsafe fixed sbyte softwareVersion[30];

        /// <summary>
        /// "Instrument Firmware (CPU) revision"
        /// </summary>
        public unsafe fixed sbyte firmwareVersion[30];
        public unsafe fixed sbyte motorFirmwareVersion[30];

        /// <summary>
        /// Original version of hdrversion.
        /// When data is converted from one hdrversion to another, store the original version here.
        /// </summary>
        public ushort hdrversionOriginal;

        /// <summary>
        /// 1 = TNS; 2 = Thorlabs
        /// </summary>
        public ushort importedFileformat;

        /// <summary>
        /// Revision of Software (CPU) code used by OSA.dll (based on svnVersion_Stg)
        /// </summary>
        public unsafe fixed sbyte softwareVersionReconstructionAlgorithms[30];

        /// <summary>
        /// Revision of sensor firmware version (Not used unless the sensor was equipped with FPGA.)
        /// </summary>
        public unsafe fixed sbyte firmwareVersionSensor[30];

        /// <summary>
        /// Instrument's Serial Number
        /// </summary>
        public unsafe fixed sbyte instrumentSeriesIdentifier[32];

        public double excitationWavelength_nm;
        public ushort stacking_count;

        /// <summary>
        /// (x.xx *1000)
        /// </summary>
        public ushort sensorExposure_ms;
        public float sensorGain_dB;
        public ushort sensorBlackLevel_count;
        public double offsetDarkLevel_double;
        public ushort dynamicRange_count;
        public ushort dynamicRangeMedian_count;
        public ushort dynamicRangeUtil_count;
        public ulong flagsMath_64bit;
        public ulong flagsSample_64bit;
        public ulong flagsEnvironment_64bit;
        /// <summary>
        /// The UUID tag is split into its standard fields; each field's range follows its name, not
        /// its wider C# type.
        /// </summary>
        public uint UUIDTagTimeLow_32bit;
        public uint UUIDTagTimeMid_16bit;
        public uint UUIDTagTimeHiAndVer_16bit;
        public ushort UUIDTagClockSeqHiAndReserved_8bit;
        public ushort UUIDTagClockSeqLow_8bit;
        public ulong UUIDTagNode_48bit;
        public ushort refGainIndex;
        public float refSignalInPercent;
        public ushort BBRefGainIndex;
        public float BBRefSignalInPercent;
        public ushort autogainStatus;
        public unsafe fixed ushort stitched_autogainStatus[6];

        /// <summary>
        /// Phase array.
        /// </summary>
        public unsafe float* phi;

        /// <summary>
        /// Amplitude array.
        /// </summary>
        public unsafe float* I;

        /// <summary>
        /// Independent variable array.
        /// </summary>
        public unsafe float* x;

        /// <summary>
        /// 64K bytes reserved for trace log message output. 
        /// </summary>
        public unsafe void* logData;
    }

    /// <summary>
    /// All settings for an instrument instance. 
    /// </summary>
    public struct system_settings_t
    {
        /// <summary>
        /// CSV column separator: 44:',' 9:TAB, 0x20:SPACE.
        /// </summary>
        public byte csv_column_separator;

        /// <summary>
        /// Newline character : 13 for CR, 10 for LF. Windows default value is 13 10 (i.e. CR+LF).
        /// </summary>
        public unsafe fixed sbyte csv_newline[8];

        /// <summary>
        /// Sleep the instruments to save power if the instrument is idal for this period. Disable sleeping if zero.
        /// </summary>
        public uint instrument_sleeptime_minutes;

        /// <summary>
        /// Fixed-width text buffers; strings longer than the buffer cannot be stored.
        /// </summary>
        public unsafe fixed sbyte instr_operator[24];

        /// <summary>
        /// If empty, Thorlabs instrument file will not be written and only specified 3rd party file type will be written
        /// </summary>
        public unsafe fixed sbyte operator_library_path[512];

        /// <summary>
        /// Byte flags; only zero or nonzero has a clear reading here.
        /// </summary>
        public byte log_traceLog_messages;
        public unsafe fixed sbyte softwareVersion[512];
        public ushort debugLevel;
        public byte debugAutoGain;

        /// <summary>
        /// The folder that the auto-gain data will be stored.
        /// </summary>
        public unsafe fixed sbyte debugAutoGain_filepath[512];
        /// <summary>
        /// Last field; its position matters for the native layout like every other field.
        /// </summary>
        public byte firstInstance;
    }

    /// <summary>
    /// Valley is described as a "hole" in the input (wavelength scale) whereas Peak is described as a "pillar" in the input (wavelength scale).\n
    /// Valley is a "Peak Find" function where it searches for all the minima in the dataset.
    /// </summary>
    public struct valley_t
    {
        /// <summary>
        /// The X value at the minimum is known as the "minimumPosition"
        /// </summary>
        public double minimumPosition;
        /// <summary>
        /// This minimum point, or lowest point in the "hole". 
        /// </summary>
        public double minimumLevel;
        /// <summary>
        /// The estimate X value of the tip of the valley is the centroid point.
        /// </summary>
        public double centroidPosition;
        /// <summary>
        /// The centroid Level is the minimum of the hole. 
        /// </summary>
        public double centroidLevel;
        /// <summary>
        /// The baseline is the average from the leftPoint to the rightPoint 
        /// of the base.
        /// </summary>
        public double baseLine;
        /// <summary>
        /// The leftPoint and rightPoint is the start and end point of the base. 
        /// </summary>
        public double baseLine_leftPt;
        /// <summary>
        /// Y level at the left side of the base.
        /// </summary>
        public double baseLine_leftLevel;
        /// <summary>
        /// X value of the points at the right side of the base.
        /// </summary>
        public double baseLine_rightPt;
        /// <summary>
        /// Y level at the right side of the base.
        /// </summary>
        public double baseLine_rightLevel;
        /// <summary>
        /// "Picked Valley minimumLevel - Baseline" = Depth
        /// </summary>
        public double depth;
        /// <summary>
        /// The Valley_depth in dB
        /// </summary>
        public double depth_dB;
        /// <summary>
        /// The Width at 50% of the depth, should be the Width (Left Half + Right Half).
        /// </summary>
        public double halfWidth;
        /// <summary>
        /// Separate from halfWidth; both are kept side by side in the record.
        /// </summary>
        public double width;
        /// <summary>
        /// "Desired Level" - "Baseline" where Desired_Level being a custom specified percentage of Depth. 
        /// !Note, the leftPt and rightPt points with the indicated percentages may not exist. This is because it involves interpolation.
        /// The dataset points are defined/influenced by the sample resolution.
        /// To ensure calculation, pick a smaller resolution which means more sampling points in the dataset.
        /// </summary>
        public double leftPt;
        /// <summary>
        /// "Desired Level" - "Baseline" where Desired_Level being a custom specified percentage of Depth. 
        /// </summary>
        public double rightPt;
        /// <summary>
        /// "Desired Level" - "Baseline" where Desired_Level being a custom specified percentage of Depth. 
        /// </summary>
        public double leftPt_3dB;
        /// <summary>
        /// "Desired Level" - "Baseline" where Desired_Level being a custom specified percentage of Depth. 
        /// </summary>
        public double rightPt_3dB;
    }
}
