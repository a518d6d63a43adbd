/*
 * Reduces its single input to one scalar, its largest value, whether the input is a scalar, a
 * sampled function or an array trace. Only IsScalar reports true, so the result is a PhysicalValue
 * kept in m_scalarResult rather than a trace. The base class picks the DoMath variant from the
 * input's kind. Function and array results take the input's displayed y-axis unit.
 */
using System;
using DortaTo;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class MaxValue : UnaryOperator
    {
        public MaxValue()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "Max";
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
            // A scalar is its own maximum, so it passes through unchanged.
            PhysicalValue pvInput = (PhysicalValue)input.GetValue();
            m_scalarResult = pvInput;
        }

        protected override void DoMathWithFunctionInput()
        {
            MathFunction function = GetFunction(input);

            // Starting at Double.MinValue means any sampled value at or above it replaces the
            // start value.
            double maxValue = Double.MinValue;

            for (int i = 0; i < 10000; ++i)
            {
                // Takes 10000 evenly spaced samples with both ends included: i = 0 gives xMin and
                // i = 9999 gives xMax. For xMin 0 and xMax 9999 the step is 1.
                double x = function.xMin + i * (function.xMax - function.xMin) / 9999.0;
                double value = function.GetValueAt(x);
                maxValue = Math.Max(maxValue, value);
            }
            m_scalarResult = new PhysicalValue(maxValue, GetDisplayedYAxisUnit(input));
        }

        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray inputData = GetInputAsArray();
            ISpectrum inputSpectrum = inputData.GetDisplayedSpectrum();
            // The running maximum starts at the first raw value, so the spectrum must hold at
            // least one point.
            double maxValue = inputSpectrum.Value[0];
            for (int i = 1; i < inputSpectrum.Length; ++i)
            {
                maxValue = Math.Max(maxValue, inputSpectrum.Value[i]);
            }
            // The array scaling is applied once, to the raw maximum, rather than to every point.
            maxValue = ScaleValueWithArrayScaling(maxValue, GetInputAsArray());
            m_scalarResult = new PhysicalValue(maxValue, GetDisplayedYAxisUnit(input));
        }
    }
}
