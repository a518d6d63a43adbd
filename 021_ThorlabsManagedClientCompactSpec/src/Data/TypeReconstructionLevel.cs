/*
 * Codes naming which intensity array of a spectrum to use; TypeDataScale maps each to one array.
 */
using System.Diagnostics;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Data
{
    public enum TypeReconstructionLevel
    {
        Raw = 128,
        Smooth = 129,
        Pure = 131,
        Process = 201,
        Baseline = 207,
        Clean = 203,
    }
}
