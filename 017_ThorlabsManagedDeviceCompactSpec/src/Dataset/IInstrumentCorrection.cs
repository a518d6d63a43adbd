/*
 * Holds a correction set for a sensor of a given width. It carries optional amplitude and
 * dispersion arrays, dispersion base peaks as value pairs and dispersion coefficients, and is
 * validatable, cloneable, comparable and disposable.
 */
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

public interface IInstrumentCorrection : IValidatableObject, ICloneable, IEquatable<IInstrumentCorrection>, IDisposable
{
    public DateTime Started { get; set; }

    public uint SensorWidth { get; set; }

    public double[]? AmplitudeCorrection { get; set; }

    public double[]? DispersionCorrection { get; set; }

    public List<KeyValuePair<double, double>>? DispersionBasePeaks { get; set; }

    public double[]? DispersionCorrectionCoefficients { get; set; }
}
