/*
 * Defines the array-based spectrum record and its acquisition details. ISpectrumDataArray carries
 * the same identity, details, interferometer and atmosphere members as IReadOnlySpectrumData, but
 * exposes XY as arrays and deep-copies back into that read-only form. ISpectrumDetails holds the
 * timing, exposure, averaging, trigger and wavelength facts for one acquisition and can copy
 * itself.
 */
namespace PelviRen.Datasets
{
    using System;
    using Clone;
    using Scale;
    using FTSLib = Thorlabs.FTSLib;

    public interface ISpectrumDataArray<T> : IDeepCopyAs<IReadOnlySpectrumData<T>>, IDisposable
    {
        Guid Id { get; }
        ISpectrumDetails Info { get; }
        FTSLib.Statics.Datasets.IInterfereDetails Interferometer { get; }
        FTSLib.Statics.Datasets.IAirDetails Atmosphere { get; }
        ISpectrumXyArray<T> ArrXy { get; }
    }

    public interface ISpectrumDetails : IEquatable<ISpectrumDetails>
    {
        DateTime Acquired { get; }
        UInt64 Tick { get; }
        Single SensorExposureMs { get; }
        Int32 HardwareAverage { get; } 
        Boolean InputHardwareTrigger { get; }
        Boolean AmplitudeCorrected { get; }
        Double ExcitationWavelengthNm { get; }
        Single ResolutionNm { get; }
        ISpectrumDetails CopyDetails();
    }
}
