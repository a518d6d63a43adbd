/*
 * Operator that copies its input trace into the output trace unchanged, and describes itself as
 * "=" followed by the input's description.
 */
namespace RalleLin.TraceMath
{
    public sealed class Copy : UnaryOperator
    {
        public bool KeepStrings;

        public Copy(bool keepStrings)
        {
            this.KeepStrings = keepStrings;
        }

        public override string Name
        {
            get
            {
                return "Copy";
            }
        }

        public override string CompactDescription()
        {
            return this.FullDescription();
        }

        public override string FullDescription()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "={0:S}", this.input.FullDescription());
        }

        /// <summary>
        /// Parsing yields the input's own expression, so a copy is written out as the input itself.
        /// </summary>
        public override string ParsableString()
        {
            return this.input.ParsableString();
        }

        protected override void DoMathWithScalarInput()
        { }

        protected override void DoMathWithFunctionInput()
        {
            // Function and array inputs are copied the same way, through the output's
            // CopyDataFromTrace.
            this.operationOutput.CopyDataFromTrace(this.input.GetData());
        }

        protected override void DoMathWithArrayInput()
        {
            this.operationOutput.CopyDataFromTrace(this.input.GetData());
        }
    }
}
