using System;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml.Schema;
using System.Security.Permissions;

namespace SelteTia;

/// <summary>
/// This class is used as a bridge between the managed SelteTia assembly and the unmanaged FTSCommon DLL.
/// </summary>
internal partial class SpectrumManagement
{
    /// <summary>
    /// Allocates a new spectrum structure in native space with optional X and Phase arrays.
    /// </summary>
    /// <param name="size">Number of points in the spectrum.</param>
    /// <param name="addX">
    /// A value indicating whether to add the X array to the spectrum structure. 
    /// <c>true</c> to add an X array; <c>false</c> to handle X data dynamically.
    /// </param>
    /// <param name="addPhase">
    /// A value indicating whether to allocate space for the 'Phase' array. 
    /// <c>true</c> to allocate space for the 'Phase' array; otherwise, <c>false</c>.
    /// </param>
    /// <returns>A pointer to a newly allocated spectrum structure in native space.</returns>
    /// <remarks>
    /// This function is a managed wrapper around native code. It mainly serves as a common entry point for 
    /// internal managed code, which can use the wrapper type <see cref="SafeSpectrum"/> as a parameter. This ensures
    /// that the <see cref="SpectrumStructMembers"/> are always deallocated with the spectrum structure. 
    /// <para/>
    /// It must not be used with C++/CLI managed code, since this can cause a stack imbalance.
    /// For this purpose, the native unmanaged version <see cref="spectrum_t.AllocateOneSpectrum"/> may be used instead.
    /// </remarks>
    public static unsafe spectrum_t* AllocateOneSpectrum(uint size, [MarshalAs(UnmanagedType.U1)] bool addX, [MarshalAs(UnmanagedType.U1)] bool addPhase)
    {
        // The structure is allocated first. The Phase array is added afterwards with the same
        // point count, and only when addPhase is set.
        spectrum_t* spec = AllocateOneSpectrum(size, addX);
        if (addPhase)
        {
            AllocateP(spec, size);
        }
        return spec;
    }

    /// <summary>
    /// Resizes an existing spectrum structure in native space, optionally resizing the associated X and Phase arrays.
    /// </summary>
    /// <param name="spec">A pointer to the spectrum structure in native space to be resized.</param>
    /// <param name="size">
    /// New size of the spectrum in number of points, corresponding to the 'nPoints' member of the spectrum structure.
    /// </param>
    /// <param name="addX">
    /// A value indicating whether the X array exists in the spectrum structure and should be resized.
    /// </param>
    /// <param name="addPhase">
    /// A value indicating whether the 'Phase' array exists in the spectrum structure and should be resized.
    /// </param>
    public static unsafe void ResizeSpectrum(spectrum_t* spec, uint size, [MarshalAs(UnmanagedType.U1)] bool addX, [MarshalAs(UnmanagedType.U1)] bool addPhase)
    {
        ResizeSpectrum(spec, size, addX);
        // Runs on every resize, after the main one. addPhase is passed through and decides what
        // happens to the Phase array.
        ResizePhiArray(addPhase, spec);
    }

    /// <summary>
    /// Retrieves the double index such that the given x value fits in array beginning from xMin and ending at xMax.
    /// </summary>
    /// <param name="xMin">Lower bound of the X Range.</param>
    /// <param name="xMax">Upper bound of the X Range.</param>
    /// <param name="length">Number of  points in the spectrum.</param>
    /// <param name="x">X Value to be checked with.</param>
    /// <returns>Returns the double index such that the given x value fits in array beginning from xMin and ending at xMax.</returns>
    public static double GetIndexAtX(double xMin, double xMax, uint length, double x)
    {
        // Maps x linearly onto 0..length-1 and clamps, and the result may be fractional. With xMin
        // 400, xMax 500, length 11 and x 450 it gives 50*10/100 = 5; x 380 gives 0 and x 520 gives
        // 10. length - 1 is unsigned and wraps for length 0, but the length - 1d bound is -1, so
        // the result still ends at 0. When xMax equals xMin the quotient is infinite and clamps to
        // an end, except when x equals both, which yields NaN.
        return Math.Max(Math.Min(((x - xMin) * (length - 1)) / (xMax - xMin), (length - 1d)), 0);
    }

    /// <summary>
    /// Returns the counter as it stands. Nothing in this class resets the counters, and they are
    /// read without locking.
    /// </summary>
    public static uint GetNumberOfAllocatedSpectra()
    {
        return nCallsAllocateI;
    }

    public static uint GetNumberOfAllocatedXArrays()
    {
        return nCallsAllocateX;
    }

    public static uint GetNumberOfDeletedSpectra()
    {
        return nCallsFreeI;
    }

    public static uint GetNumberOfDeletedXArrays()
    {
        return nCallsFreeX;
    }

    /// <summary>
    /// Checks whether the specified spectrum seems to be valid.
    /// </summary>
    /// <param name="spec">The spectrum.</param>
    /// <returns>
    /// Always <c>true</c>.
    /// </returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe bool IsValidSpectrum(spectrum_t* spec)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static unsafe bool IsDebugInfoUntouched(spectrum_t* spec)
    {
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    private static unsafe bool IsDebugInfoFromFTSGUIUntouched(spectrum_t* spec)
    {
        return true;
    }

    private const byte SPECTRUM_LOG_DEBUG_VALUE = 0xFF;
    
    /// <summary>
    /// These are static, so the counts span every spectrum in the process. As uint they wrap to 0
    /// after 4294967295.
    /// </summary>
    private static uint nCallsAllocateI = 0;
    private static uint nCallsAllocateX = 0;
    private static uint nCallsAllocateP = 0;
    private static uint nCallsFreeI = 0;
    private static uint nCallsFreeX = 0;
    private static uint nCallsFreeP = 0;
}
