/*
 * Computes a cross-section spectrum from molecular absorption lines into a caller-supplied
 * SpectrumStruct, bounded by WavenumberRange and State. It reports progress, cancellation and
 * completion through events and exposes a settable BackgroundWorker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SelteTia
{
    public interface ICrossSectionCalculation
    {
        event EventHandler OnOperationCancelled;
        event EventHandler<OperationProgressEventArgs> OnOperationProgess;
        event EventHandler OnOperationCompleted;

        BackgroundWorker Worker { get; set; }

        ValueRange WavenumberRange { get; set; }
        MoleculeState State { get; set; }

        OperationResult CalculateCrossSection(SpectrumStruct destination, IEnumerable<MolecularAbsorptionLine> absorptionLines);
    }
}
