/*
 * Wraps a pointer to a native spectrum block. The block is either allocated through
 * SpectrumManagement, in which case it is owned and freed by Dispose or the finalizer, or handed
 * in by a derived class and only borrowed. Every accessor goes through Contents(), which throws
 * once the pointer has been cleared by Dispose, so no member touches freed memory through this
 * object. Length, the x and phase format setters and EnsurePhiArray call ResizeSpectrum first, so
 * the arrays cover the length before a flag says an array is in use. Texts live in fixed-size
 * UTF-8 buffers with a terminating zero. Fixed native arrays are reached only after CheckIndex.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SelteTia
{
    /// <summary>
    /// Managed owner of one native spectrum block (spectrum_t) and its arrays. Value, X and Phi
    /// are views on the native arrays; the fields of the block are exposed under their native
    /// names.
    /// </summary>
    public unsafe class SpectrumStruct : IDisposable
    {
        /// <summary>
        /// Null after Dispose, and Contents() treats null as disposed.
        /// </summary>
        private spectrum_t* m_spec;

        /// <summary>
        /// True only for blocks allocated by the public constructors, and decides whether Dispose
        /// frees the block.
        /// </summary>
        private bool m_ownsSpectrum;

        /// <summary>
        /// Makes Dispose run once: a second call, or the finalizer after a call, returns early.
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Only stored and handed back by Log; no other member here reads it.
        /// </summary>
        private ISpectrumLog m_log;

        /// <summary>
        /// No x array and no phase array; only the value array is allocated.
        /// </summary>
        public SpectrumStruct(uint length)
            : this(length, false, false)
        {
        }

        public SpectrumStruct(uint length, bool addX)
            : this(length, addX, false)
        {
        }

        public SpectrumStruct(uint length, bool addX, bool addPhi)
        {
            // The value array gets length points; the x and phase arrays are allocated only when
            // requested.
            m_spec = SpectrumManagement.AllocateOneSpectrum(length, addX, addPhi);
            m_ownsSpectrum = true;
        }

        /// <summary>
        /// A view of a block that belongs to the library (e.g. a trace buffer); it is not freed here.
        /// </summary>
        protected SpectrumStruct(spectrum_t* spectrum)
        {
            // Borrowed block: the caller must keep it alive for as long as this object is used,
            // because Dispose only forgets the pointer.
            m_spec = spectrum;
            m_ownsSpectrum = false;
        }

        ~SpectrumStruct()
        {
            // Dispose(bool) does not branch on its argument, so the finalizer frees an owned block
            // exactly as an explicit Dispose does.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Prevents the finalizer from running later for a block that is already freed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (m_isDisposed)
            {
                return;
            }
            // Set before freeing, so a repeated or concurrent-looking re-entry stops at the check
            // above.
            m_isDisposed = true;
            // Borrowed blocks are never freed here; they are only dropped.
            if (m_ownsSpectrum && null != m_spec)
            {
                SpectrumManagement.FreeSpectrum(m_spec);
            }
            // Clearing the pointer makes every later accessor throw ObjectDisposedException
            // instead of reading freed memory.
            m_spec = null;
        }

        /// <summary>
        /// The native block; valid while this object is alive and not disposed.
        /// </summary>
        public spectrum_t* Contents()
        {
            // Also fires if the protected constructor was given null.
            if (null == m_spec)
            {
                throw new ObjectDisposedException("SpectrumStruct");
            }
            return m_spec;
        }

        public float* GetSpectralData()
        {
            return Contents()->I;
        }

        public float* GetXArray()
        {
            return Contents()->x;
        }

        #region Size and format

        /// <summary>
        /// Each maximum is one less than the buffer size used in the Texts region (32, 4096, 24,
        /// 24, 24, 32, 32), because SetText keeps the last byte for the terminating zero.
        /// </summary>
        public static int NameMaxLength { get { return 31; } }
        public static int CommentMaxLength { get { return 4095; } }
        public static int SourceMaxLength { get { return 23; } }
        public static int InstrumentModelMaxLength { get { return 23; } }
        public static int InstrumentOperatorMaxLength { get { return 23; } }
        public static int interferometerSerialMaxLength { get { return 31; } }
        public static int InstrumentSeriesIdentifierMaxLength { get { return 31; } }

        /// <summary>
        /// Number of points. A length beyond the allocated arrays enlarges them.
        /// </summary>
        public uint Length
        {
            get { return Contents()->length; }
            set
            {
                // Grows the arrays when any array in use is too short. For example, with 100
                // values allocated, x in an array with 80 allocated, and value 90, Resize runs. An
                // x array that exists while the format is min/max is not counted, so it is not
                // grown.
                if (value > AllocatedSpectralArray || (XAxisValuesInArray && value > AllocatedXArray) || (PhiValuesInArray && value > AllocatedPhaseArray))
                {
                    // Passes the current flags, so arrays in use keep existing and unused ones are
                    // not requested.
                    Resize(value, XAxisValuesInArray, PhiValuesInArray);
                }
                // Written after any resize. A smaller length never shrinks the arrays.
                Contents()->length = value;
            }
        }

        public uint AllocatedSpectralArray { get { return Contents()->__allocatedLengthI; } }
        public uint AllocatedXArray { get { return Contents()->__allocatedLengthx; } }
        public uint AllocatedPhaseArray { get { return Contents()->__allocatedLengthPhi; } }

        /// <summary>
        /// The getter casts the stored byte. The setter makes room in the x array before the flag
        /// is switched to array mode.
        /// </summary>
        public XDataFormat xValueFormat
        {
            get { return (XDataFormat)Contents()->xValueFormat; }
            set
            {
                // Only the allocated count is compared, and the phase array is kept as it is.
                if (XDataFormat.FLOAT_TYPE == value && AllocatedXArray < Length)
                {
                    SpectrumManagement.ResizeSpectrum(Contents(), Length, true, PhiValuesInArray);
                }
                Contents()->xValueFormat = (byte)value;
            }
        }

        /// <summary>
        /// Format 1 means an x array and only counts when the pointer is set, so a flag without an
        /// array reads false.
        /// </summary>
        public bool XAxisValuesInArray { get { return 1 == Contents()->xValueFormat && null != Contents()->x; } }
        /// <summary>
        /// Phase format 1 means phase angles and 2 means imaginary parts, both in the same phi
        /// array.
        /// </summary>
        public bool PhiValuesInArray { get { return 1 == Contents()->phiValueFormat && null != Contents()->phi; } }
        public bool ImaginaryValuesInArray { get { return 2 == Contents()->phiValueFormat && null != Contents()->phi; } }

        public void SetXAxisFormatToArray()
        {
            xValueFormat = XDataFormat.FLOAT_TYPE;
        }

        public void SetXAxisFormatToMinMax()
        {
            // Leaves any x array allocated; XAxisValuesInArray then reads false.
            Contents()->xValueFormat = 0;
        }

        public void SetPhiFormatToArray()
        {
            // The array is made sufficient before the flag is set, so the flag never names a
            // missing or short array.
            EnsurePhiArray();
            Contents()->phiValueFormat = 1;
        }

        public void SetPhiFormatToImaginary()
        {
            EnsurePhiArray();
            Contents()->phiValueFormat = 2;
        }

        public void SetPhiFormatToNone()
        {
            // The phase array stays allocated but is no longer reported as in use.
            Contents()->phiValueFormat = 0;
        }

        private void EnsurePhiArray()
        {
            // Grows or creates the phase array when it is missing or shorter than Length. It
            // passes the current x flag so an x array in use is kept.
            if (AllocatedPhaseArray < Length || null == Contents()->phi)
            {
                SpectrumManagement.ResizeSpectrum(Contents(), Length, XAxisValuesInArray, true);
            }
        }

        /// <summary>
        /// The same call that the Length setter makes with the current flags.
        /// </summary>
        public void Resize(uint length, bool addX, bool addPhi)
        {
            SpectrumManagement.ResizeSpectrum(Contents(), length, addX, addPhi);
        }

        /// <summary>
        /// Copies the header and all arrays into destination, which is resized to fit.
        /// </summary>
        public void CopyTo(SpectrumStruct destination)
        {
            // Destination comes first in the native call. Both objects go through Contents(), so a
            // disposed source or destination throws before anything is copied.
            Module1.CopySpectrum(destination.Contents(), Contents());
        }

        /// <summary>
        /// Brings the header to the current version and checks that the arrays cover the length.
        /// </summary>
        public void ValidateSpectrum()
        {
            spectrum_t* spec = Contents();
            // Stamps the header size and version of this build over whatever the block held.
            spec->hdrsize = (ushort)sizeof(spectrum_t);
            spec->hdrversion = Module1.SpectrumHeaderVersion;
            // A too-short value array is an error, because the values are the spectrum itself.
            if (spec->length > spec->__allocatedLengthI)
            {
                throw new InvalidOperationException(string.Format("The spectrum has {0} points but only {1} are allocated.", spec->length, spec->__allocatedLengthI));
            }
            // The optional arrays are repaired instead: for example, length 512 with only 256 x
            // entries drops x to min/max format (0).
            if (1 == spec->xValueFormat && (null == spec->x || spec->length > spec->__allocatedLengthx))
            {
                spec->xValueFormat = 0;
            }
            // Any nonzero phase format, phase or imaginary, falls back to none when its array
            // cannot cover the length.
            if (0 != spec->phiValueFormat && (null == spec->phi || spec->length > spec->__allocatedLengthPhi))
            {
                spec->phiValueFormat = 0;
            }
        }

        /// <summary>
        /// Raman shifts are computed against one excitation wavelength: a spectrum that has one
        /// hands it to the library, one that has none takes the library's.
        /// </summary>
        public void TransferSetting_RamanExcitation()
        {
            // Zero, negative or NaN counts as having no wavelength, since each fails this
            // comparison, so the library's value is copied in.
            if (Contents()->excitationWavelength_nm > 0.0)
            {
                Module1.RamanExcitationWavelength_nm = Contents()->excitationWavelength_nm;
            }
            else
            {
                Contents()->excitationWavelength_nm = Module1.RamanExcitationWavelength_nm;
            }
        }

        #endregion

        #region Arrays

        /// <summary>
        /// Each read creates a new ArrayWrapper over this object; the three properties differ only
        /// in the array kind they pass.
        /// </summary>
        public ArrayWrapper Value { get { return new ArrayWrapper(this, ArrayWrapper.ArrayKind.Value); } }
        public ArrayWrapper X { get { return new ArrayWrapper(this, ArrayWrapper.ArrayKind.X); } }
        public ArrayWrapper Phi { get { return new ArrayWrapper(this, ArrayWrapper.ArrayKind.Phi); } }

        public double GetIndexAtX(double x)
        {
            // The index is a double, so positions between points can be expressed; GetValueAtX
            // combines this with GetValueAtIndex.
            return Module1.GetIndexAtX(Contents(), x);
        }

        public double GetXAtIndex(double index)
        {
            return Module1.GetXAtIndex(Contents(), index);
        }

        public double GetValueAtIndex(double index)
        {
            return Module1.GetValueAtIndex(Contents(), index);
        }

        public double GetValueAtX(double x)
        {
            return GetValueAtIndex(GetIndexAtX(x));
        }

        public void UpdateYLimits()
        {
            Module1.UpdateYLimits(Contents());
        }

        /// <summary>
        /// y limits of the points whose x lies between xLow and xHigh.
        /// </summary>
        public void UpdateYLimits(double xLow, double xHigh)
        {
            // The two managed arrays are paired by position, so x[i] is the x of y[i]; x must be
            // at least as long as y.
            double[] x = Module1.GetX(Contents()), y = Module1.GetY(Contents());
            // Bounds may come in either order: xLow 2000 with xHigh 1000 selects the same points
            // as 1000 and 2000. NaN and infinite values are left out so they cannot become limits.
            double[] inside = y.Where((v, i) => x[i] >= Math.Min(xLow, xHigh) && x[i] <= Math.Max(xLow, xHigh) && !double.IsNaN(v) && !double.IsInfinity(v)).ToArray();
            // With no point inside the range, both limits become zero. The double minimum and
            // maximum are narrowed to float.
            Contents()->y_min = inside.Length > 0 ? (float)inside.Min() : 0f;
            Contents()->y_max = inside.Length > 0 ? (float)inside.Max() : 0f;
        }

        public bool IsInterferogram()
        {
            // Type 0 marks an interferogram and type 10 a raw interferogram; all other types are
            // neither.
            return 0 == Contents()->type;
        }

        public bool IsRawInterferogram()
        {
            return 10 == Contents()->type;
        }

        #endregion

        #region Log

        public ISpectrumLog Log
        {
            // The object is only held, not disposed with the spectrum.
            get { return m_log; }
            set { m_log = value; }
        }

        public bool ContainsLogData()
        {
            spectrum_t* spec = Contents();
            // A log counts only if the pointer is set, space is allocated and the first byte is
            // nonzero; a buffer starting with a zero byte counts as no log.
            return null != spec->logData && spec->__allocatedLengthLog > 0 && 0 != *(byte*)spec->logData;
        }

        #endregion

        #region Axis

        /// <summary>
        /// Plain pass-throughs with no range checks.
        /// </summary>
        public float x_min { get { return Contents()->x_min; } set { Contents()->x_min = value; } }
        public float x_max { get { return Contents()->x_max; } set { Contents()->x_max = value; } }
        public float x_minWnr { get { return Contents()->x_minWnr; } set { Contents()->x_minWnr = value; } }
        public float x_maxWnr { get { return Contents()->x_maxWnr; } set { Contents()->x_maxWnr = value; } }
        public float y_min { get { return Contents()->y_min; } set { Contents()->y_min = value; } }
        public float y_max { get { return Contents()->y_max; } set { Contents()->y_max = value; } }
        /// <summary>
        /// Int values are cast to ushort on write, so out-of-range values wrap: 70000 becomes 4464
        /// and -1 becomes 65535.
        /// </summary>
        public int XAxisUnit { get { return Contents()->xAxisUnit; } set { Contents()->xAxisUnit = (ushort)value; } }
        public int YAxisUnit { get { return Contents()->yAxisUnit; } set { Contents()->yAxisUnit = (ushort)value; } }
        public int type { get { return Contents()->type; } set { Contents()->type = (ushort)value; } }

        #endregion

        #region Texts

        /// <summary>
        /// The sizes passed here are the full native buffer sizes, terminator included.
        /// </summary>
        public string Name { get { return GetText(Contents()->name, 32); } set { SetText(Contents()->name, 32, value); } }

        public string Comment
        {
            // Only the long buffer is read back.
            get { return GetText(Contents()->commentLong, 4096); }
            set
            {
                SetText(Contents()->commentLong, 4096, value);
                // The same text also goes to the 128-byte short comment and is cut to 127 bytes
                // there. The cut is counted in bytes, not characters.
                SetText(Contents()->comment, 128, value);
            }
        }

        public string Source { get { return GetText(Contents()->source, 24); } set { SetText(Contents()->source, 24, value); } }
        public string InstrumentModel { get { return GetText(Contents()->instr_model_str, 24); } set { SetText(Contents()->instr_model_str, 24, value); } }
        public string InstrumentOperator { get { return GetText(Contents()->instr_operator, 24); } set { SetText(Contents()->instr_operator, 24, value); } }
        public string interferometerSerial { get { return GetText(Contents()->interferometerSerial, 32); } set { SetText(Contents()->interferometerSerial, 32, value); } }
        public string instrumentSeriesIdentifier { get { return GetText(Contents()->instrumentSeriesIdentifier, 32); } set { SetText(Contents()->instrumentSeriesIdentifier, 32, value); } }
        public string softwareVersion { get { return GetText(Contents()->softwareVersion, 30); } set { SetText(Contents()->softwareVersion, 30, value); } }
        public string firmwareVersion { get { return GetText(Contents()->firmwareVersion, 30); } set { SetText(Contents()->firmwareVersion, 30, value); } }

        internal static string GetText(sbyte* buffer, int size)
        {
            // Stops at the first zero or at size, so a full buffer with no terminator is still
            // read safely.
            int length = 0;
            while (length < size && 0 != buffer[length])
            {
                length++;
            }
            // Decodes the counted bytes as UTF-8.
            return new string(buffer, 0, length, Encoding.UTF8);
        }

        internal static void SetText(sbyte* buffer, int size, string text)
        {
            // Null is stored as an empty text.
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
            // Keeps one byte for the zero: with size 24, a 30-byte text copies 23 bytes.
            int length = Math.Min(bytes.Length, size - 1);
            // Writes every byte of the buffer, zeroing the rest so no tail of an older, longer
            // text remains.
            for (int i = 0; i < size; i++)
            {
                buffer[i] = i < length ? (sbyte)bytes[i] : (sbyte)0;
            }
        }

        #endregion

        #region Time

        /// <summary>
        /// Local time of the data: date holds yyyymmdd, time the milliseconds since midnight and
        /// gmtTime the milliseconds since midnight in UTC.
        /// </summary>
        public DateTime TimeStamp
        {
            get
            {
                spectrum_t* spec = Contents();
                // A date of 0 means no time stamp and maps to DateTime.MinValue.
                if (0 == spec->date)
                {
                    return DateTime.MinValue;
                }
                // The date splits as year = date / 10000, month = date / 100 % 100 and day = date
                // % 100. An impossible combination makes the DateTime constructor throw
                // ArgumentOutOfRangeException.
                DateTime day = new DateTime((int)(spec->date / 10000), (int)(spec->date / 100 % 100), (int)(spec->date % 100), 0, 0, 0, DateTimeKind.Local);
                // The milliseconds since midnight are added to the day. gmtTime is not read here.
                return day.AddMilliseconds(spec->time);
            }
            set
            {
                spectrum_t* spec = Contents();
                // UTC values are converted to local time; Local and Unspecified values are taken
                // as local unchanged.
                DateTime local = DateTimeKind.Utc == value.Kind ? value.ToLocalTime() : value;
                spec->date = (uint)(local.Year * 10000 + local.Month * 100 + local.Day);
                // Fractions of a millisecond are dropped: 13:00:00.5 stores 46800500.
                spec->time = (uint)local.TimeOfDay.TotalMilliseconds;
                // Only the time of day is kept, so for zones away from UTC this can be smaller
                // than time, when the UTC day differs.
                spec->gmtTime = (uint)local.ToUniversalTime().TimeOfDay.TotalMilliseconds;
            }
        }

        public DateTime TimeStampUTC
        {
            get
            {
                DateTime local = TimeStamp;
                // MinValue passes through unconverted, so "no time stamp" stays MinValue in both
                // properties.
                return DateTime.MinValue == local ? local : local.ToUniversalTime();
            }
            set
            {
                // SpecifyKind relabels without shifting the clock, so a value of any kind is read
                // as UTC and then converted to local by TimeStamp's setter.
                TimeStamp = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }
        }

        /// <summary>
        /// Raw fields bypass TimeStamp. Setting date or time alone leaves gmtTime as it was.
        /// </summary>
        public uint date { get { return Contents()->date; } set { Contents()->date = value; } }
        public uint time { get { return Contents()->time; } set { Contents()->time = value; } }
        public uint gmtTime { get { return Contents()->gmtTime; } set { Contents()->gmtTime = value; } }

        #endregion

        #region Acquisition

        public uint averageNum { get { return Contents()->averageNum; } set { Contents()->averageNum = value; } }
        public uint interferogramAverageNum { get { return Contents()->interferogramAverageNum; } set { Contents()->interferogramAverageNum = value; } }
        /// <summary>
        /// Any nonzero byte reads as true; writes store exactly 1 or 0.
        /// </summary>
        public bool rollingAverage { get { return 0 != Contents()->rollingAverage; } set { Contents()->rollingAverage = value ? (byte)1 : (byte)0; } }
        public float resolution { get { return Contents()->resolution; } set { Contents()->resolution = value; } }
        public double referenceWavelength_nm_vac { get { return Contents()->referenceWavelength_nm_vac; } set { Contents()->referenceWavelength_nm_vac = value; } }
        public double samplingDistance_cm_vac { get { return Contents()->samplingDistance_cm_vac; } set { Contents()->samplingDistance_cm_vac = value; } }
        public double excitationWavelength_nm { get { return Contents()->excitationWavelength_nm; } set { Contents()->excitationWavelength_nm = value; } }
        public float minOPD_cm { get { return Contents()->minOPD_cm; } set { Contents()->minOPD_cm = value; } }
        public float maxOPD_cm { get { return Contents()->maxOPD_cm; } set { Contents()->maxOPD_cm = value; } }
        public float samplingRate_MHz { get { return Contents()->samplingRate_MHz; } set { Contents()->samplingRate_MHz = value; } }
        public float zeroFillFactor { get { return Contents()->zeroFillFactor; } set { Contents()->zeroFillFactor = value; } }
        /// <summary>
        /// The uint is cast to byte on write, so 256 stores 0. The ushort casts below wrap the same
        /// way above 65535.
        /// </summary>
        public uint apodization { get { return Contents()->apodization; } set { Contents()->apodization = (byte)value; } }
        public byte phaseCorrection { get { return Contents()->phaseCorrection; } set { Contents()->phaseCorrection = value; } }
        public byte acquisitionMode { get { return Contents()->acquisitionMode; } set { Contents()->acquisitionMode = value; } }
        public uint smoothType { get { return Contents()->smoothType; } set { Contents()->smoothType = (ushort)value; } }
        public uint interferogramSmoothType { get { return Contents()->igramSmoothType; } set { Contents()->igramSmoothType = (ushort)value; } }

        public uint GetSmoothParameter(int index)
        {
            // smoothParam has 4 entries. Fixed buffers are not bounds-checked in unsafe code,
            // hence the explicit check before every access.
            CheckIndex(index, 4);
            return Contents()->smoothParam[index];
        }

        public void SetSmoothParameter(int index, uint value)
        {
            CheckIndex(index, 4);
            // High bits beyond ushort are dropped.
            Contents()->smoothParam[index] = (ushort)value;
        }

        public uint GetInterferogramSmoothParameter(int index)
        {
            CheckIndex(index, 4);
            // igramSmoothParam also has 4 entries.
            return Contents()->igramSmoothParam[index];
        }

        public void SetInterferogramSmoothParameter(int index, uint value)
        {
            CheckIndex(index, 4);
            Contents()->igramSmoothParam[index] = (ushort)value;
        }

        public int triggerMode { get { return Contents()->triggerMode; } set { Contents()->triggerMode = (ushort)value; } }
        public double integrationTime_ms { get { return Contents()->integrationTime_ms; } set { Contents()->integrationTime_ms = value; } }
        public byte samplesPerReference { get { return Contents()->samplesPerReference; } set { Contents()->samplesPerReference = value; } }
        public ushort instrumentType { get { return Contents()->instrumentType; } set { Contents()->instrumentType = value; } }
        public ushort instrument_series { get { return Contents()->series; } set { Contents()->series = value; } }
        public ushort instrument_model { get { return Contents()->instrument_model; } set { Contents()->instrument_model = value; } }
        public ushort sensorExposure_ms { get { return Contents()->sensorExposure_ms; } set { Contents()->sensorExposure_ms = value; } }
        public ushort stacking_count { get { return Contents()->stacking_count; } set { Contents()->stacking_count = value; } }

        #endregion

        #region Environment

        public float air_temp { get { return Contents()->air_temp; } set { Contents()->air_temp = value; } }
        public float air_press { get { return Contents()->air_press; } set { Contents()->air_press = value; } }
        public float air_relHum { get { return Contents()->air_relHum; } set { Contents()->air_relHum = value; } }
        public float external_temperature_C { get { return Contents()->external_temperature_C; } set { Contents()->external_temperature_C = value; } }
        public float external_pressure_hPa { get { return Contents()->external_pressure_hPa; } set { Contents()->external_pressure_hPa = value; } }
        public float external_relHum_percent { get { return Contents()->external_relHum_percent; } set { Contents()->external_relHum_percent = value; } }

        public bool IsMeasuredTemperature()
        {
            // Each of these three tests checks its own AirMeasurementFlags bit in
            // air_measureOption.
            return 0 != (Contents()->air_measureOption & (uint)AirMeasurementFlags.MeasureTemperature);
        }

        public bool IsMeasuredPressure()
        {
            return 0 != (Contents()->air_measureOption & (uint)AirMeasurementFlags.MeasurePressure);
        }

        public bool IsMeasuredHumidity()
        {
            return 0 != (Contents()->air_measureOption & (uint)AirMeasurementFlags.MeasureRelativeHumidity);
        }

        #endregion

        #region Detector and status

        public ushort channelIndex { get { return Contents()->channelIndex; } set { Contents()->channelIndex = value; } }
        public uint adcBits { get { return Contents()->adcBits; } set { Contents()->adcBits = (byte)value; } }
        public ushort autogainStatus { get { return Contents()->autogainStatus; } set { Contents()->autogainStatus = value; } }
        public ushort detector_type { get { return Contents()->detectorType; } set { Contents()->detectorType = value; } }
        public ushort detectorCoolingState { get { return Contents()->detectorCoolingState; } set { Contents()->detectorCoolingState = value; } }
        public uint channelStatus { get { return Contents()->channelStatus; } set { Contents()->channelStatus = value; } }
        public uint instrumentStatus { get { return Contents()->instrumentStatus; } set { Contents()->instrumentStatus = value; } }
        public uint sensitivityMode { get { return Contents()->sensitivityMode; } set { Contents()->sensitivityMode = (ushort)value; } }
        public uint resolutionMode { get { return Contents()->resolutionMode; } set { Contents()->resolutionMode = (ushort)value; } }

        public bool IsSaturated
        {
            // Bit 0 of interferogramProperty marks saturation and bit 1 marks nonlinearity.
            get { return 0 != (Contents()->interferogramProperty & 0x01); }
            set { SetInterferogramProperty(0x01, value); }
        }

        public bool IsNonLinear
        {
            get { return 0 != (Contents()->interferogramProperty & 0x02); }
            set { SetInterferogramProperty(0x02, value); }
        }

        private void SetInterferogramProperty(int flag, bool value)
        {
            spectrum_t* spec = Contents();
            // 255 is cleared before one flag is changed, so the other bits are not kept. For
            // example, 255 with IsSaturated = true gives 1. The getters do not treat 255
            // specially, so both read true on it.
            if (255 == spec->interferogramProperty)
            {
                spec->interferogramProperty = 0;
            }
            // Sets or clears only the given bit, leaving the others as they are.
            spec->interferogramProperty = value ? (spec->interferogramProperty | flag) : (spec->interferogramProperty & ~flag);
        }

        public ushort IsAttenuated { get { return Contents()->attenuationFilterUsed; } set { Contents()->attenuationFilterUsed = value; } }
        public ushort GainIndex { get { return Contents()->gainIndex; } set { Contents()->gainIndex = value; } }

        /// <summary>
        /// Position of the gain among the gains the detector allows.
        /// </summary>
        public ushort CurrentGainIndexWithinAllowedGains { get { return (ushort)Contents()->gainPos[0]; } set { Contents()->gainPos[0] = value; } }

        public double GetGainLevel(int index)
        {
            // gainLevel has 16 entries.
            CheckIndex(index, 16);
            return Contents()->gainLevel[index];
        }

        public ushort GetSignalOffset()
        {
            return Contents()->detectorOffset;
        }

        public ushort GetStitchedGainIndex(ushort segment)
        {
            // Six stitched segments exist; the ushort segment is checked like any other index.
            CheckIndex(segment, 6);
            return Contents()->stitched_gainIndex[segment];
        }

        public string GetStitchedContrastsString()
        {
            // Three decimals and invariant culture, so 0.5 becomes "0.500" whatever the current
            // culture.
            return JoinStitched(i => Contents()->stitched_contrast[i].ToString("F3", CultureInfo.InvariantCulture));
        }

        public string GetStitchedIsAttenuatedString()
        {
            return JoinStitched(i => Contents()->stitched_attenuationFilterUsed[i].ToString(CultureInfo.InvariantCulture));
        }

        public string GetStitchedChannelStatusesString()
        {
            return JoinStitched(i => Contents()->stitched_channelStatus[i].ToString(CultureInfo.InvariantCulture));
        }

        public string GetStitchedOffsetsString()
        {
            return JoinStitched(i => Contents()->stitched_detectorOffset[i].ToString(CultureInfo.InvariantCulture));
        }

        public string GetStitchedGainIndicesString()
        {
            return JoinStitched(i => Contents()->stitched_gainIndex[i].ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// One entry per stitched segment, separated by commas.
        /// </summary>
        private string JoinStitched(Func<int, string> entry)
        {
            // The string always has six entries, for example "1,2,0,0,0,0". Each entry calls
            // Contents(), so a disposed object throws.
            return string.Join(",", Enumerable.Range(0, 6).Select(entry).ToArray());
        }

        public ushort refGainIndex { get { return Contents()->refGainIndex; } set { Contents()->refGainIndex = value; } }
        public ushort BBRefGainIndex { get { return Contents()->BBRefGainIndex; } set { Contents()->BBRefGainIndex = value; } }
        public float refSignalInPercent { get { return Contents()->refSignalInPercent; } set { Contents()->refSignalInPercent = value; } }
        public float BBRefSignalInPercent { get { return Contents()->BBRefSignalInPercent; } set { Contents()->BBRefSignalInPercent = value; } }
        public ushort refLaserLocked { get { return Contents()->refLaserLocked; } set { Contents()->refLaserLocked = value; } }
        public ushort refLaserLowPower { get { return Contents()->refLaserLowPower; } set { Contents()->refLaserLowPower = value; } }
        public ushort refLaserHighPower { get { return Contents()->refLaserHighPower; } set { Contents()->refLaserHighPower = value; } }
        public double contrast { get { return Contents()->contrast; } set { Contents()->contrast = value; } }
        public ushort sourceType { get { return Contents()->sourceType; } set { Contents()->sourceType = value; } }
        public ushort isPulsed { get { return Contents()->isPulsed; } set { Contents()->isPulsed = value; } }
        public double approximatePulseFrequency { get { return Contents()->approximatePulseFrequency; } set { Contents()->approximatePulseFrequency = value; } }
        public ushort approximateSamplesPerRefInRawIgram { get { return Contents()->approximateSamplesPerRefInRawIgram; } set { Contents()->approximateSamplesPerRefInRawIgram = value; } }
        public double fractionalIdxZeroPathDifference { get { return Contents()->fractionalIdxZeroPathDifference; } set { Contents()->fractionalIdxZeroPathDifference = value; } }
        public double fractionalIdxZeroPathDifference_BBref { get { return Contents()->fractionalIdxZeroPathDifference_BBRef; } set { Contents()->fractionalIdxZeroPathDifference_BBRef = value; } }
        public double fractionalIdxZeroPathDifference_Ref { get { return Contents()->fractionalIdxZeroPathDifference_Ref; } set { Contents()->fractionalIdxZeroPathDifference_Ref = value; } }
        public double fractionalIdxZeroPathDifference_DUT1 { get { return Contents()->fractionalIdxZeroPathDifference_DUT1; } set { Contents()->fractionalIdxZeroPathDifference_DUT1 = value; } }
        public double fractionalIdxZeroPathDifference_DUT2 { get { return Contents()->fractionalIdxZeroPathDifference_DUT2; } set { Contents()->fractionalIdxZeroPathDifference_DUT2 = value; } }
        public double halfRangeDoubleSidedLowResCm { get { return Contents()->halfRange_DoubleSidedLowRes_cm; } set { Contents()->halfRange_DoubleSidedLowRes_cm = value; } }
        public double halfRangeSingleSidedFullResCm { get { return Contents()->halfRange_SingleSidedFullRes_cm; } set { Contents()->halfRange_SingleSidedFullRes_cm = value; } }
        public float interferogramOffset { get { return Contents()->interferogramOffset; } set { Contents()->interferogramOffset = value; } }
        public float apodizationPowerCompensation { get { return Contents()->apodizationPowerCompensation; } set { Contents()->apodizationPowerCompensation = value; } }
        public int startPos_um { get { return Contents()->startPos_um; } set { Contents()->startPos_um = value; } }
        public int endPos_um { get { return Contents()->endPos_um; } set { Contents()->endPos_um = value; } }
        public int trigPos_um { get { return Contents()->trigPos_um; } set { Contents()->trigPos_um = value; } }
        public float distanceFromStagePosAtoZPD_cm { get { return Contents()->distanceFromStagePosAtoZPD_cm; } set { Contents()->distanceFromStagePosAtoZPD_cm = value; } }
        public float speedFactor { get { return Contents()->speedFactor; } set { Contents()->speedFactor = value; } }
        public float minInterferogram { get { return Contents()->minInterferogram; } set { Contents()->minInterferogram = value; } }
        public float maxInterferogram { get { return Contents()->maxInterferogram; } set { Contents()->maxInterferogram = value; } }

        public double GetPhasePolynomialCoefficient(int index)
        {
            // phasePolynomial has 4 coefficients.
            CheckIndex(index, 4);
            return Contents()->phasePolynomial[index];
        }

        #endregion

        #region Calibration

        /// <summary>
        /// The count is clamped to 32, the size of both calibration arrays: 40 stores 32. The
        /// getter returns the stored byte.
        /// </summary>
        public uint CalibrationCoefficientNum { get { return Contents()->calibCoeffNum; } set { Contents()->calibCoeffNum = (byte)Math.Min(value, 32u); } }

        public float GetCalibrationWavenumber(int index)
        {
            // The index is checked against the array size of 32, not against
            // CalibrationCoefficientNum, so entries past the count can still be read.
            CheckIndex(index, 32);
            return Contents()->calibWaveNr[index];
        }

        public float GetCalibrationCoefficient(int index)
        {
            CheckIndex(index, 32);
            return Contents()->calib_Coeff[index];
        }

        #endregion

        private static void CheckIndex(int index, int size)
        {
            // The message gives the upper bound, for example "between zero and 3" for size 4. The
            // parameter name is always "index", also when a segment is checked.
            if (index < 0 || index >= size)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Format("The index must be between zero and {0:D}.", size - 1));
            }
        }
    }
}
