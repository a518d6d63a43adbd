using System.Runtime.InteropServices;

namespace SelteTia;

/// <summary>
/// Allocation of native spectra and their arrays through the library's allocator.
/// </summary>
internal partial class SpectrumManagement
{
    /// <summary>
    /// Allocates a zeroed spectrum block with room for size points in its value array and, when
    /// addX is set, its x array; it holds no points until its length is set or data is copied in.
    /// </summary>
    public static unsafe spectrum_t* AllocateOneSpectrum(uint size, [MarshalAs(UnmanagedType.U1)] bool addX)
    {
        spectrum_t* spec = (spectrum_t*)Module1.calloc(1UL, (ulong)sizeof(spectrum_t));
        Module1.InitializeSpectrumHeader(spec);
        ResizeSpectrum(spec, size, addX);
        spec->length = 0;
        return spec;
    }

    /// <summary>
    /// Sets the length and makes the value array (and the x array when addX is set) hold it;
    /// an x array that is not wanted is released.
    /// </summary>
    public static unsafe void ResizeSpectrum(spectrum_t* spec, uint size, [MarshalAs(UnmanagedType.U1)] bool addX)
    {
        if (null == spec->I || spec->__allocatedLengthI < size)
        {
            spec->I = Module1.ResizeArray(spec->I, spec->__allocatedLengthI, size);
            spec->__allocatedLengthI = size;
            nCallsAllocateI++;
        }
        if (addX)
        {
            if (null == spec->x || spec->__allocatedLengthx < size)
            {
                spec->x = Module1.ResizeArray(spec->x, spec->__allocatedLengthx, size);
                spec->__allocatedLengthx = size;
                nCallsAllocateX++;
            }
            if (0 == spec->xValueFormat && size > 0)
            {
                // A spectrum that held its x axis as min and max gets these x values in the array.
                for (uint i = 0; i < size; i++)
                {
                    spec->x[i] = size > 1 ? spec->x_min + (spec->x_max - spec->x_min) * i / (size - 1) : spec->x_min;
                }
            }
            spec->xValueFormat = 1;
        }
        else
        {
            if (null != spec->x)
            {
                Module1.free(spec->x);
                spec->x = null;
                spec->__allocatedLengthx = 0;
                nCallsFreeX++;
            }
            spec->xValueFormat = 0;
        }
        spec->length = size;
    }

    public static unsafe void AllocateP(spectrum_t* spec, uint size)
    {
        if (null == spec->phi || spec->__allocatedLengthPhi < size)
        {
            spec->phi = Module1.ResizeArray(spec->phi, spec->__allocatedLengthPhi, size);
            spec->__allocatedLengthPhi = size;
            nCallsAllocateP++;
        }
        if (0 == spec->phiValueFormat)
        {
            spec->phiValueFormat = 1;
        }
    }

    /// <summary>
    /// Gives the phase array the spectrum's length, or releases it when addPhase is not set.
    /// </summary>
    public static unsafe void ResizePhiArray([MarshalAs(UnmanagedType.U1)] bool addPhase, spectrum_t* spec)
    {
        if (addPhase)
        {
            AllocateP(spec, spec->length);
        }
        else if (null != spec->phi)
        {
            Module1.free(spec->phi);
            spec->phi = null;
            spec->__allocatedLengthPhi = 0;
            spec->phiValueFormat = 0;
            nCallsFreeP++;
        }
    }

    /// <summary>
    /// Releases the arrays, the log and the block itself.
    /// </summary>
    public static unsafe void FreeSpectrum(spectrum_t* spec)
    {
        if (null != spec->I)
        {
            nCallsFreeI++;
        }
        if (null != spec->x)
        {
            nCallsFreeX++;
        }
        if (null != spec->phi)
        {
            nCallsFreeP++;
        }
        Module1.FreeSpectrumArrays(spec);
        Module1.free(spec);
    }
}
