/*
 * Drives a native reference fit held through the m_fit pointer. Measured data, an added polynomial
 * and the fit range are each handed to a Module1 FTS fit function, and a nonzero return is thrown
 * as a System.Exception carrying the error code. The y-axis unit and the polynomial order are
 * recorded alongside on the managed side. Dispose(), Dispose(bool) with either flag value, and
 * CleanUp all end in ReleaseFit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace SelteTia
{
    public partial class ReferenceFitting : IReferenceFitRoutines, IDisposable
    {
        #region IReferenceFitRoutines Members

        public virtual unsafe void SetMeasuredData(SpectrumStruct spectrum)
        {
            // Stored before the native call, so if that call fails and throws, this field already
            // holds the new unit.
            m_yAxisUnitOfMeasuredSpectrum = spectrum.YAxisUnit;
            int result = Module1.FTS_SetMeasuredDataOfFit(m_fit, spectrum.Contents());
            

            if (0 != result)
            {
                throw new System.Exception(string.Format("Failed to set the measured data in FTSLib. Error code returned was: {0:D}", result));
            }
            GC.KeepAlive(this);
        }

        public virtual unsafe void AddPolynomial(int polynomialOrder)
        {
            int result = Module1.FTS_AddPolynomialToFit(m_fit, polynomialOrder);

            if (0 != result)
            {
                throw new System.Exception(string.Format("Failed to add the polynomial to the fit in FTSLib. Error code returned was: {0:D}", result));
            }

            // Recorded only after the native call succeeds; a failed add leaves the previous order
            // in place.
            orderOfPolynomialAdded = polynomialOrder;
        }

        public virtual unsafe void UpdateFitRange(double low, double high, int unit)
        {
            int result = Module1.FTS_UpdateFitRange(m_fit, low, high, unit);

            if (0 != result)
            {
                throw new System.Exception(string.Format("Failed to set the fit range {0:F}->{1:F} {2:D}. Error code returned was: {3:D}", low, high, unit, result));
            }
            
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call ReleaseFit, so disposal releases the fit the same way whether or
            // not disposing is true.
            if (disposing)
            {
                ReleaseFit();
                return;
            }
            else
            {
                ReleaseFit();
                return;
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Native fit handle, passed as the first argument to every FTS fit call in this file.
        /// </summary>
        private unsafe FTSREFERENCEFIT* m_fit;
        private unsafe FTSFITRESULT* m_result;
        private int m_yAxisUnitOfMeasuredSpectrum;
        private int orderOfPolynomialAdded;
        private List<SpectrumStruct> m_includedReferences;

        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime to skip any finalizer for this instance, since the fit has just
            // been released.
            GC.SuppressFinalize(this);
            
            GC.KeepAlive(this);
        }

        private void CleanUp()
        {
            ReleaseFit();
        }

        #endregion
    }
}
