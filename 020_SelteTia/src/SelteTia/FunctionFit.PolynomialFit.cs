/*
 * Builds polynomial fit functions and fits a function to a range of a spectrum, deriving the
 * quality figures from what the library fit returns. The model passed in is never changed: the fit
 * runs on a copy, which is freed on failure and is otherwise owned by the returned result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelteTia
{
    public partial class FunctionFit
    {
        /// <summary>
        /// Polynomial c0 + c1 x + ... + cOrder x^Order; missing coefficients are zero.
        /// </summary>
        public virtual unsafe FTSFunc CreatePolynomialFunction(int Order, IEnumerable<double> coefficients)
        {
            // Order 0 is a constant; only negative orders are refused.
            if (Order < 0)
            {
                throw new ArgumentOutOfRangeException("Order", Order, "The order of a polynomial cannot be negative.");
            }
            return new FTSFunc(Module1.CreatePolynomial(Order, coefficients));
        }

        /// <summary>
        /// Fits a copy of the model to the points startIndex..stopIndex of the target; the copy
        /// with the fitted values and errors is the result's fittedFunction.
        /// </summary>
        public virtual unsafe FunctionFitOperationResult DoFit(FTSFunc modelFunction, SpectrumStruct fitTarget, uint startIndex, uint stopIndex)
        {
            if (null == modelFunction || null == modelFunction.data || null == fitTarget)
            {
                return new FunctionFitOperationResult((int)FTSFlag.ParameterError);
            }
            FTSFUNC* fitted = Module1.CopyFunction(modelFunction.data);
            double rss, rSquare;
            uint degreesOfFreedom;
            int rc = Module1.FitFunction(fitted, fitTarget.Contents(), startIndex, stopIndex, out rss, out rSquare, out degreesOfFreedom);
            FunctionFitOperationResult result = new FunctionFitOperationResult(rc);
            if (0 != rc)
            {
                Module1.FreeFunction(fitted);
                return result;
            }
            // Both ends count: indices 10 to 19 give 10 points, and with 7 degrees of freedom, 3
            // parameters remain.
            uint points = stopIndex - startIndex + 1;
            uint parameters = points - degreesOfFreedom;
            result.fittedFunction = new FTSFunc(fitted);
            result.ResidualSumOfSquares = rss;
            result.RSquare = rSquare;
            result.residualDegreesOfFreedom = degreesOfFreedom;
            // With an R² of 0.9, 10 points and 7 degrees of freedom, 1 - 0.1 * 9 / 7 ≈ 0.871; with
            // no degrees of freedom or a single point, the plain R² is kept.
            result.AdjustedRSquare = degreesOfFreedom > 0 && points > 1 ? 1.0 - (1.0 - rSquare) * (points - 1) / degreesOfFreedom : rSquare;
            // An rss of 0.7 over 7 degrees of freedom gives sqrt(0.1) ≈ 0.316, and zero degrees of
            // freedom give 0.
            result.RootMeanSquareError = degreesOfFreedom > 0 ? Math.Sqrt(rss / degreesOfFreedom) : 0.0;
            return result;
        }
    }
}
