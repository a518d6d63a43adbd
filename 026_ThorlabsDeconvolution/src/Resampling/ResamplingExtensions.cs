using System;

namespace Thorlabs.Deconvolution.Resampling;

public static class ResamplingExtensions
{
    public static bool SmoothProcessSpectrum1D<T>(this ILinearResample<T> engine, ReadOnlyMemory<T> data, int oversampling, 
        out T[] processed, out double[] coord, bool isSaturated = false)
    {
        int lengthOrig = data.Length;
        int lenData = lengthOrig * oversampling;
        // On failure, processed is a zero-filled array of the oversampled length, lengthOrig *
        // oversampling.
        if (!RecalculateOversamplingCoordinates(engine, lengthOrig, oversampling, out coord)) return NoResult(lenData, out processed);

        return engine.SmoothProcessSpectrum1D(data, coord, out processed, isSaturated);
    }

    public static bool RbfProcessSpectrum1D<T>(this ILinearResample<T> engine, ReadOnlyMemory<T> data, int oversampling,
        out T[] processed, out double[] coord, bool withSmoothing = false)
    {
        int lengthOrig = data.Length;
        // Here the failure array has the original length, not the oversampled one.
        if (!RecalculateOversamplingCoordinates(engine, lengthOrig, oversampling, out coord)) return NoResult(lengthOrig, out processed);
        return engine.RbfProcessSpectrum1D(data, coord, out processed, withSmoothing);
    }

    public static bool StrictProcessSpectrum1D<T>(this ILinearResample<T> engine, ReadOnlyMemory<T> data, int oversampling,
        out T[] processed, out double[] coord)
    {
        int lengthOrig = data.Length;
        if (!engine.StrictProcessSpectrum1D(data, oversampling, out processed))
        {
            coord = new double[lengthOrig];
            return NoResult(lengthOrig, out processed);
        }

        // Coordinates follow the length the engine actually produced, not lengthOrig *
        // oversampling.
        return engine.RecalculateCoordinates(lengthOrig, processed.Length, out coord);
    }

    public static bool RecalculateOversamplingCoordinates<T>(
        this ILinearResample<T> engine, int lengthOrig, int oversampling, out double[] coord)
    {
        if (!engine.RecalculateOutputLength(lengthOrig, oversampling, out int lenData))
        {
            coord = new double[lenData];
            return NoResult(lenData, out coord);
        }

        // The || branch runs only on failure; it replaces coord with a zero-filled array of
        // lenData and returns false.
        return engine.RecalculateCoordinates(lengthOrig, lenData, out coord) || NoResult(lenData, out coord);
    }
    /// <summary>
    /// Always returns false, so callers can return NoResult(...) to fail while still assigning a
    /// zero-filled out array.
    /// </summary>
    internal static bool NoResult<TArr>(int length, out TArr[] processed)
    {
        processed = new TArr[length];
        return false;
    }

    /// <summary>
    /// Smallest power of two not below orig. For 100, 99 = 0b1100011 is filled to 127, which gives
    /// 128; 128 itself stays 128. Inputs 0 and 1 give 0 and 1, and anything above 2^30 wraps to a
    /// negative value.
    /// </summary>
    public static int NearestPowerOfTwo(int orig)
    {
        int first = orig - 1 | (int)((uint)(orig - 1) >> 1); /* to fill in the lower bits:
                        right shift all bits by 1 and fill the left-hand side with 0 */
        int second = first | (int)((uint)first >> 2);   /* the previous bits filled in from above, now 
                        right shift all bits by 2 and fill left side with 0*/
        int third = second | (int)((uint)second >> 4);  /* the previous 4 bits filled in from above, now 
                        right shift all bits by 4 and fill left side with 0*/
        int fourth = third | (int)((uint)third >> 8);   /* the previous 8 bits filled in from above, now 
                        right shift all bits by 8 and fill left side with 0*/
        var lenData = fourth | (int)((uint)fourth >> 16); /* the previous 16 bits filled in from above, now 
                        right shift all bits by 16 and fill left side with 0*/
        ++lenData;

        return lenData;
    }

    public static bool IsPowerOfTwo(int n)
    {
        // n & (n - 1) clears the lowest set bit, leaving zero only when a single bit is set; zero
        // and negatives are excluded first.
        return n > 0 && (n & (n - 1)) == 0;
    }

}
