/*
 * Carries one acquired spectrum as wavelength and intensity arrays with its acquisition metadata:
 * time, tick counter, exposure in milliseconds, hardware averaging, trigger input use and whether
 * amplitude correction was applied.
 */
using System.ComponentModel.DataAnnotations;

using Thorlabs.SpectraData;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

public interface ISpectrumXY : IValidatableObject, ICloneable, IEquatable<ISpectrumXY>, IDisposable
{
    public DateTime Acquired { get; set; }

    public ulong Tick { get; set; }

    public float SensorExposureMs { get; set; }

    public int HardwareAverage { get; set; }

    public bool InputHardwareTrigger { get; set; }

    bool AmplitudeCorrected { get; set; }

    public double[]? Wavelength { get; set; }

    public double[]? Intensity { get; set; }
}
