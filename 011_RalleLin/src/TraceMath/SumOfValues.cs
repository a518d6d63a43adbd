/*
 * Reduces a trace to one scalar: the sum of its displayed values, each first passed through the
 * array's scaling, expressed in the input's displayed Y unit.
 */
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    using SelteTia;

    /// <summary>
    /// Math Operator implementing the caluclation of the sum of all the values of the spectrum.
    /// </summary>
    public sealed class SumOfValues : UnaryOperatorOnISpectrum
    {
        #region Construction
        public SumOfValues()
            : base()
        {
        }
        #endregion Construction

        #region Accessors
        public override string Name
        {
            get { return "Sum"; }
        }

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
            get { return false; }
        }

        public override bool IsRawSpectrum
        {
            get { return false; }
        }

        public override bool IsRawInterferogram
        {
            get { return false; }
        }

        /// <summary>
        /// This is the only flag set to true, so the result of this operator is reported as a
        /// scalar and never as any kind of trace.
        /// </summary>
        public override bool IsScalar
        {
            get { return true; }
        }

        #endregion Accessors

        #region Methods

        /// <summary>
        /// An empty spectrum gives a sum of 0. The float values are added in a double.
        /// </summary>
        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray trace = this.GetInputAsArray();

            // Values come from the displayed spectrum, not from the stored array.
            ISpectrum spectrum = this.GetInputAsArray().GetDisplayedSpectrum();

            // sum up all values of the array
            double sum = 0;
            for (int i = 0; i < spectrum.Length; i++)
                sum += UnaryOperator.ScaleValueWithArrayScaling(spectrum.Value[i], trace);

            // stuff the value into the result container
            this.m_scalarResult = new PhysicalValue(sum, GetDisplayedYAxisUnit(input));
        }

        #endregion
    }
}
