using System;
using System.Collections.Generic;
using System.Linq;

using RalleLin.Data;
using SelteTia;

namespace RalleLin.Spectroscopy.Fit
{
    /// <summary>
    /// ReferenceFit fits spectrum references to show the content of the measured spectrum,
    /// each reference has a scaling coefficient determined by the fit, plus a shift and a polynomial 
    /// background can be added.
    /// </summary>
    public class ReferenceFit
    {
        private FitResultFactory factory;

        private ITraceData modelSpectrum;
        private List<ReferenceInFit> references;
        private XAxisRange fitRange;
        private bool includePolynomial;
        private int polynomialOrder;

        /// <summary>
        /// Constructor for the ReferenceFit
        /// </summary>
        /// <remarks>This will initialise the reference fit with the default result factory.</remarks>
        public ReferenceFit()
            : this(new FitResultFactory())
        {

        }

        /// <summary>
        /// Constructor for the ReferenceFit
        /// </summary>
        /// <remarks>This will initialise the reference fit with the result factory given in the
        /// parameter.  Use this to have your own derived type of result from the fit.
        /// Simply create your result factory derived type overriding the newResult() member
        /// which will create a derived type of FitResult.</remarks>
        public ReferenceFit(FitResultFactory resultFactory)
        {
            factory = resultFactory;
            // Starts with no trace, no references, an empty range and no polynomial; CheckSetup
            // refuses to fit until these are set.
            SetUp();
        }

        public void AddReference(ReferenceInFit newReference)
        {
            if (newReference == null)
            {
                throw new ArgumentNullException("newReference", "An attempt was made to include a null reference into a fit.");
            }

            references.Add(newReference);
        }

        /// <summary>
        /// Sets the range for fitting the data
        /// </summary>
        /// <param name="range">An XAxisRange object with the range in the unit in which the fit should be performed.</param>
        public void SetFitRegion(XAxisRange range)
        {
            // Rejected here so an empty range cannot later be taken for "not yet set".
            if (range.IsEmpty == true)
            {
                throw new ArgumentException("An empty region was passed to ReferenceFit.SetFitRegion.", "range");
            }

            fitRange = range;
        }

        /// <summary>
        /// Sets the trace to which the references will be added.
        /// </summary>
        /// <param name="modelTrace">The trace which is to be analyzed.</param>
        public void SetModelTrace(ITraceData modelTrace)
        {
            if (modelTrace == null)
            {
                throw new ArgumentNullException("modelTrace", "A null Trace was passed to ReferenceFit.SetModelTrace.");
            }

            modelSpectrum = modelTrace;
        }

        /// <summary>
        /// Adds a polynomium with specified order as background to the fit.
        /// </summary>
        /// <param name="order">The polynomium order for the fit.</param>
        public void AddPolynomial(int order)
        {
            if (order < 0)
            {
                throw new ArgumentException("A negative order of the polynomial was passed to ReferenceFit.AddPolynomial, this is not a valid order. ", "order");
            }

            includePolynomial = true;
            polynomialOrder = order;
        }

        /// <summary>
        /// Performs the fit with given references.
        /// </summary>
        /// <param name="fit">An instance of ReferenceFitRoutines from the API.</param>
        public FitResult DoFit(IReferenceFitRoutines fit)
        {
            // Order matters: setup is validated, the fit run, and only then the results read back
            // from the same routines object.
            CheckSetup();
            PerformFit(fit);
            return GetResult(fit);
        }

        /// <summary>
        /// One freely shifted reference makes the problem nonlinear and needs Levenberg-Marquardt;
        /// otherwise linear least squares suffices.
        /// </summary>
        public ReferenceFitType GetTypeOfFit()
        {
            foreach (ReferenceInFit reference in references)
            {
                if (reference.ShiftOption == NonLinearOption.Free)
                {
                    return ReferenceFitType.LevenbergMarquard;
                }
            }

            return ReferenceFitType.LinearLeastSquares;
        }

        #region private methods
        private void SetUp()
        {
            modelSpectrum = null;
            references = new List<ReferenceInFit>();
            fitRange = new XAxisRange(0.0, 0.0, new NoUnit());
            includePolynomial = false;
            polynomialOrder = 0;
        }

        private void CheckSetup()
        {
            if (modelSpectrum == null)
            {
                throw new InvalidOperationException("Cannot perform fit, no measured spectrum defined.");
            }
            if (references.Count == 0)
            {
                throw new InvalidOperationException("Cannot perform fit, no references set.");
            }
            if (fitRange.IsEmpty == true)
            {
                throw new InvalidOperationException("Cannot perform fit, no fit region set.");
            }
        }

