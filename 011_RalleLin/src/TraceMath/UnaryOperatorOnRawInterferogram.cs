/*
 * Marks the result of a unary spectrum operator as a raw interferogram, with every other kind flag
 * false. It adds one requirement on top of the inherited checks against empty, scalar and function
 * arguments: the argument must report itself as an interferogram.
 */
namespace RalleLin.TraceMath
{
    public abstract class UnaryOperatorOnRawInterferogram : UnaryOperatorOnISpectrum
    {
        public override bool IsFunction
        {
            get
            {
                return false;
            }
        }

        public override bool IsSpectrum
        {
            get
            {
                return false;
            }
        }

        public override bool IsInterferogram
        {
            get
            {
                return false;
            }
        }

        public override bool IsRawSpectrum
        {
            get
            {
                return false;
            }
        }

        public override bool IsRawInterferogram
        {
            get
            {
                return true;
            }
        }

        public override bool IsScalar
        {
            get
            {
                return false;
            }
        }

        protected override void CheckParameters()
        {            
            base.CheckParameters();
            // Only the argument's IsInterferogram flag is consulted here.
            if (!input.IsInterferogram)
                throw new CalculationFailureException("The input to " + Name + " must be an interferogram.");
        }
    }
}
