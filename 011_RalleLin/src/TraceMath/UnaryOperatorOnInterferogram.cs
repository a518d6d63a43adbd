/*
 * Base for unary operators that accept only interferograms: the flags report an interferogram
 * result, and the parameter check rejects any other input once the base checks pass.
 */
namespace RalleLin.TraceMath
{
    /// <summary>
    /// Base class for unary operators only defined for interferograms
    /// </summary>
    public abstract class UnaryOperatorOnInterferogram : UnaryOperatorOnISpectrum
    {
        #region Construction
        protected UnaryOperatorOnInterferogram()
            : base()
        {
        }
        #endregion Construction

        #region Accessors
        public override bool IsFunction
        {
            get { return false; }
        }

        public override bool IsSpectrum
        {
            get { return false; }
        }

        public override bool IsInterferogram
        {
            get
            {
                return true;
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
                return false;
            }
        }

        public override bool IsScalar
        {
            get { return false; }
        }
        #endregion Accessors

        #region Methods

        /// <summary>
        /// The base checks run first, so their failures are raised before the interferogram test;
        /// any input whose IsInterferogram is false then throws.
        /// </summary>
        protected override void CheckParameters()
        {
            base.CheckParameters();

            if (input.IsInterferogram) { }
            else
            {
                throw new CalculationFailureException("The input to " + Name + " must be an interferogram.");
            }
        }
        #endregion Methods
    }
}
