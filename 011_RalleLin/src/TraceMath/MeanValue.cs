/*
 * Reduces its single input to one scalar, the arithmetic mean, whether the input is a scalar, a
 * sampled function or an array trace. Only IsScalar is true, so the result goes to m_scalarResult
 * with the input's displayed y-axis unit. Function and array inputs feed their values one at a
 * time into IncrementalMeanAndVariance, and only the mean is read back.
 */
using DortaTo;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class MeanValue : UnaryOperator
    {
        public MeanValue()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "Mean";
            }
        }

        #region IOperation Members

        public override bool IsFunction
        {
            get
            {
                return false;
            }
        }

        public override bool IsSpectrum
        {
            get
            {
                return false;
            }
        }

        public override bool IsInterferogram
        {
            get
            {
                return false;
            }
        }

        public override bool IsRawSpectrum
        {
            get
            {
                return false;
            }
        }

        public override bool IsRawInterferogram
        {
            get
            {
                return false;
            }
        }

        public override bool IsScalar
        {
            get
            {
                return true;
            }
        }

        #endregion

        protected override void DoMathWithScalarInput()
        {
            // A scalar is its own mean.
            m_scalarResult = (PhysicalValue)input.GetValue();
        }

        protected override void DoMathWithFunctionInput()
        {
            MathFunction function = GetFunction(input);

            IncrementalMeanAndVariance meanAndVariance = new IncrementalMeanAndVariance();

            for (int i = 0; i < 10000; ++i)
            {
                // Takes 10000 evenly spaced samples from xMin to xMax, both ends included; xMin 0
                // and xMax 9999 give x = 0, 1, ..., 9999. The mean is over these samples, not an
                // integral.
                double x = function.xMin + i * (function.xMax - function.xMin) / 9999.0;
                double value = function.GetValueAt(x);
                meanAndVariance.UpdateMeanAndVariance(value);
            }
            m_scalarResult = new PhysicalValue(meanAndVariance.GetMean(), GetDisplayedYAxisUnit(input));
        }

        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray inputData = GetInputAsArray();
            ISpectrum inputSpectrum = inputData.GetDisplayedSpectrum();
            IncrementalMeanAndVariance meanAndVariance = new IncrementalMeanAndVariance();
            for (int i = 0; i < inputSpectrum.Length; ++i)
            {
                // Unlike MaxValue and MinValue, every point is scaled before it is added, so the
                // result is the mean of the scaled values.
                double value = ScaleValueWithArrayScaling(inputSpectrum.Value[i], inputData);
                meanAndVariance.UpdateMeanAndVariance(value);
            }
            m_scalarResult = new PhysicalValue(meanAndVariance.GetMean(), GetDisplayedYAxisUnit(input));
        }
    }
}
