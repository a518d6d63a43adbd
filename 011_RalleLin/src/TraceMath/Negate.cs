/*
 * Negates its single input. A scalar uses the unary minus of PhysicalValue, a function is wrapped
 * in a multiplication by -1, and an array trace has its output spectrum multiplied by -1 through
 * MathLib. The text forms put a minus sign in front of the input's own text.
 */
using DortaTo;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class Negate : UnaryOperator
    {
        public Negate()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "Negation";
            }
        }

        public override string ParsableString()
        {
            return "-" + input.ParsableString();
        }

        public override string CompactDescription()
        {
            return string.Format("-{0:S}", ArgumentAsCompactString(input));
        }

        public override string FullDescription()
        {
            return string.Format("-{0:S}", ArgumentAsOperationString(input));
        }

        public override int Precedence()
        {
            return 2;
        }

        protected override void DoMathWithScalarInput()
        {
            m_scalarResult = -((PhysicalValue)input.GetValue());
        }

        protected override void DoMathWithFunctionInput()
        {
            // The output function is prepared first and then replaced by -1 times its displayed
            // function.
            TraceDataFunction function = PrepareOutputFunction();
            function.SetFunction(new DortaTo.Multiplication(new Scalar(-1.0), function.GetDisplayedFunction()));
        }

        protected override void DoMathWithArrayInput()
        {
            // The output spectrum is changed directly, and the MathLib result is checked for
            // failure.
            OperationResult result = MathLib.MultiplyScalar(GetOutputSpectrum(), -1.0f);
            CheckResultForFailure(result);
        }
    }
}
