// Replacement of the native FTS library (FTSLib), which is not part of this source tree: memory,
// spectrum blocks, trace buffers and the C++/CLI helpers that the SelteTia wrapper calls through
// the global Module1 class.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

internal static unsafe partial class Module1
{
    /// <summary>
    /// Header version written into every spectrum block (spectrum_t).
    /// </summary>
    internal const ushort SpectrumHeaderVersion = 15;

    internal const int X_UNIT_CM = 1, X_UNIT_CM_1 = 2, X_UNIT_THZ = 3, X_UNIT_NM_VAC = 4, X_UNIT_NM_AIR = 5, X_UNIT_EV = 6,
        X_UNIT_INDEX = 7, X_UNIT_RAMANSHIFT_WAVENUMBER = 11;

    internal const int Y_UNIT_AU = 32769, Y_UNIT_DBM = 32771, Y_UNIT_DBM_NORM = 32772, Y_UNIT_MW = 32773, Y_UNIT_MW_NORM = 32774;

    internal const int SPEC_INTERFEROGRAM = 0, SPEC_EMISSION = 1, SPEC_TRANSMITTANCE = 2, SPEC_ABSORBANCE = 3, SPEC_RAW_INTERFEROGRAM = 10;

    internal const int SUCCESS = (int)SelteTia.FTSFlag.SUCCESS, NotImplemented = (int)SelteTia.FTSFlag.NotImplemented,
        CommunicationNotOpened = (int)SelteTia.FTSFlag.CommunicationNotOpened, SpectrometerNotFound = (int)SelteTia.FTSFlag.SpectrometerNotFound,
        ParameterError = (int)SelteTia.FTSFlag.ParameterError, DataError = (int)SelteTia.FTSFlag.DataError,
        DimensionMismatch = (int)SelteTia.FTSFlag.DimensionMismatch, FileIOError = (int)SelteTia.FTSFlag.FileIOError,
        FileError = (int)SelteTia.FTSFlag.FileError, SpectrumNotFound = (int)SelteTia.FTSFlag.SpectrumNotFound,
        NoData = (int)SelteTia.FTSFlag.NoData, FitFailure = (int)SelteTia.FTSFlag.FitFailure,
        UnitMismatch = (int)SelteTia.FTSFlag.UnitMismatch, EndOfFile = (int)SelteTia.FTSFlag.EndOfFile;

    /// <summary>
    /// Excitation wavelength [nm] of Raman shifts, shared by all spectra of the process.
    /// </summary>
    internal static double RamanExcitationWavelength_nm = 532.0;

    #region C runtime and C++/CLI helpers

    /// <summary>
    /// Unlike the C runtime calloc, this stub still hands out one zeroed byte when zero bytes are
    /// asked for. A failed allocation throws OutOfMemoryException from Marshal.AllocHGlobal instead
    /// of returning null. The block comes from the HGlobal heap, so it must be released with the
    /// free below, not with the C runtime's free.
    /// </summary>
    public static void* calloc(ulong count, ulong size)
    {
        ulong bytes = Math.Max(1UL, count * size);
        IntPtr block = Marshal.AllocHGlobal(new IntPtr((long)bytes));
        byte* p = (byte*)block;
        for (ulong i = 0; i < bytes; i++)
        {
            p[i] = 0;
        }
        return (void*)block;
    }

    public static void free(void* block)
    {
        if (null != block)
        {
            Marshal.FreeHGlobal(new IntPtr(block));
        }
    }

    /// <summary>
    /// Unlike C++ operator new, which leaves the memory of plain types uninitialized, this stub
    /// returns zero-filled memory because it goes through calloc.
    /// </summary>
    public static void* @new(ulong size)
    {
        return calloc(1UL, size);
    }

