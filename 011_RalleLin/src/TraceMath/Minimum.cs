/*
 * Base for minimum-hold operations, named MinHold. When AreComparable accepts the held output and
 * the new array trace, the two are combined through MathLib.MinSpectrum and the result is checked
 * for failure. Otherwise the new trace replaces the held output.
 */
using System;
using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public abstract class Minimum : Comparison
    {
        protected Minimum()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "MinHold";
            }
        }

        protected override void DoMath(TraceDataWithArray newData)
        {
            TraceDataWithArray temp = operationOutput.GetData() as TraceDataWithArray;
            if (AreComparable(temp, newData))
            {
                OperationResult result = MathLib.MinSpectrum(GetRawSpectrum(temp), GetRawSpectrum(newData));
                CheckResultForFailure(result);
            }
            else
            {
                CopyDataToOutput(newData);
            }
        }
    }
}
