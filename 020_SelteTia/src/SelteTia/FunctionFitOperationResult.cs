/*
 * Carries the outcome of a function fit: the fitted function plus its goodness-of-fit figures,
 * each stored in a private field behind a plain get/set property. The native return code goes to
 * the OperationResult base through the constructor, and every other value keeps its default (null
 * or zero) until a caller sets it.
 */
namespace SelteTia
{
   public class FunctionFitOperationResult : OperationResult
    {
        /// <summary>
        /// Holds an FTSFunc, which is IDisposable and wraps a native pointer; this class never
        /// disposes it, so that is left to whoever takes the result.
        /// </summary>
        public FTSFunc fittedFunction
        {
            get
            {
                return this.m_fittedFunction;
            }
            set
            {
                this.m_fittedFunction = value;
            }
        }

        public double ResidualSumOfSquares
        {
            get
            {
                return this.m_residualSumOfSquares;
            }
            set
            {
                this.m_residualSumOfSquares = value;
            }
        }
        public double RSquare
        {
            get
            {
                return this.m_rSquare;
            }
            set
            {
                this.m_rSquare = value;
            }
        }
        public double AdjustedRSquare
        {
            get
            {
                return this.m_adjustedRSquare;
            }
            set
            {
                this.m_adjustedRSquare = value;
            }
        }
        /// <summary>
        /// Unsigned, so a negative count cannot be stored here.
        /// </summary>
        public uint residualDegreesOfFreedom
        {
            get
            {
                return this.m_residualDegreesOfFreedom;
            }
            set
            {
                this.m_residualDegreesOfFreedom = value;
            }
        }
        public double RootMeanSquareError
        {
            get
            {
                return this.m_rootMeanSquareError;
            }
            set
            {
                this.m_rootMeanSquareError = value;
            }
        }

        public FunctionFitOperationResult(int returnCode)
            : base(returnCode)
        {
        }

        private FTSFunc m_fittedFunction;
        private double m_residualSumOfSquares;
        private double m_rSquare;
        private double m_adjustedRSquare;
        private uint m_residualDegreesOfFreedom;
        private double m_rootMeanSquareError;
    }
}