    /// <summary>
    /// The path as a zero-terminated UTF-8 string. It is kept for the life of the process, as the
    /// wrapper does not release it.
    /// </summary>
    public static sbyte* GetUTF8EncodedFileName(string fileNameAndPath)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(fileNameAndPath ?? string.Empty);
        sbyte* text = (sbyte*)calloc((ulong)bytes.Length + 1UL, 1UL);
        Marshal.Copy(bytes, 0, new IntPtr(text), bytes.Length);
        return text;
    }

    internal static string FromUTF8(sbyte* text)
    {
        if (null == text)
        {
            return null;
        }
        int length = 0;
        while (0 != text[length])
        {
            length++;
        }
        return new string(text, 0, length, Encoding.UTF8);
    }

    public static XElement GetFirstChildElement(XElement conf)
    {
        foreach (XElement child in conf.Elements())
        {
            return child;
        }
        return null;
    }

    #endregion

    #region Spectrum blocks

    internal static float* ResizeArray(float* array, uint oldLength, uint newLength)
    {
        float* result = (float*)calloc(Math.Max(1u, newLength), sizeof(float));
        if (null != array)
        {
            uint n = Math.Min(oldLength, newLength);
            for (uint i = 0; i < n; i++)
            {
                result[i] = array[i];
            }
            free(array);
        }
        return result;
    }

    internal static void InitializeSpectrumHeader(spectrum_t* spec)
    {
        spec->hdrsize = (ushort)sizeof(spectrum_t);
        spec->hdrversion = SpectrumHeaderVersion;
        spec->type = 99;
        spec->xAxisUnit = X_UNIT_CM_1;
        spec->yAxisUnit = Y_UNIT_AU;
        spec->averageNum = 1;
        spec->interferogramAverageNum = 1;
        spec->interferogramProperty = 255;
    }

    internal static void FreeSpectrumArrays(spectrum_t* spec)
    {
        free(spec->I);
        free(spec->x);
        free(spec->phi);
        free(spec->logData);
        spec->I = null;
        spec->x = null;
        spec->phi = null;
        spec->logData = null;
        spec->__allocatedLengthI = 0;
        spec->__allocatedLengthx = 0;
        spec->__allocatedLengthPhi = 0;
        spec->__allocatedLengthLog = 0;
        spec->length = 0;
    }

    /// <summary>
    /// Makes the arrays hold length points, keeping their contents; withX/withPhi say whether an
    /// x or phase array is wanted.
    /// </summary>
    internal static void Reallocate(spectrum_t* spec, uint length, bool withX, bool withPhi)
    {
        if (null == spec->I || spec->__allocatedLengthI < length)
        {
            spec->I = ResizeArray(spec->I, spec->__allocatedLengthI, length);
            spec->__allocatedLengthI = length;
        }
        if (withX)
        {
            if (null == spec->x || spec->__allocatedLengthx < length)
            {
                spec->x = ResizeArray(spec->x, spec->__allocatedLengthx, length);
                spec->__allocatedLengthx = length;
            }
            spec->xValueFormat = 1;
        }
        else
        {
            spec->xValueFormat = 0;
        }
        if (withPhi)
        {
            if (null == spec->phi || spec->__allocatedLengthPhi < length)
            {
                spec->phi = ResizeArray(spec->phi, spec->__allocatedLengthPhi, length);
                spec->__allocatedLengthPhi = length;
            }
            if (0 == spec->phiValueFormat)
            {
                spec->phiValueFormat = 1;
            }
        }
        else
        {
            spec->phiValueFormat = 0;
        }
        spec->length = length;
    }

    internal static bool HasXArray(spectrum_t* spec)
    {
        return 1 == spec->xValueFormat && null != spec->x;
    }

    internal static bool HasPhi(spectrum_t* spec)
    {
        return 0 != spec->phiValueFormat && null != spec->phi;
    }

    /// <summary>
    /// The x value of every point: the x array, or the even grid from x_min to x_max.
    /// </summary>
    internal static double[] GetX(spectrum_t* spec)
    {
        uint n = spec->length;
        if (HasXArray(spec))
        {
            return GetArray(spec->x, n);
        }
        double[] x = new double[n];
        for (uint i = 0; i < n; i++)
        {
            x[i] = GetXAtIndex(spec, i);
        }
        return x;
    }

    internal static double[] GetY(spectrum_t* spec)
    {
        return GetArray(spec->I, spec->length);
    }

    internal static double[] GetArray(float* data, uint n)
    {
        double[] y = new double[n];
        for (uint i = 0; i < n; i++)
        {
            y[i] = data[i];
        }
        return y;
    }

    internal static void SetArray(float* data, double[] values)
    {
        for (int i = 0; i < values.Length; i++)
        {
            data[i] = (float)values[i];
        }
    }

    /// <summary>
    /// Replaces the data: y always, x as an array when given, else the even grid from xMin to
    /// xMax. The phase array is kept only when phi is given.
    /// </summary>
    internal static void SetData(spectrum_t* spec, double[] x, double[] y, double xMin, double xMax, double[] phi)
    {
        uint n = (uint)y.Length;
        Reallocate(spec, n, null != x, null != phi);
        SetArray(spec->I, y);
        if (null != x)
        {
            SetArray(spec->x, x);
            spec->x_min = n > 0 ? (float)Math.Min(x[0], x[n - 1]) : 0f;
            spec->x_max = n > 0 ? (float)Math.Max(x[0], x[n - 1]) : 0f;
        }
        else
        {
            spec->x_min = (float)xMin;
            spec->x_max = (float)xMax;
        }
        if (null != phi)
        {
            SetArray(spec->phi, phi);
        }
        UpdateYLimits(spec);
    }

    internal static void UpdateYLimits(spectrum_t* spec)
    {
        float min = float.MaxValue, max = float.MinValue;
        for (uint i = 0; i < spec->length; i++)
        {
            float v = spec->I[i];
            if (!float.IsNaN(v) && !float.IsInfinity(v))
            {
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
        }
        spec->y_min = min <= max ? min : 0f;
        spec->y_max = min <= max ? max : 0f;
    }

    /// <summary>
    /// Fractional index of x, interpolated in the x array or on the even grid, clamped to the
    /// spectrum.
    /// </summary>
    internal static double GetIndexAtX(spectrum_t* spec, double x)
    {
        uint n = spec->length;
        if (n < 2)
        {
            return 0.0;
        }
        if (!HasXArray(spec))
        {
            return Math.Max(Math.Min((x - spec->x_min) * (n - 1) / ((double)spec->x_max - spec->x_min), n - 1.0), 0.0);
        }
        float* xa = spec->x;
        bool increasing = xa[n - 1] >= xa[0];
        if (increasing ? x <= xa[0] : x >= xa[0])
        {
            return 0.0;
        }
        if (increasing ? x >= xa[n - 1] : x <= xa[n - 1])
        {
            return n - 1.0;
        }
        uint low = 0, high = n - 1;
        while (high - low > 1)
        {
            uint mid = (low + high) / 2;
            if (increasing ? xa[mid] <= x : xa[mid] >= x)
            {
                low = mid;
            }
            else
            {
                high = mid;
            }
        }
        double span = xa[high] - (double)xa[low];
        return 0.0 == span ? low : low + (x - xa[low]) / span;
    }

    internal static double GetXAtIndex(spectrum_t* spec, double index)
    {
        uint n = spec->length;
        if (!HasXArray(spec))
        {
            return n > 1 ? spec->x_min + (spec->x_max - (double)spec->x_min) * index / (n - 1) : spec->x_min;
        }
        return Interpolate(spec->x, n, index);
    }

    internal static double GetValueAtIndex(spectrum_t* spec, double index)
    {
        return Interpolate(spec->I, spec->length, index);
    }

    private static double Interpolate(float* data, uint n, double index)
    {
        if (0 == n)
        {
            return double.NaN;
        }
        index = Math.Max(0.0, Math.Min(n - 1.0, index));
        uint i = (uint)Math.Floor(index);
        if (i >= n - 1)
        {
            return data[n - 1];
        }
        double f = index - i;
        return data[i] * (1.0 - f) + data[i + 1] * f;
    }

    /// <summary>
    /// Copies everything but the arrays and their sizes from source to destination.
    /// </summary>
    internal static void CopyHeader(spectrum_t* destination, spectrum_t* source)
    {
        float* I = destination->I, x = destination->x, phi = destination->phi;
        void* log = destination->logData;
        uint lengthI = destination->__allocatedLengthI, lengthX = destination->__allocatedLengthx,
            lengthPhi = destination->__allocatedLengthPhi, lengthLog = destination->__allocatedLengthLog, length = destination->length;
        byte xFormat = destination->xValueFormat, phiFormat = destination->phiValueFormat;
        *destination = *source;
        destination->I = I;
        destination->x = x;
        destination->phi = phi;
        destination->logData = log;
        destination->__allocatedLengthI = lengthI;
        destination->__allocatedLengthx = lengthX;
        destination->__allocatedLengthPhi = lengthPhi;
        destination->__allocatedLengthLog = lengthLog;
        destination->length = length;
        destination->xValueFormat = xFormat;
        destination->phiValueFormat = phiFormat;
    }

    /// <summary>
    /// Full copy: header, arrays and log.
    /// </summary>
    internal static void CopySpectrum(spectrum_t* destination, spectrum_t* source)
    {
        if (destination == source)
        {
            return;
        }
        CopyHeader(destination, source);
        uint n = source->length;
        Reallocate(destination, n, HasXArray(source), HasPhi(source));
        destination->phiValueFormat = source->phiValueFormat;
        for (uint i = 0; i < n; i++)
        {
            destination->I[i] = source->I[i];
            if (HasXArray(source))
            {
                destination->x[i] = source->x[i];
            }
            if (HasPhi(source))
            {
                destination->phi[i] = source->phi[i];
            }
        }
        SetLog(destination, GetLog(source));
    }

    internal static byte[] GetLog(spectrum_t* spec)
    {
        if (null == spec->logData || 0 == spec->__allocatedLengthLog)
        {
            return new byte[0];
        }
        byte* data = (byte*)spec->logData;
        int length = 0;
        while (length + 1 < spec->__allocatedLengthLog && (0 != data[length] || 0 != data[length + 1]))
        {
            length++;
        }
        if (length + 1 == spec->__allocatedLengthLog && 0 != data[length])
        {
            length++;
        }
        byte[] bytes = new byte[length];
        Marshal.Copy(new IntPtr(data), bytes, 0, length);
        return bytes;
    }

    /// <summary>
    /// Stores the log bytes followed by two zero bytes, so that text in any width ends.
    /// </summary>
    internal static void SetLog(spectrum_t* spec, byte[] log)
    {
        uint needed = (uint)log.Length + 2;
        if (0 == log.Length)
        {
            if (null != spec->logData)
            {
                ((byte*)spec->logData)[0] = 0;
                ((byte*)spec->logData)[Math.Min(1, spec->__allocatedLengthLog - 1)] = 0;
            }
            return;
        }
        if (null == spec->logData || spec->__allocatedLengthLog < needed)
        {
            free(spec->logData);
            spec->logData = calloc(needed, 1);
            spec->__allocatedLengthLog = needed;
        }
        byte* data = (byte*)spec->logData;
        Marshal.Copy(log, 0, new IntPtr(data), log.Length);
        for (uint i = (uint)log.Length; i < spec->__allocatedLengthLog; i++)
        {
            data[i] = 0;
        }
    }

    #endregion

    #region Trace buffers

    private const uint TraceBufferCount = 64;

    private static readonly IntPtr[] s_traces = new IntPtr[TraceBufferCount];

    private static readonly object s_traceLock = new object();

    /// <summary>
    /// The block of trace buffer index; it exists from the first use on and is never freed.
    /// </summary>
    internal static spectrum_t* FTS_Trace_Get(uint index)
    {
        if (index >= TraceBufferCount)
        {
            throw new ArgumentOutOfRangeException("index", index, "The trace index must be smaller than 64.");
        }
        lock (s_traceLock)
        {
            if (IntPtr.Zero == s_traces[index])
            {
                spectrum_t* spec = (spectrum_t*)calloc(1UL, (ulong)sizeof(spectrum_t));
                InitializeSpectrumHeader(spec);
                s_traces[index] = new IntPtr(spec);
            }
            return (spectrum_t*)s_traces[index];
        }
    }

    public static int FTS_Trace_Allocate(uint index, uint length, bool addXArray)
    {
        if (index >= TraceBufferCount)
        {
            return ParameterError;
        }
        spectrum_t* spec = FTS_Trace_Get(index);
        Reallocate(spec, length, addXArray, false);
        return SUCCESS;
    }

    public static int FTS_Trace_Resize(uint index, uint length, bool addXArray, bool addPhiArray)
    {
        if (index >= TraceBufferCount)
        {
            return ParameterError;
        }
        Reallocate(FTS_Trace_Get(index), length, addXArray, addPhiArray);
        return SUCCESS;
    }

    public static int FTS_Trace_ResizeLogData(uint index, uint logSize)
    {
        if (index >= TraceBufferCount)
        {
            return ParameterError;
        }
        spectrum_t* spec = FTS_Trace_Get(index);
        byte[] log = GetLog(spec);
        free(spec->logData);
        spec->logData = calloc(Math.Max(logSize, 2u), 1);
        spec->__allocatedLengthLog = Math.Max(logSize, 2u);
        if (log.Length + 2 <= spec->__allocatedLengthLog)
        {
            SetLog(spec, log);
        }
        return SUCCESS;
    }

    public static int FTS_Trace_Clear(uint index)
    {
        if (index >= TraceBufferCount)
        {
            return ParameterError;
        }
        spectrum_t* spec = FTS_Trace_Get(index);
        FreeSpectrumArrays(spec);
        *spec = default(spectrum_t);
        InitializeSpectrumHeader(spec);
        return SUCCESS;
    }

    public static int FTS_CopySpectrumProperties(spectrum_t* destination, spectrum_t* source)
    {
        if (null == destination || null == source)
        {
            return ParameterError;
        }
        CopyHeader(destination, source);
        return SUCCESS;
    }

    #endregion
}
