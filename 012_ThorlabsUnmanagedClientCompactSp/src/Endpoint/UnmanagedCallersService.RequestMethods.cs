/*
 * Static entry points that native code can call directly, each turning a native call into calls on
 * the shared request handler and a device driver. Every entry point blocks on Task.Run(...).Wait()
 * until the host-ready gate completes, so a call made before the handler is initialized waits
 * instead of failing. Devices are found by integer handle through TryGetDeviceById. Results go
 * back through buffers supplied by the caller and through int return values: zero or a positive
 * count on success, a negative error code, or an exception's HResult. Every exception is caught
 * and logged before it can reach native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Datasets;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Operation;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;


///<summary> 
/// Host/Driver/API adapter logic with C++ API
///</summary>
public static partial class UnmanagedCallersService
{
    /// <summary>
    /// UnmanagedCallersOnly methods cannot be async, so the async work runs in Task.Run and is
    /// waited on synchronously. found starts as IncompleteResult and is replaced only when the
    /// lambda completes. A failure inside it surfaces from Wait as an exception, and its HResult is
    /// returned.
    /// </summary>
    [UnmanagedCallersOnly]
    public static int GetKnownDevicesAmount()
    {
        try
        {
            // maintains or implicitly calls discovery 
            var found = IncompleteResult;
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
                found = await s_handler.GetKnownDevicesAmountAsync();
            }).Wait();

            return found;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing GetKnownDevicesAmount");
            return ex.HResult;
        }
    }

    /// <summary>
    /// On success, returns the device's spectrum length as a positive value and writes its Id as
    /// UTF-8 into the caller's buffer of ptrLength bytes. An unknown handle returns
    /// DeviceDiscoveryErrorCode (-4), not InvalidDeviceHandleErrorCode.
    /// </summary>
    [UnmanagedCallersOnly]
    public static int GetKnownDeviceInfo(int spectrometerHandle, IntPtr bufferPtr, int ptrLength)
    {
        try
        {
            // maintains or implicitly calls discovery to find spectrometer handle by serial
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
            }).Wait();

            if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
            {
                MarshalStrings.SetStringUTF8(bufferPtr, ptrLength, handle.Id);

                return handle.SpectrumLength; // as method return
            }
            return DeviceDiscoveryErrorCode;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing GetKnownDeviceInfo");
            return ex.HResult;
        }
    }

    /// <summary>
    /// A count of zero or less returns at once without touching the buffer. Otherwise the
    /// registered handles are copied into the buffer, and the return value is the discovered count,
    /// not the result of the copy.
    /// </summary>
    [UnmanagedCallersOnly]
    public static int GetKnownDevicesHandles(IntPtr bufferPtr, int ptrLength)
    {
        try
        {
            // maintains or implicitly calls discovery to find spectrometer handle by serial
            var found = IncompleteResult;
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
                found = await s_handler.GetKnownDevicesAmountAsync();
            }).Wait();

            if (found <= 0) return found;
            MarshalSpectra.TransferArrayData(bufferPtr, ptrLength, s_handler.RegisteredDevices);
            return found;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing GetKnownDevicesHandles");
            return ex.HResult;
        }
    }

    /// <summary>
    /// This entry point returns void, so a failure can only be logged and the caller never learns
    /// of it.
    /// </summary>
    [UnmanagedCallersOnly]
    public static void EnableVirtualDevice()
    {
        try
        {
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
                s_handler.EnableVirtualDevice();
            }).Wait();
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing EnableVirtualDevice");
        }

    }

    // With  given handle, provides context to tell driver and TLCCS_X API SDK to disconnect devices
    [UnmanagedCallersOnly]
    public static int SetSpectrometerDisconnectedState(int spectrometerHandle, byte connectBack)
    {
        try
        {
            var result = IncompleteResult;
            // Any nonzero byte counts as true, because only CharFalse (0) compares as false. The
            // other byte flags in this class follow the same rule.
            var connectBackFlag = connectBack != CharFalse;

            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
                result = await s_handler.SetSpectrometerDisconnectedStateAsync(spectrometerHandle, connectBackFlag);
            }).Wait();

            return result;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing SetSpectrometerDisconnectedState");
            return ex.HResult;
        }
    }


    #region Set Control 

    /// <summary>
    /// paramSelect is cast to ControlParameter without a range check. A number with no matching
    /// member reaches the default branch and yields InvalidSpectrometerOperationErrorCode. Each
    /// selector uses only one of the three targets; for example, 46 (ExposureMs_float) reads
    /// targetFloat and ignores targetInt and targetBool.
    /// </summary>
    [UnmanagedCallersOnly]
    public static int SetSpectrometerParameter(int spectrometerHandle, int paramSelect, float targetFloat, int targetInt, byte targetBool)
    {
        try
        {
            var result = IncompleteResult;
            var param = (ControlParameter)paramSelect;
            var targetFlag = targetBool != CharFalse;

            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;

                if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
                    result = await SetSpectrometerParameterAsync(handle.Device, param, targetFloat, targetInt, targetFlag);
                else
                    result = InvalidDeviceHandleErrorCode;
            }).Wait();

            return result;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing SetSpectrometerParameter");
            return ex.HResult;
        }
    }

    /// <summary>
    /// Sets the input trigger's enable, averaging-no-wait and slope in one driver call. A false
    /// reply from the driver becomes InvalidSpectrometerOperationErrorCode (-103).
    /// </summary>
    [UnmanagedCallersOnly]
    public static int SetSpectrometerHwTriggerMode(int spectrometerHandle, byte targetEnabled, byte targetAveNoWait, byte targetFallingEdge)
    {
        try
        {
            var result = IncompleteResult;

            var enabled = targetEnabled != CharFalse;
            var aveNoWait = targetAveNoWait != CharFalse;
            var slopeFallingEdge = targetFallingEdge != CharFalse;

            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;

                if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
                {
                    bool response = await handle.Device.SetInputHwTriggerAsync(enabled, aveNoWait, slopeFallingEdge, CancellationToken.None);
                    result = response ? SuccessCode : InvalidSpectrometerOperationErrorCode;
                }
                else
                    result = InvalidDeviceHandleErrorCode;
            }).Wait();

            return result;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing SetSpectrometerHwTriggerMode");
            return ex.HResult;
        }
    }

    /// <summary>
    /// Returns SuccessCode when the driver reports the change as done. A known parameter that the
    /// driver rejects returns IncompleteResult unchanged, and an unknown selector returns -103.
    /// </summary>
    static async Task<int> SetSpectrometerParameterAsync(ICompactSpectrographDriver sp, ControlParameter param, float targetFloat, int targetInt, bool targetBool, CancellationToken cancellationToken = default)
    {
        var result = IncompleteResult;
        var done = false;
        switch (param)
        {
            case ControlParameter.ExposureMs_float: done = await sp.SetManualExposureAsync(targetFloat, cancellationToken); break;
            case ControlParameter.HwAve_int: done = await sp.SetHwAverageAsync(targetInt, cancellationToken); break;
            case ControlParameter.ShutterOpen_bool: done = await sp.SetShutterAsync(targetBool, cancellationToken); break;
            // Trigger enable, averaging-no-wait and slope share one driver call. Changing any one
            // of them re-sends the other two from the driver's current properties so they keep
            // their values.
            case ControlParameter.InputHardwareTrigger_bool: done = await sp.SetInputHwTriggerAsync(targetBool, sp.HwTriggerInAveNoWait, sp.HwTriggerInSlope, cancellationToken); break;
            // Amplitude correction is a plain property assignment with no device round-trip, so it
            // is always reported as done.
            case ControlParameter.UseAmplitudeCorrection_bool: sp.UseAmplitudeCorrection = targetBool; done = true; break;
            case ControlParameter.HwTrigInAveNoWait_bool: done = await sp.SetInputHwTriggerAsync(sp.HwTriggerIn, targetBool, sp.HwTriggerInSlope, cancellationToken); break;
            case ControlParameter.Gain_float: done = await sp.SetManualGainAsync(targetFloat, cancellationToken); break;
            case ControlParameter.Offset_float: done = await sp.SetManualOffsetAsync(targetFloat, cancellationToken); break;
            case ControlParameter.HwTrigInSlope_bool: done = await sp.SetInputHwTriggerAsync(sp.HwTriggerIn, sp.HwTriggerInAveNoWait, targetBool, cancellationToken); break;
            case ControlParameter.HwTrigOutDelayMs_float: done = await sp.SetOutputHwTriggerDelayAsync(targetFloat, cancellationToken); break;

            default: result = InvalidSpectrometerOperationErrorCode; break;
        }

        return done ? SuccessCode : result;
    }

    #endregion

    #region Spectrometer: Acquire - State/Calibration

    [UnmanagedCallersOnly]
    public static int GetSpectrometerState(int spectrometerHandle, IntPtr paramPtr, int ptrSize)
    {
        try
        {

            // The buffer must hold the whole struct of 17 pointers: 136 bytes in a 64-bit process,
            // 68 bytes in a 32-bit one.
            if (ptrSize < Marshal.SizeOf(typeof(MarshalSpectrometerState))) return InvalidBufferErrorCode;

            // maintains or implicitly calls discovery to find spectrometer handle by serial
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
            }).Wait();

            // Reading the struct copies only the caller's pointers. FromValues then writes through
            // those copies, so the data lands in the memory they point to while the caller's
            // struct is left unchanged.
            var paramState = Marshal.PtrToStructure<MarshalSpectrometerState>(paramPtr);
            if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
            {
                var spectrometer = handle.Device;
                // withDark reports whether the driver currently holds a dark spectrum.
                var withDark = spectrometer.GetDarkSpectrum() != null;
                var result = paramState.SerializeSpectrometer(spectrometer, withDark, s_logger);

                return result < 0 ? result : SuccessCode;
            }
            return InvalidDeviceHandleErrorCode;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing GetSpectrometerState");
            return ex.HResult;
        }
    }

    [UnmanagedCallersOnly]
    public static int GetSpectrometerCalibration(int spectrometerHandle, IntPtr spectrumPtr, int ptrLength)
    {
        try
        {
            // The buffer must be at least the size of a MarshalSpectrumXY. The struct read from it
            // is passed to FromISpectrumXY together with the current saturation flag.
            if (ptrLength < Marshal.SizeOf(typeof(MarshalSpectrumXY))) return InvalidBufferErrorCode;

            // maintains or implicitly calls discovery to find spectrometer handle by serial
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
            }).Wait();

            if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
            {
                var deviceObject = handle.Device;
                var spectrumXY = deviceObject.GetActiveDispersionAndAmplitudeCorrection();

                // The driver returns null when it has no active calibration, and this becomes
                // -103.
                if (spectrumXY == null) return InvalidSpectrometerOperationErrorCode;

                var destination = Marshal.PtrToStructure<MarshalSpectrumXY>(spectrumPtr);
                var result = MarshalSpectra.FromISpectrumXY(destination, spectrumXY, deviceObject.IsSaturated, s_logger);

                return result < 0 ? result : SuccessCode;
            }
            return InvalidDeviceHandleErrorCode;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing GetSpectrometerCalibration");
            return ex.HResult;
        }
    }

    [UnmanagedCallersOnly]
    public static int FetchSpectrometerTemperature(int spectrometerHandle, IntPtr tempPtr, int ptrLength)
    {
        try
        {
            // The temperature is written as a 4-byte float pattern, so the buffer needs at least 4
            // bytes.
            if (ptrLength < Marshal.SizeOf(typeof(float))) return InvalidBufferErrorCode;

            var success = SuccessCode;
            var temperature = default(float);

            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
                if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
                {
                    temperature = await handle.Device.FetchTemperatureElectronicsAsync(CancellationToken.None);
                }
                else
                    success = InvalidDeviceHandleErrorCode;
            }).Wait();

            // This write also happens for an unknown handle, storing the bits of the default 0.0f
            // before the error code is returned.
            Marshal.WriteInt32(tempPtr, 0, BitConverter.ToInt32(BitConverter.GetBytes(temperature)));

            return success < 0 ? success : SuccessCode;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing FetchSpectrometerTemperature");
            return ex.HResult;
        }
    }

    /// <summary>
    /// Records a new dark spectrum, or drops the current one when isDrop is nonzero.
    /// </summary>
    [UnmanagedCallersOnly]
    public static int UpdateDarkSpectrum(int spectrometerHandle, byte isDrop)
    {
        try
        {
            var result = IncompleteResult;
            var cancellationToken = CancellationToken.None;
            var isDropFlag = isDrop != CharFalse;

            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;

                if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
                {
                    var sp = handle.Device;
                    bool flow = true;

                    bool needCloseOpen = sp.ShutterOpen && !isDropFlag;
                    if (flow && needCloseOpen) flow &= await sp.SetShutterAsync(false, cancellationToken);
                    if (isDropFlag || flow) flow &= await sp.UpdateDarkSpectrumAsync(isDropFlag, cancellationToken);
                    if (needCloseOpen) flow &= await sp.SetShutterAsync(true, cancellationToken);

                    result = flow ? SuccessCode : InvalidSpectrometerOperationErrorCode;
                }
                else
                    result = InvalidDeviceHandleErrorCode;
            }).Wait();

            return result;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing UpdateDarkSpectrum");
            return ex.HResult;
        }
    }
    #endregion

    #region Spectrometer Data Acquisiiion - NO LOCKS, AS TLCCS_X

    // DIRECT ACQUISTION CAN INTEGRATE WITH TLCCS_X DLL BY COMANDS, 
    // BUT REF ICS INTEROP WOULD MAKE IT NOT WORK
    // PROVIDED ONLY MANAGED DRIVER ACQ
    #region ref ICS Driver Only

    [UnmanagedCallersOnly]
    public static int AcquireSingleSpectrum(int spectrometerHandle, IntPtr spectrumPtr, int ptrLength)
    {
        try
        {
            // The buffer must be at least one MarshalSpectrumXY in size before acquisition is even
            // attempted.
            if (ptrLength < Marshal.SizeOf(typeof(MarshalSpectrumXY))) return InvalidBufferErrorCode;

            var success = SuccessCode;
            var result = SuccessCode;
            var isSaturated = false;
            ISpectrumXY? spectrum = null;

            // maintains or implicitly calls discovery to find spectrometer handle by serial
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;

                // acquire with current context

                if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
                {
                    var sp = handle.Device;
                    spectrum = await sp.AcquireSingleSpectrumAsync(CancellationToken.None);      // implicit RawSpectrum saved                
                    // Saturation is read right after the acquisition so the flag belongs to this
                    // spectrum.
                    isSaturated = sp.IsSaturated;
                }
                else
                    success = InvalidDeviceHandleErrorCode;
            }).Wait();

            // A null spectrum for a valid handle becomes -103; otherwise the handle error is
            // passed through.
            if (spectrum == null) return success == SuccessCode ? InvalidSpectrometerOperationErrorCode : success;

            var destination = Marshal.PtrToStructure<MarshalSpectrumXY>(spectrumPtr);
            result = MarshalSpectra.FromISpectrumXY(destination, spectrum, isSaturated, s_logger);
            return result < 0 ? result : SuccessCode;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing AcquireSingleSpectrum");
            return ex.HResult;
        }
    }

    /// <summary>
    /// Copies only the intensity values into a flat buffer and leaves out the wavelength axis and
    /// the saturation flag.
    /// </summary>
    [UnmanagedCallersOnly]
    public static int AcquireSingleSpectrumDataOnly(int spectrometerHandle, IntPtr spectrumPtr, int ptrLength)
    {
        try
        {
            var success = SuccessCode;
            var result = SuccessCode;
            ISpectrumXY? spectrum = null;

            // maintains or implicitly calls discovery to find spectrometer handle by serial
            Task.Run(async () =>
            {
                if (!s_handlerInitialized) await s_hostReady.Task;
                // acquire with current context
                if (s_handler.TryGetDeviceById(spectrometerHandle, out var handle) && handle != null)
                {
                    var sp = handle.Device;
                    spectrum = await sp.AcquireSingleSpectrumAsync(CancellationToken.None);      // implicit RawSpectrum saved                    
                }
                else
                    success = InvalidDeviceHandleErrorCode;
            }).Wait();


            if (spectrum == null) return success == SuccessCode ? InvalidSpectrometerOperationErrorCode : success;
            // Only intensities are copied; the buffer length is checked by TransferArrayData
            // instead of a size test up front.
            result = MarshalSpectra.TransferArrayData(spectrumPtr, ptrLength, spectrum.Intensity);
            // A negative result from TransferArrayData is passed to the caller unchanged.
            return result < 0 ? result : SuccessCode;
        }
        catch (Exception ex)
        {
            WriteError(ex, "Error executing AcquireSingleSpectrumDataOnly");
            return ex.HResult;
        }
    }
    #endregion



    #endregion

}
