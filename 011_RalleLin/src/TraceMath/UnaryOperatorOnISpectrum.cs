/*
 * Narrows the unary operator to array traces: after the base checks it rejects scalar and function
 * arguments, and it reports its own result as neither, so only the array hook does any work.
 */
namespace RalleLin.TraceMath
{
    public abstract class UnaryOperatorOnISpectrum : UnaryOperator
    {
        protected override void CheckParameters()
        {            
            base.CheckParameters();
            // These tests run after the base has pushed settings into the argument, so its kind is
            // read under the current settings.
            if (input.IsScalar)
                throw new CalculationFailureException("Cannot calculate '" + Name + "' on a scalar input.");
            if (input.IsFunction)
                throw new CalculationFailureException("Cannot calculate '" + Name + "' on a function input.");
        }

        public override bool IsFunction
        {
            get
            {
                return false;
            }
        }

        public override bool IsScalar
        {
            get
            {
                return false;
            }
        }

        protected override void DoMathWithScalarInput()
        {
            // Should never be reached since check parameters fails
        }

        protected override void DoMathWithFunctionInput()
        {
            // Should never be reached since check parameters fails
        }
    }
}
