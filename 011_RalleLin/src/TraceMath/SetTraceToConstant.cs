/*
 * Replaces a trace's values with one constant. A scalar input keeps its unit but takes
 * ConstantValue, and any other input has every point of its output array overwritten.
 */
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class SetTraceToConstant : UnaryOperatorOnISpectrum
    {
        public SetTraceToConstant(double scalarValue)
            : base()
        {
            this.ConstantValue = scalarValue;
        }

        public override string Name { get { return "Set Trace To Constant"; } }

        public override string ParsableString()
        {
            // The round-trip format with invariant culture gives text that parses back to the same
            // double in any locale.
            return this.ConstantValue.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }

        public double ConstantValue { get; set; }

        public override bool IsFunction { get { return false; } }

        public override bool IsScalar { get { return false; } }

        protected override void CheckParameters()
        {
            base.CheckParameters();
        }

        protected override void DoMath()
        {
            // Only scalar input takes the scalar branch, and every other input goes to the array
            // branch.
            if (this.input.IsScalar)
            {
                this.DoMathWithScalarInput();
            }
            else
            {
                this.DoMathWithArrayInput();
            }
        }

        protected override void DoMathWithScalarInput()
        {
            m_scalarResult = new PhysicalValue(this.ConstantValue, ((PhysicalValue)this.input.GetValue()).unit);
        }

        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray output = this.GetOutputArray();
            ISpectrum spectrum = this.GetSpectrum(output);

            for (int index = 0; index < spectrum.Length; ++index)
            {
                // The double is narrowed to float, so any precision beyond single precision is
                // lost.
                spectrum.Value[index] = (float) this.ConstantValue;
            }

            // The y limits are recomputed after the overwrite, because every point now holds the
            // same value.
            spectrum.UpdateYLimits();
        }
    }    
}
