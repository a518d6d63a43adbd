/*
 * A minimum hold fed by another trace operation. When no output exists yet, the input data is
 * first copied to the output. The output settings are then refreshed, and the input array goes to
 * the inherited Minimum comparison.
 */
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class MinimumOfTraces : Minimum
    {
        public MinimumOfTraces()
            : base()
        {
        }

        public override string FullDescription()
        {
            {
                return string.Format("min hold of " + input.FullDescription());
            }
        }

        protected override void DoMathWithArrayInput()
        {
            if (operationOutput == null)
            {
                input.Settings = Settings;
                CopyDataToOutput(input.GetData());
            }
            operationOutput.Settings = Settings;

            DoMath(input.GetData() as TraceDataWithArray);
        }
    }
}
