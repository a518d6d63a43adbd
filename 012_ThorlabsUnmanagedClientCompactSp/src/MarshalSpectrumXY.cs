using System;
using System.Buffers;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph;

/// <summary>
/// Marshal spectrum types from the instruments
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct MarshalSpectrumXY
{
    /// <summary>
    /// Pointer to long value DateTime in UTC converted
    /// </summary>
    public nint AcquiredTicks_long;

    /// <summary>
    /// Pointer to ulong tick value
    /// </summary>
    public nint Tick_ulong;

    /// <summary>
    /// Pointer to float value SensorExposureMs
    /// </summary>
    public nint SensorExposureMs_float;

    /// <summary>
    /// Pointer to int value HardwareAverage
    /// </summary>
    public nint HardwareAverage_int;

    /// <summary>
    /// Pointer to byte value InputHardwareTrigger supports unified indent
    /// </summary>
    public nint InputHardwareTrigger_bool;

    /// <summary>
    /// Pointer to byte value AmplitudeCorrected supports unified indent
    /// </summary>
    public nint AmplitudeCorrected_bool;

    /// <summary>
    /// Pointer to byte value IsSaturated supports unified indent
    /// </summary>
    public nint IsSaturated_bool;

    /// <summary>
    /// Pointer to transfer buffer for wavelength double values
    /// </summary>
    public nint Wavelength;

    /// <summary>
    /// Length of transfer buffer for wavelength double values
    /// </summary>
    public int WavelengthLength;

    /// <summary>
    /// Pointer to transfer buffer for intensity double values
    /// </summary>
    public nint Intensity;

    /// <summary>
    /// Length of transfer buffer for intensity values
    /// </summary>
    public int IntensityLength;

    /// <summary>
    /// Fill data by content
    /// </summary>
    /// <param name="acquired">Acquired time UTC</param>
    /// <param name="tick">System timer milliseconds</param>
    /// <param name="sensorExposureMs">Milliseconds of exposure</param>
    /// <param name="hardwareAverage">Sample number per spectrum result</param>
    /// <param name="inputHardwareTrigger">If hardware in put sync pulse occurred</param>
    /// <param name="amplitudeCorrected">If spectrum intensity was corrected with calibration</param>
    /// <param name="isSaturated">Can be detected at consumer</param>
    /// <param name="wavelength">Wavelength array</param>
    /// <param name="intensity">Intensity array</param>
    /// <param name="logger">Logger</param>
    /// <returns>0 if success</returns>
    public int FromValues(DateTime acquired, ulong tick, float sensorExposureMs, int hardwareAverage,
        bool inputHardwareTrigger, bool amplitudeCorrected, bool isSaturated, double[]? wavelength,
        double[]? intensity, ILogger? logger = null)
    {
        // Every pointer field must address writable native memory of the named width; a zero
        // pointer makes the write throw, and the exception is returned as an HResult.
        try
        {
            // Local times are converted to UTC before taking ticks, so the caller always gets UTC
            // ticks (100 ns units since year 1).
            Marshal.WriteInt64(AcquiredTicks_long, 0, acquired.ToUniversalTime().Ticks);
            // The ulong is written as its raw 64 bits, so values above long.MaxValue come out
            // negative when read as signed but unchanged as unsigned.
            Marshal.WriteInt64(Tick_ulong, 0, (long)tick);
            // The float's IEEE bit pattern is written as an int; a value cast to int would lose
            // the fraction, for example 12.5 ms would become 12.
            Marshal.WriteInt32(SensorExposureMs_float, 0, BitConverter.ToInt32(BitConverter.GetBytes(sensorExposureMs), 0));
            Marshal.WriteInt32(HardwareAverage_int, 0, hardwareAverage);
            // Booleans go out as one byte, 1 or 0, so the native side can read them as a C byte or
            // bool.
            Marshal.WriteByte(InputHardwareTrigger_bool, 0, (byte)(inputHardwareTrigger
                ? 1
                : 0));
            Marshal.WriteByte(AmplitudeCorrected_bool, 0, (byte)(amplitudeCorrected
                ? 1
                : 0));
            Marshal.WriteByte(IsSaturated_bool, 0, (byte)(isSaturated
                ? 1
                : 0));
                               
            // A null array becomes an empty source, so the whole destination is zero filled; a
            // zero length or zero pointer throws and the call returns the HResult.
            MarshalSpectra.TransferArrayData(Wavelength, WavelengthLength, wavelength);
            MarshalSpectra.TransferArrayData(Intensity, IntensityLength, intensity);
            return 0;
        } catch (Exception ex)
        {
            // Scalars written before the failure stay in the caller's memory, so a nonzero result
            // can leave the struct partly filled.
            logger?.LogError(ex,
                "Cannot buffer data from source dataset for interop");
            return ex.HResult;
        }
    }

    /// <summary>
    /// Free unmanaged
    /// </summary>
    public void FreeNative()
    {
        // Only the two array buffers are freed here, and they must have come from AllocHGlobal;
        // the scalar pointers are left to their owner.
        if (Wavelength != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(Wavelength);
            // Zeroing pointer and length makes a second call do nothing, so the buffer is never
            // freed twice.
            Wavelength = IntPtr.Zero;
            WavelengthLength = 0;
        }

        if (Intensity != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(Intensity);
            Intensity = IntPtr.Zero;
            IntensityLength = 0;
        }
    }
}

