/*
 * Wraps a native reference fit created by Module1.CreateReferenceFit. References are added one at
 * a time, DoFit runs the fit, and the getters read coefficients, shifts, the polynomial and scaled
 * references from the fit. m_result points into the fit's own result and is taken once at
 * construction. ReleaseFit clears it together with m_fit. Every per-reference getter first checks
 * its index against the result's size.
 */
using System;
using System.Collections.Generic;

namespace SelteTia
{
    /// <summary>
    /// Creation, references and results of a reference fit.
    /// </summary>
    public partial class ReferenceFitting
    {
        public unsafe ReferenceFitting()
        {
            m_fit = Module1.CreateReferenceFit();
            m_result = (FTSFITRESULT*)m_fit->result;
            m_includedReferences = new List<SpectrumStruct>();
            orderOfPolynomialAdded = -1;
        }

        ~ReferenceFitting()
        {
            Dispose(false);
        }

        private unsafe void ReleaseFit()
        {
            Module1.ReleaseReferenceFit(m_fit);
            // Both pointers are cleared because m_result lives inside the released fit.
            m_fit = null;
            m_result = null;
        }

        public virtual unsafe void AddReferenceToFit(SpectrumStruct spectrum, ParameterOptionForFit fitCoefficient, ParameterOptionForFit fitShift)
        {
            // Only Free maps to true; every other option fixes that parameter.
            int result = Module1.AddReferenceToFit(m_fit, spectrum.Contents(), ParameterOptionForFit.Free == fitCoefficient, ParameterOptionForFit.Free == fitShift);
            if (0 != result)
            {
                throw new System.Exception(string.Format("Failed to add the reference to the fit in FTSLib. Error code returned was: {0:D}", result));
            }
            // Added only after the native call succeeded, so a failed add leaves the list
            // unchanged.
            m_includedReferences.Add(spectrum);
        }

        public virtual unsafe void DoFit(int type)
        {
            int result = Module1.DoReferenceFit(m_fit);
            if (0 != result)
            {
                throw new System.Exception(string.Format("Failed to do the reference fit of type {0:D} in FTSLib. Error code returned was: {1:D}", type, result));
            }
        }

        public virtual unsafe double[] GetFittedPolynomial()
        {
            return Module1.GetFittedPolynomial(m_fit);
        }

        public virtual unsafe double GetFittedCoefficientForReference(uint indexOfReference)
        {
            CheckReference(indexOfReference);
            return m_result->coefficient[indexOfReference];
        }

        public virtual unsafe double GetFittedShiftForReference(uint indexOfReference)
        {
            CheckReference(indexOfReference);
            return m_result->shift[indexOfReference];
        }

        public virtual unsafe SpectrumStruct GetScaledReference(uint resultIndex)
        {
            CheckReference(resultIndex);
            SpectrumStruct scaled = new SpectrumStruct(1);
            int result = Module1.GetScaledReference(m_fit, resultIndex, scaled.Contents());
            if (0 != result)
            {
                // The new spectrum is disposed before throwing so its native memory is not left
                // behind.
                scaled.Dispose();
                throw new System.Exception(string.Format("Failed to get the scaled reference from FTSLib. Error code returned was: {0:D}", result));
            }
            return scaled;
        }

        private unsafe void CheckReference(uint index)
        {
            // The index is unsigned, so only the upper bound needs checking.
            if (index >= m_result->size)
            {
                throw new ArgumentOutOfRangeException("index", index, "There is no fitted reference of this index.");
            }
        }
    }
}
