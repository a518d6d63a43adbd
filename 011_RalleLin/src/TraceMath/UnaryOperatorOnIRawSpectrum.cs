namespace RalleLin.TraceMath
{
    /// <summary>
    /// Base class for unary operators only defined for raw spectra
    /// </summary>
    public abstract class UnaryOperatorOnIRawSpectrum : UnaryOperator
    {
        protected override void CheckParameters()
        {
            base.CheckParameters();

            // Scalar and function inputs are rejected here, so the empty DoMath overrides below
            // are never reached for them.
            if (input.IsScalar)
            {
                throw new CalculationFailureException("Cannot calculate '" + this.Name + "' on a scalar input.");
            }
            else if (input.IsFunction)
            {
                throw new CalculationFailureException("Cannot calculate '" + this.Name + "' on a function input.");
            }
        }

        #region Accessors
        public override bool IsFunction
        {
            get { return false; }
        }

        public override bool IsScalar
        {
            get { return false; }
        }
        #endregion Accessors


        // unary functions are not valid on a scalar or function:
        protected override void DoMathWithScalarInput()
        {
        }
        protected override void DoMathWithFunctionInput()
        {
        }


    }
}