/// <summary>
/// Support of the spectrum data conversion to/from unmanaged 
/// </summary>
public static class MarshalSpectra
{
    /// <summary>
    /// Copy array to unmanaged, provide correspondent length in preallocated buffer
    /// if data source is greater than expected transfer size, it will be trimmed
    /// if data source is less than expected adjacent area will be zeroed
    /// </summary>
    /// <param name="bufferPtr">Unmanaged destination</param>
    /// <param name="ptrLength">Destination allocated length</param>
    /// <param name="src">Source</param>
    /// <returns>Amount of transferred elements</returns>
    /// <exception cref="ArgumentNullException">Unmanaged pointer is zero</exception>
    /// <exception cref="ArgumentOutOfRangeException">Buffer length cannot be less or equal zero</exception>
    public static unsafe int TransferArrayData(nint bufferPtr, int ptrLength, ReadOnlyMemory<int> src)
    {
        // A zero destination or a non-positive length is rejected before any memory is touched.
        if (bufferPtr == IntPtr.Zero) throw new ArgumentNullException(nameof(bufferPtr));
        if (ptrLength <= 0) throw new ArgumentOutOfRangeException(nameof(ptrLength));
        // This copies the smaller of the two lengths, for example a source of 1024 into a buffer
        // of 1000 copies 1000, and a source of 800 copies 800.
        var transferSize = src.Length >= ptrLength ? ptrLength : src.Length;
        var zeroSize = ptrLength - transferSize;
        using (var mem = src.Pin())
        {
            // The destination size in bytes bounds the copy; the source is pinned so the GC cannot
            // move it while raw pointers are in use.
            Buffer.MemoryCopy(mem.Pointer, bufferPtr.ToPointer(), ptrLength*sizeof(int), transferSize*sizeof(int));
        }

        // The tail after the copied data is cleared, so with a buffer of 1000 and a source of 800,
        // elements 800 to 999 become 0.
        if (zeroSize > 0)
        {
            var outPtr = ((int*)bufferPtr.ToPointer()) + transferSize;
            for (var i = 0; i < zeroSize; i++)
                *outPtr++ = 0;
        }

        // The caller can compare this with ptrLength to see whether the data was trimmed or
        // padded.
        return transferSize;
    }
    
    /// <summary>
    /// Copy array to unmanaged, provide correspondent length in preallocated buffer
    /// if data source is greater than expected transfer size, it will be trimmed
    /// if data source is less than expected adjacent area will be zeroed
    /// </summary>
    /// <param name="bufferPtr">Unmanaged destination</param>
    /// <param name="ptrLength">Destination allocated length</param>
    /// <param name="src">Source</param>
    /// <returns>Amount of transferred elements</returns>
    /// <exception cref="ArgumentNullException">Unmanaged pointer is zero</exception>
    /// <exception cref="ArgumentOutOfRangeException">Buffer length cannot be less or equal zero</exception>
    public static unsafe int TransferArrayData(nint bufferPtr, int ptrLength, ReadOnlyMemory<double> src)
    {
        if (bufferPtr == IntPtr.Zero) throw new ArgumentNullException(nameof(bufferPtr));
        if (ptrLength <= 0) throw new ArgumentOutOfRangeException(nameof(ptrLength));
        // This is the same rule as the int overload: copy min(source, buffer) elements and zero
        // the rest.
        var transferSize = src.Length >= ptrLength ? ptrLength : src.Length;
        var zeroSize = ptrLength - transferSize;
        using (var mem = src.Pin())
        {
            // Byte counts use sizeof(double), which is 8, so 1000 elements means 8000 bytes.
            Buffer.MemoryCopy(mem.Pointer, bufferPtr.ToPointer(), ptrLength*sizeof(double), transferSize*sizeof(double));
        }

        if (zeroSize > 0)
        {
            // Writing 0 into a double slot stores +0.0, which is all-zero bits.
            var outPtr = ((double*)bufferPtr.ToPointer()) + transferSize;
            for (var i = 0; i < zeroSize; i++)
                *outPtr++ = 0;
        }

        return transferSize;
    }

    /// <summary>
    /// Convert Dataset to unmanaged
    /// </summary>
    /// <param name="dataset">Target</param>
    /// <param name="src">Source</param>
    /// <param name="isSaturated">If spectrum intensity is saturated</param>
    /// <param name="logger">Logger</param>
    /// <returns>0, if successful</returns>
    public static int FromISpectrumXY(this MarshalSpectrumXY dataset, ISpectrumXY src, bool isSaturated, ILogger? logger = null)
    {
        // The struct is taken by value, so only the pointer targets are written; field changes do
        // not reach the caller.
        return dataset.FromValues(src.Acquired, src.Tick, src.SensorExposureMs, src.HardwareAverage,
            src.InputHardwareTrigger, src.AmplitudeCorrected, isSaturated, src.Wavelength, src.Intensity, logger);
    }
}
