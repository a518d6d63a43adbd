using DortaTo;

using RalleLin.Data;

namespace RalleLin.TraceMath
{
    /// <summary>
    /// Performs the PhaseCorrectInterferogram operation on a trace.
    /// </summary>
    public sealed class PhaseCorrectInterferogram : UnaryOperatorOnInterferogram, IArrayOutputOperation
    {
        public PhaseCorrectInterferogram()
        {
        }

        public float MinimumWavenumber { get; set; }

        public float MaximumWavenumber { get; set; }

        #region IOperation Members
        /// <summary>
        /// Gets the name of the operation.
        /// </summary>
        public override string Name
        {
            get { return "FormanPhaseCorrection"; }
        }

        /// <summary>
        /// Performs the math with trace data as input to the calculation.
        /// </summary>
        protected override void DoMathWithArrayInput()
        {
            SelteTia.SpectrumStruct outputSpectrum = GetOutputSpectrum();

            // The correction runs in place on the output spectrum, using the fixed parameter 32
            // and the wavenumber limits as set on this object. Both limits default to 0 if never
            // set.
            var resultFromLib = MathLib.PhaseCorrectInterferogram(outputSpectrum, 32, MinimumWavenumber, MaximumWavenumber);
            CheckResultForFailure(resultFromLib);
        }

        #endregion
    }
}
