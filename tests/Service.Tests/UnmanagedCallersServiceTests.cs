/*
 * Hosts the service inside the test process and drives it through its native entry points using
 * unmanaged function pointers. ServiceHostFixture runs Main on a worker task for the whole test
 * class and calls StopApplication when disposed. Each test first enables the virtual device and
 * finds its handle through the known-device calls. It then sets a parameter and acquires into
 * caller-owned buffers, or checks the error codes returned for handle 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.EthernetPortDriver.Connect;
using Thorlabs.UnmanagedClient.CompactSpectrograph;
using Thorlabs.UnmanagedClient.CompactSpectrograph.Endpoint;
using Xunit;
using ServiceProgram = Thorlabs.CctSdkDotNetService.ConsoleApp.Program;

namespace Service.Tests;

/// <summary>
/// Starts the service host in this process, as the native launcher does, and stops it through its
/// native stop entry point at the end.
/// </summary>
public sealed unsafe class ServiceHostFixture : IDisposable
{
    private readonly Task _main;

    public ServiceHostFixture()
    {
        // Set before Main starts, so discovery searches only this machine.
        Environment.SetEnvironmentVariable(DmEthernetPort.DiscoveryAddressVariable, "127.0.0.1");
        // Main runs until the host stops, so it runs on a pool task. The empty argument list
        // leaves verbose mode off.
        _main = Task.Run(() => ServiceProgram.Main([]));
    }

    public void Dispose()
    {
        // Taking a method's address as a delegate* unmanaged requires that method to be marked
        // UnmanagedCallersOnly, so this is the same path a native launcher uses.
        delegate* unmanaged<void> stopApplication = &ServiceProgram.StopApplication;
        stopApplication();
        // A host that does not return within 30 s fails the fixture with a TimeoutException
        // instead of hanging the run.
        if (!_main.Wait(TimeSpan.FromSeconds(30)))
            throw new TimeoutException("The service host did not stop.");
    }
}

/// <summary>
/// Calls the native entry points of 012 through unmanaged function pointers, as a native client does.
/// </summary>
public unsafe class UnmanagedCallersServiceTests : IClassFixture<ServiceHostFixture>
{
    /// <summary>
    /// Handle 0 is one the tests expect the service to refuse for every call.
    /// </summary>
    private const int UnknownHandle = 0;

    /// <summary>
    /// Enables the virtual device, runs discovery and returns the handle whose id names the
    /// virtual spectrometer, with its spectrum length.
    /// </summary>
    private static int VirtualSpectrometerHandle(out int spectrumLength)
    {
        delegate* unmanaged<void> enableVirtualDevice = &UnmanagedCallersService.EnableVirtualDevice;
        delegate* unmanaged<int> getKnownDevicesAmount = &UnmanagedCallersService.GetKnownDevicesAmount;
        delegate* unmanaged<nint, int, int> getKnownDevicesHandles = &UnmanagedCallersService.GetKnownDevicesHandles;
        delegate* unmanaged<int, nint, int, int> getKnownDeviceInfo = &UnmanagedCallersService.GetKnownDeviceInfo;

        // Enabling the virtual device before counting puts it among the known devices.
        enableVirtualDevice();
        int amount = getKnownDevicesAmount();
        Assert.True(amount > 0);
        // The call returns how many handles it wrote into the stack buffer, and that count must
        // equal the amount requested.
        int* handles = stackalloc int[amount];
        Assert.Equal(amount, getKnownDevicesHandles((nint)handles, amount));
        // The extra byte leaves room for the terminating zero that PtrToStringUTF8 stops at.
        byte* id = stackalloc byte[UnmanagedCallersService.IdMaxChars + 1];
        for (int i = 0; i < amount; i++)
        {
            // The return value is the spectrum length. It is reassigned on each pass, so it
            // belongs to the handle that is returned.
            spectrumLength = getKnownDeviceInfo(handles[i], (nint)id, UnmanagedCallersService.IdMaxChars + 1);
            if (Marshal.PtrToStringUTF8((nint)id)!.Contains("VIRTUAL"))
                return handles[i];
        }
        throw new Xunit.Sdk.XunitException("Discovery did not find the virtual spectrometer.");
    }

    /// <summary>
    /// Points each field of the spectrum struct at a stack local or a pinned array, and the service
    /// writes its results through those pointers. The fixed block keeps the arrays from moving
    /// during the call.
    /// </summary>
    private static int AcquireSingleSpectrum(int handle, double[] wavelength, double[] intensity, out float exposureMs)
    {
        delegate* unmanaged<int, nint, int, int> acquireSingleSpectrum = &UnmanagedCallersService.AcquireSingleSpectrum;
        long acquiredTicks;
        ulong tick;
        float exposure;
        int hardwareAverage;
        byte inputHardwareTrigger, amplitudeCorrected, isSaturated;
        fixed (double* wavelengthPtr = wavelength, intensityPtr = intensity)
        {
            var spectrum = new MarshalSpectrumXY
            {
                AcquiredTicks_long = (nint)(&acquiredTicks),
                Tick_ulong = (nint)(&tick),
                SensorExposureMs_float = (nint)(&exposure),
                HardwareAverage_int = (nint)(&hardwareAverage),
                InputHardwareTrigger_bool = (nint)(&inputHardwareTrigger),
                AmplitudeCorrected_bool = (nint)(&amplitudeCorrected),
                IsSaturated_bool = (nint)(&isSaturated),
                Wavelength = (nint)wavelengthPtr,
                WavelengthLength = wavelength.Length,
                Intensity = (nint)intensityPtr,
                IntensityLength = intensity.Length,
            };
            int result = acquireSingleSpectrum(handle, (nint)(&spectrum), sizeof(MarshalSpectrumXY));
            // Only the exposure is handed back. The other metadata written into the locals is
            // discarded.
            exposureMs = exposure;
            return result;
        }
    }

    [Fact]
    public void EnableVirtualDevice_DiscoveryFindsAndDescribesTheVirtualSpectrometer()
    {
        VirtualSpectrometerHandle(out int spectrumLength);

        Assert.True(spectrumLength > 0);
    }

    [Fact]
    public void SetExposure_ThenAcquireSingleSpectrum_FillsTheCallersBuffers()
    {
        // The exposure goes through the float slot; the other two value slots are 0 and CharFalse.
        delegate* unmanaged<int, int, float, int, byte, int> setSpectrometerParameter = &UnmanagedCallersService.SetSpectrometerParameter;
        int handle = VirtualSpectrometerHandle(out int spectrumLength);

        Assert.Equal(UnmanagedCallersService.SuccessCode,
            setSpectrometerParameter(handle, (int)ControlParameter.ExposureMs_float, 12.5f, 0, UnmanagedCallersService.CharFalse));
        // The buffers are sized from the spectrum length reported by discovery.
        var wavelength = new double[spectrumLength];
        var intensity = new double[spectrumLength];
        Assert.Equal(UnmanagedCallersService.SuccessCode, AcquireSingleSpectrum(handle, wavelength, intensity, out float exposureMs));

        Assert.Equal(12.5f, exposureMs);
        // The wavelength axis must be positive and must rise from the first point to the last.
        Assert.True(wavelength[0] > 0 && wavelength[^1] > wavelength[0]);
        Assert.Contains(intensity, value => value != 0);
    }

    [Fact]
    public void UnknownHandle_IsRefused()
    {
        delegate* unmanaged<int, nint, int, int> getKnownDeviceInfo = &UnmanagedCallersService.GetKnownDeviceInfo;
        // Discovery runs first, so the unknown handle is refused by a populated device list and
        // not an empty one.
        VirtualSpectrometerHandle(out _);
        byte* id = stackalloc byte[UnmanagedCallersService.IdMaxChars + 1];

        // The two calls refuse the same handle with different codes: the info lookup reports a
        // discovery error, and the acquisition reports an invalid handle.
        Assert.Equal(UnmanagedCallersService.DeviceDiscoveryErrorCode,
            getKnownDeviceInfo(UnknownHandle, (nint)id, UnmanagedCallersService.IdMaxChars + 1));
        Assert.Equal(UnmanagedCallersService.InvalidDeviceHandleErrorCode,
            AcquireSingleSpectrum(UnknownHandle, new double[16], new double[16], out _));
    }
}
