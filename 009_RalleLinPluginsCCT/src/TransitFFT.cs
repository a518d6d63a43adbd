/*
 * Exposes the static DirectAccessFFT routines through the IExportFFT interface, so the resampler
 * built in PluginManager can receive them as an injected instance.
 */
using System;

using Thorlabs.FTSLib.Statics;
using Thorlabs.OSA.Interop;

namespace RalleLin.Plugins.CCT
{
    internal class TransitFFT : IExportFFT
    {
        /// <summary>
        /// Each member passes its argument straight through and returns the library's result as is.
        /// </summary>
        public float[] ComplexAbs(ReadOnlyMemory<complex_f> source)
        {
            return DirectAccessFFT.ComplexAbs(source);
        }

        public float[] ComplexPhase(ReadOnlyMemory<complex_f> source)
        {
            return DirectAccessFFT.ComplexPhase(source);
        }

        public complex_f[] DirectFFT(ReadOnlyMemory<complex_f> source)
        {
            return DirectAccessFFT.DirectFFT(source);
        }

        public complex_f[] DirectFFT(ReadOnlyMemory<double> source)
        {
            return DirectAccessFFT.DirectFFT(source);
        }

        public complex_f[] DirectFFT(ReadOnlyMemory<float> source)
        {
            return DirectAccessFFT.DirectFFT(source);
        }

        public complex_f[] InverseFFT(ReadOnlyMemory<complex_f> source)
        {
            return DirectAccessFFT.InverseFFT(source);
        }
    }
}
