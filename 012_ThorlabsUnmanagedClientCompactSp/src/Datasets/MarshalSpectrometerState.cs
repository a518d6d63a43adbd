/*
 * Copies a spectrometer's current settings and readings into unmanaged memory that the native
 * caller allocated, with one pointer per field. SerializeSpectrometer reads each value from the
 * driver and passes it to FromValues, which writes through the pointers. It writes 64-bit ticks
 * for the start time, one byte per flag, and a 32-bit word for each integer and float. Float bits
 * are stored as they are, not converted to integers. A failed write is logged and reported as the
 * exception's HResult instead of being thrown, so the native side always gets a status code.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using Thorlabs.ManagedDevice;
using Thorlabs.ManagedDevice.CompactSpectrographDriver;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;

namespace Thorlabs.UnmanagedClient.CompactSpectrograph.Datasets;

///<summary> 
/// mirrors <[xref :ControllerState]> of TLCCS_X API SDK
///</summary>
public struct MarshalSpectrometerState
{
    /// <summary>
    /// Each field holds a pointer to memory owned by the caller, not the value itself. The struct
    /// is read from the caller's buffer with PtrToStructure, so every pointer must already point at
    /// writable storage of the right size: 8 bytes here, 1 byte for each flag and 4 bytes for the
    /// rest.
    /// </summary>
    public IntPtr StartedUtc;
    public IntPtr IsOffline;
    public IntPtr ExposureMs;
    public IntPtr HwAve;
    public IntPtr ShutterIsOpen;
    public IntPtr UseAmplitudeCorrection;
    public IntPtr InputHardwareTrigger;
    public IntPtr ManualGain;
    public IntPtr ManualOffset;
    public IntPtr IsSaturated;
    public IntPtr HwTriggerInAveNoWait;
    public IntPtr HwTriggerInSlope;
    public IntPtr HwTriggerOutDelayMs;
    public IntPtr TemperatureElectronics;
    public IntPtr ResolutionAdc;
    public IntPtr EthernetConnected;
    public IntPtr WithDark;

    /// <summary>
    /// Returns SuccessCode (0), or the HResult of the first write that throws. Any values written
    /// before that failure stay in the caller's memory.
    /// </summary>
    public int FromValues(
        long startedUtc,
        bool isOffline,
        float exposureMs,
        int hwAve,
        bool shutterIsOpen,
        bool useAmplitudeCorrection,
        bool inputHardwareTrigger,
        float manualGain,
        float manualOffset,
        bool isSaturated,
        bool hwTriggerInAveNoWait,
        bool hwTriggerInSlope,
        float hwTriggerOutDelayMs,
        float temperatureElectronics,
        int resolutionAdc,
        bool ethernetConnected,
        bool withDark,
        ILogger? logger = null)
    {
        try
        {
            // initialize allocated state structure 
            // - note: it is inconvenent, but natural for OS APIs/C# interop :-(. 

            Marshal.WriteInt64(StartedUtc, 0, startedUtc);

            // Flags are written as a single byte, CharTrue (1) or CharFalse (0), not as a 4-byte
            // .NET bool.
            var charTrue = UnmanagedCallersService.CharTrue;
            var charFalse = UnmanagedCallersService.CharFalse;

            Marshal.WriteByte(IsOffline, 0, isOffline ? charTrue : charFalse);
            Marshal.WriteByte(ShutterIsOpen, 0, shutterIsOpen ? charTrue : charFalse);
            Marshal.WriteByte(UseAmplitudeCorrection, 0, useAmplitudeCorrection ? charTrue : charFalse);
            Marshal.WriteByte(InputHardwareTrigger, 0, inputHardwareTrigger ? charTrue : charFalse);
            Marshal.WriteByte(IsSaturated, 0, isSaturated ? charTrue : charFalse);
            Marshal.WriteByte(HwTriggerInAveNoWait, 0, hwTriggerInAveNoWait ? charTrue : charFalse);
            Marshal.WriteByte(HwTriggerInSlope, 0, hwTriggerInSlope ? charTrue : charFalse);
            Marshal.WriteByte(EthernetConnected, 0, ethernetConnected ? charTrue : charFalse);
            Marshal.WriteByte(WithDark, 0, withDark ? charTrue : charFalse);

            // GetBytes followed by ToInt32 reuses the float's IEEE-754 bit pattern as an int, so
            // the native side reads back the exact float. For example, 1.0f is stored as
            // 0x3F800000, not as 1.
            Marshal.WriteInt32(ExposureMs, 0, BitConverter.ToInt32(BitConverter.GetBytes(exposureMs)));
            Marshal.WriteInt32(ManualGain, 0, BitConverter.ToInt32(BitConverter.GetBytes(manualGain)));
            Marshal.WriteInt32(ManualOffset, 0, BitConverter.ToInt32(BitConverter.GetBytes(manualOffset)));
            Marshal.WriteInt32(HwTriggerOutDelayMs, 0, BitConverter.ToInt32(BitConverter.GetBytes(hwTriggerOutDelayMs)));
            Marshal.WriteInt32(TemperatureElectronics, 0, BitConverter.ToInt32(BitConverter.GetBytes(temperatureElectronics)));
            Marshal.WriteInt32(HwAve, 0, hwAve);
            Marshal.WriteInt32(ResolutionAdc, 0, resolutionAdc);

            return UnmanagedCallersService.SuccessCode;
        }
        catch (Exception ex)
        {
            // The logger is optional; without one, a failure shows only as the returned HResult.
            logger?.LogError(ex, "Cannot buffer spectrometer state values for interop");
            return ex.HResult;
        }

    }

    /// <summary>
    /// HardwareStarted is converted to UTC before taking Ticks, so StartedUtc holds 100-ns units
    /// counted in UTC. IsOffline is read through the IManagedDevice interface. withDark comes from
    /// the caller, not from the driver.
    /// </summary>
    public int SerializeSpectrometer(ICompactSpectrographDriver sp, bool withDark, ILogger? logger)
    {
        return FromValues(
            sp.HardwareStarted.ToUniversalTime().Ticks,
            ((IManagedDevice)sp).IsOffline,
            sp.ManualExposure,
            sp.HwAverage,
            sp.ShutterOpen,
            sp.UseAmplitudeCorrection,
            sp.HwTriggerIn,
            sp.ManualGain,
            sp.ManualOffset,
            sp.IsSaturated,
            sp.HwTriggerInAveNoWait,
            sp.HwTriggerInSlope,
            sp.HwTriggerOutDelayMs,
            sp.TemperatureElectronics,
            sp.ResolutionAdc,
            sp.EthernetConnected,
            withDark,
            logger
            );
    }
}
