/*
 * A maximum hold fed by another trace operation. The first run copies the input into the output as
 * the starting hold. Later runs pass each new input array to the inherited Maximum comparison.
 */
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class MaximumOfTraces : Maximum
    {
        public MaximumOfTraces()
            : base()
        {
        }

        public override string FullDescription()
        {
            {
                return string.Format("max hold of " + input.FullDescription());
            }
        }

        protected override void DoMathWithArrayInput()
        {
            // No output yet, so the input data becomes the starting hold.
            if (operationOutput == null)
            {
                input.Settings = Settings;
                CopyDataToOutput(input.GetData());
                return;
            }

            operationOutput.Settings = Settings;

            DoMath(input.GetData() as TraceDataWithArray);
        }
    }
}
