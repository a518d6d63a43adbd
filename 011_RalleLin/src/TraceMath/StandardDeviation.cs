/*
 * Computes the standard deviation of a trace as one scalar in the input's displayed y unit. A
 * scalar has no spread and yields 0. A function is sampled at 10000 evenly spaced x values from
 * xMin to xMax, and an array contributes each displayed value after array scaling. All samples
 * pass through an IncrementalMeanAndVariance estimator, and the result is the square root of its
 * variance.
 */
using System;

using SelteTia;

using RalleLin.Data;

using DortaTo;

namespace RalleLin.TraceMath
{
    public sealed class StandardDeviation : UnaryOperator
    {
        public StandardDeviation()
            : base()
        {
        }

        public override string Name { get { return "Stdev"; } }

        public override bool IsFunction { get { return false; } }

        public override bool IsSpectrum { get { return false; } }

        public override bool IsInterferogram { get { return false; } }

        public override bool IsRawSpectrum { get { return false; } }

        public override bool IsRawInterferogram { get { return false; } }

        public override bool IsScalar { get { return true; } }

        protected override void DoMathWithScalarInput()
        {
            m_scalarResult = new PhysicalValue(0.0, Operation.GetDisplayedYAxisUnit(input));
        }

        protected override void DoMathWithFunctionInput()
        {
            MathFunction mathFunction = Operation.GetFunction(input);
            IncrementalMeanAndVariance estimator = new IncrementalMeanAndVariance();

            const int numSamples = 10000;

            for (int i = 0; i != numSamples; ++i)
            {
                //Iterate in order to avoid rounding out below x range
                double x = ((mathFunction.xMax - mathFunction.xMin) * i)/(double)(numSamples-1) + mathFunction.xMin;
                double currentValue = mathFunction.GetValueAt(x);
                estimator.UpdateMeanAndVariance(currentValue);
            }

            m_scalarResult = new PhysicalValue(Math.Sqrt(estimator.GetVariance()), Operation.GetDisplayedYAxisUnit(input));
        }

        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray thisTrace = GetInputAsArray();
            // The displayed spectrum is used, and each value goes through
            // ScaleValueWithArrayScaling before it reaches the estimator.
            ISpectrum spectrum = thisTrace.GetDisplayedSpectrum();
            IncrementalMeanAndVariance estimator = new IncrementalMeanAndVariance();
            
            for(int i = 0; i != spectrum.Length; ++i)
            {
                double currentValue = UnaryOperator.ScaleValueWithArrayScaling(spectrum.Value[i], thisTrace);
                estimator.UpdateMeanAndVariance(currentValue);
            }

            m_scalarResult = new PhysicalValue(Math.Sqrt(estimator.GetVariance()), Operation.GetDisplayedYAxisUnit(input)); 
        }
    }
}
