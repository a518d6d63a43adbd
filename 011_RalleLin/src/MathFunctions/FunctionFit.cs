using System;
using RalleLin;

namespace RalleLin.MathFunctions
{

    /// <summary>
    /// Fits one model function to a range of a spectrum through the native wrapper, keeping the
    /// model template and its native form side by side.
    /// </summary>
    public class FunctionFit
    {

        public FunctionFit()
        {
            _functionTemplate = null;
            _rawFunctionTemplate = null;
        }

        /// <summary>
        /// Sets the model function that this instance will use for fitting a spectrum. 
        /// </summary>
        /// <param name="model">The model function</param>
        public virtual void SetModelFunction(IModelFunction model)
        {
            // The native template is built from the model now, so later changes to the model's
            // parameters or fix flags are not seen by DoFit until this is called again.
            _functionTemplate = model;
            _rawFunctionTemplate = _functionTemplate.CreateNativeFunction();
        }

        /// <summary>
        /// Fits a model function to a spectrum and returns the result.
        /// </summary>
        /// <param name="spectrum">The initial spectrum</param>
        /// <param name="fitRange">The non-zero range of x axis values to fit over</param>
        /// <returns>A FunctionFitResult object, containing the resulting model function with fitted
        /// parameters as well as other diagnostic values for the fit.</returns>
        public virtual FunctionFitResult DoFit(ISpectrum spectrum, XAxisRange fitRange)
        {
            // Validation runs before the unit conversion, so the range is checked in its own unit
            // against the spectrum's x axis.
            CheckFitRange(spectrum, fitRange);
            fitRange = spectrum.xAxisUnit.ConvertValueTo(fitRange, spectrum.ExcitationWavelengthRaman);

            FunctionFitResult result = new FunctionFitResult();

            // The fit writes into a clone, so the template set by SetModelFunction keeps its
            // starting values for the next fit.
            IModelFunction fittedFunction = _functionTemplate.Clone();

            // The range is now in the spectrum's x unit, so the indices come straight from it; the
            // casts to uint assume GetIndexAtX returns non-negative indices.
            uint minIndex = (uint)spectrum.GetIndexAtX(fitRange.Low);
            uint maxIndex = (uint)spectrum.GetIndexAtX(fitRange.High);

            SelteTia.FunctionFit fitObj = new SelteTia.FunctionFit();

            Data.SpectrumBase s = spectrum as Data.SpectrumBase;
            // Log-scaled y data is converted in place to its linear unit before fitting, so the
            // caller's spectrum object is changed by this call.
            if (!s.yAxisUnit.IsLinear())
            {
                //currently in the wrapper the fits are disabled for log data
                //but I don't want to throw an exception here, so convert the data
                //to its linear counterpart
                s.ConvertTo(spectrum.yAxisUnit.GetEquivalentLinearUnit());
            }

            SelteTia.FunctionFitOperationResult rawResult =
                    fitObj.DoFit(_rawFunctionTemplate,
                                 s.ViewData(),
                                 minIndex, maxIndex);

            // On failure the result is returned empty: Result stays null and all statistics stay
            // zero.
            if (rawResult.Failure)
            {
                //error
                return result;
            }

            // Start index 0 because the native function holds this model's parameters alone, in
            // the order its CreateNativeFunction built them.
            fittedFunction.UpdateParameters(rawResult.fittedFunction, 0);

            fittedFunction.SetXRange(fitRange, s.ExcitationWavelengthRaman);

            result.Result = fittedFunction;
            result.ResidualSumOfSquares = rawResult.ResidualSumOfSquares;
            result.RSquare = rawResult.RSquare;
            result.AdjustedRSquare = rawResult.AdjustedRSquare;
            result.residualDegreesOfFreedom = rawResult.residualDegreesOfFreedom;
            result.RootMeanSquareError = rawResult.RootMeanSquareError;

            return result;
        }

        /// <summary>
        /// Throws ArgumentException when the fit range unit cannot be converted to the spectrum's x
        /// unit, or when the range is not inside the spectral range.
        /// </summary>
        private static void CheckFitRange(ISpectrum spectrum, XAxisRange fitRange)
        {
            XAxisRange currentXAxis = new XAxisRange(spectrum);
            if (!currentXAxis.Unit.CanConvertTo(fitRange.Unit))
            {
                throw new ArgumentException(String.Format(
                    "Invalid Fit Range: Cannot convert from unit {0:S} to Spectrum x-Axis Unit: {1:S}",
                    fitRange.Unit,
                    currentXAxis.Unit));
            }
            if (!currentXAxis.Contains(fitRange, spectrum.ExcitationWavelengthRaman))
            {
                throw new ArgumentException(
                    "Invalid Fit Range: The fit range is not a sub set of the spectral range. ");
            }
        }

        private IModelFunction _functionTemplate;
        private SelteTia.FTSFunc _rawFunctionTemplate;

    }


    /// <summary>
    /// Holds the fitted model and the fit statistics; every field keeps its default when the fit
    /// fails.
    /// </summary>
    public class FunctionFitResult
    {
        public FunctionFitResult()
        {
            ;
        }

        public IModelFunction Result { get; set; }
        public double ResidualSumOfSquares { get; set; }
        public double RSquare { get; set; }
        public double AdjustedRSquare { get; set; }
        public uint residualDegreesOfFreedom { get; set; }
        public double RootMeanSquareError { get; set; }
    }
}