        private SpectrumBase GetMeasuredSpectrum()
        {
            if (modelSpectrum as TraceDataWithArray != null)
            {
                TraceDataWithArray trace = modelSpectrum as TraceDataWithArray;
                return trace.GetDisplayedSpectrum() as SpectrumBase;
            }
            else
            {
                // Any trace that is not array based is treated as a function and sampled at 16384
                // points; another trace type would yield null here.
                TraceDataFunction trace = modelSpectrum as TraceDataFunction;
                return trace.GenerateSpectrum(16384) as SpectrumBase;
            }
        }

        private void PerformFit(IReferenceFitRoutines fit)
        {
            SpectrumBase measuredSpectrum = GetMeasuredSpectrum();
            fit.SetMeasuredData(measuredSpectrum.ViewData());

            // The measured spectrum's x unit is the common unit for all references and the fit
            // range.
            Unit fitUnit = measuredSpectrum.xAxisUnit;
            foreach (ReferenceInFit reference in references)
            {
                SpectrumBase addedReference = reference.GetSpectrum() as SpectrumBase;

                //convert temporary object, not the original!
                if (addedReference.xAxisUnit != fitUnit.ToInt())
                {
                    // Converting in place would alter the stored reference, which may be shared
                    // with the database.
                    addedReference = addedReference.Clone() as SpectrumBase;
                    addedReference.ConvertTo(fitUnit);
                }
                

                ParameterOptionForFit coefficientOption = reference.FitCoefficient ? ParameterOptionForFit.UseForFit : ParameterOptionForFit.NotUsedForFit;
                ParameterOptionForFit shiftOption = ParameterOptionForFit.NotUsedForFit;
                if (reference.ShiftOption == NonLinearOption.Free)
                {
                    shiftOption = ParameterOptionForFit.UseForFit;
                }

                fit.AddReferenceToFit(addedReference.ViewData(), coefficientOption, shiftOption);
            }

            if (includePolynomial == true)
            {
                fit.AddPolynomial(polynomialOrder);
            }

            // The converted range replaces the stored one, so later calls and the polynomial
            // bounds use the measured unit.
            if (fitRange.Unit.ToInt() != fitUnit.ToInt())
            {
                fitRange = fitUnit.ConvertValueTo(fitRange, measuredSpectrum.ExcitationWavelengthRaman);
            }
            // The range must be set before DoFit so the routines fit over it.
            fit.UpdateFitRange(fitRange.Low, fitRange.High, (int) fitRange.Unit);

            ReferenceFitType type = GetTypeOfFit();
            fit.DoFit((int)type);
        }

        private FitResult GetResult(IReferenceFitRoutines fit)
        {
            FitResult result = factory.NewResult();
            uint referenceIndex = 0;

            // Results are added in reference order, which FitResult requires for index-based
            // lookups.
            for (referenceIndex = 0; referenceIndex < references.Count; referenceIndex++)
            {
                FTSpectrum point = new FTSpectrum(fit.GetScaledReference(referenceIndex));

                double coeff = fit.GetFittedCoefficientForReference(referenceIndex);
                double shift = fit.GetFittedShiftForReference(referenceIndex);
                Unit unit = GetFittedUnitForReference(referenceIndex);
                result.AddReferenceResult(point, new PhysicalValue(coeff, unit), shift);
            }

            // Copy back the polynomial if one was added.
            AddPolynomialToResult(fit, result);

            int i = 0;
            foreach(ReferenceInFit reference in references)
            {
                result.UpdateChemicalInfo(i++, reference.ChemicalInfo);
            }

            return result;
        }

        private void AddPolynomialToResult(IReferenceFitRoutines fit, FitResult result)
        {
            double[] coefficients = fit.GetFittedPolynomial();
            // A null or empty array means no polynomial was fitted; Polynomial then stays unset.
            if (coefficients != null && coefficients.Length >= 1)
            {
                // Create a polynomial with the coefficients determined
                DortaTo.Polynomial polynomial = new DortaTo.Polynomial((uint)(coefficients.Length - 1));
                int pos = 0;
                foreach (double coeff in coefficients)
                {
                    polynomial.coefficients[pos++] = coeff;
                }
                // Bounds come from the fit range, already converted to the measured unit.
                polynomial.xMin = fitRange.Low;
                polynomial.xMax = fitRange.High;

                result.Polynomial = Data.TraceDataFunction.Create(polynomial);
            }
        }

        private Unit GetFittedUnitForReference(UInt32 referenceIndex)
        {
            // A reference with y unit cm2PerMolecule yields a coefficient in molecules per square
            // centimetre; all others are unitless.
            if (references[(int)referenceIndex].GetSpectrum().yAxisUnit == Unit.cm2PerMolecule)
            {
                return new MoleculesPerSquareCentimeter();
            }

            return new NoUnit();
        }
        #endregion
    }
}
