/*
 * Kernel that maps every input to zero. Interpolate1D and the array ApplyFit1D return zero-filled
 * arrays sized by the coordinate count, and the single-point ApplyFit1D returns 0. Fit1D returns
 * an all-ones weight array with one entry per sample. Each method reports success without reading
 * the sample values.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using Thorlabs.Deconvolution.Resampling;

#nullable enable

namespace Thorlabs.Deconvolution.RBF
{
    public class InterpolateZero<T> : IInterpolateRBF<T>
    {

        public bool IsUsingNNLS => false;
        public KernelRBF Kernel => KernelRBF.Zero;
        public int CentersAmount => 1;
        public double Epsilon => 1.0d;

        public InterpolateZero() { }

        public bool Interpolate1D(ReadOnlyMemory<T> data, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            // The output length follows the coordinates, not the data.
            int dataLength = coord.Length;

            processed = new double[dataLength];

            return true;
        }

        public bool Fit1D(ReadOnlyMemory<T> data, out double[] fit, double nnlsOffset = 0.0d)
        {
            int dataLength = data.Length;

            // One weight of 1.0 per sample; ApplyFit1D ignores it.
            fit = Enumerable.Range(0, dataLength).Select(x => 1.0d).ToArray();

            return true;
        }

        public bool ApplyFit1D(ReadOnlyMemory<double> fit, ReadOnlyMemory<double> coord, out double[] processed, double nnlsOffset = 0.0d)
        {
            int dataLength = coord.Length;

            processed = new double[dataLength];

            return true;
        }

        public bool ApplyFit1D(ReadOnlyMemory<double> fit, double coord, out double processed, double nnlsOffset = 0.0d)
        {
            processed = 0.0d;
            return true;
        }
    }
}
