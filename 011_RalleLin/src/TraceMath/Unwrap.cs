/*
 * Unwraps phase traces. After the inherited checks it requires a y axis in degrees or radians,
 * then lets the math library unwrap the output spectrum, a fresh copy of the input. It fails when
 * the library reports failure.
 */
namespace RalleLin.TraceMath
{
    public sealed class Unwrap : UnaryOperatorOnISpectrum
    {
        public Unwrap() : base() { }

        public override string Name
        {
            get { return "Unwrap"; }
        }

        protected override void CheckParameters()
        {
            base.CheckParameters();
            ITraceData traceData = input.GetData();
            if (traceData.GetYAxisUnit() != Unit.degrees && traceData.GetYAxisUnit() != Unit.radians)
            {
                throw new CalculationFailureException("Cannot unwrap a trace which is not in radians nor degrees.");
            }
        }

        protected override void DoMathWithArrayInput() 
        {
            SelteTia.SpectrumStruct spectrum = GetOutputSpectrum();
            SelteTia.OperationResult result = MathLib.UnwrapSpectrum(spectrum);
            CheckResultForFailure(result);
        }
    }
}
