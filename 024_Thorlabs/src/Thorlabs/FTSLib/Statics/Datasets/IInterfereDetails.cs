/*
 * Read-only transform settings of an interferogram that can be compared for equality, plus
 * CopyDetails, which returns an IInterfereDetails.
 */
using System;

namespace Thorlabs.FTSLib.Statics.Datasets;

/// <summary>
/// Details about the transformed interferogram
/// </summary>
public interface IInterfereDetails : IEquatable<IInterfereDetails>
{
    byte AcquisitionMode { get; }
    double SamplingDistance_cm_vac { get; }
    byte PhaseCorrection { get; }
    byte Apodization { get; }
    float ZeroFillFactor { get; }

    IInterfereDetails CopyDetails();
}
