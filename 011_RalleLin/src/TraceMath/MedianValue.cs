/*
 * Reduces its single input to one scalar, the median. A scalar passes through. An array trace is
 * copied with its offset and scale factor applied, then sorted, and the middle value or the mean
 * of the two middle values is taken. A function input has no median and throws
 * CalculationFailureException.
 */
using System;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
    public sealed class MedianValue : UnaryOperator
    {
        public MedianValue()
            : base()
        {
        }

        public override string Name
        {
            get
            {
                return "Median";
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
            m_scalarResult = (PhysicalValue)input.GetValue();
        }

        protected override void DoMathWithFunctionInput()
        {
            // The result is set to NaN without a unit before the throw, so m_scalarResult holds no
            // earlier value.
            m_scalarResult = new PhysicalValue(Double.NaN, new NoUnit());
            throw new CalculationFailureException("Cannot calculate the median of a mathematical function.");
        }

        protected override void DoMathWithArrayInput()
        {
            TraceDataWithArray inputData = GetInputAsArray();
            var displayedSpectrum = inputData.GetDisplayedSpectrum();
            // Sorting a scaled copy leaves the displayed spectrum's own values untouched.
            double[] valuesSorted = CopySpectralData(displayedSpectrum, inputData.Offset, inputData.ScaleFactor);
            Array.Sort(valuesSorted);
            // An even count averages the two middle entries: for 1, 2, 3, 4 the index is 2, giving
            // 0.5 * (3 + 2) = 2.5. For an odd count such as 1, 2, 3 the middle index is 1, giving
            // 2.
            if (valuesSorted.Length % 2 == 0)
            {
                int index = (valuesSorted.Length / 2);
                m_scalarResult = new PhysicalValue(0.5 * (valuesSorted[index] + valuesSorted[index - 1]), GetDisplayedYAxisUnit(input));
            }
            else
            {
                m_scalarResult = new PhysicalValue(valuesSorted[valuesSorted.Length / 2], GetDisplayedYAxisUnit(input));
            }
        }

        private static double[] CopySpectralData(ISpectrum spectrum, double offset, double scaleFactor)
        {
            double[] data = new double[spectrum.Length];
            var rawData = spectrum.Value;
            for (uint i = 0; i < spectrum.Length; ++i)
            {
                // The offset is subtracted first and the result is then scaled; raw 10, offset 2
                // and factor 0.5 give 4.
                data[i] = (rawData[(int)i] - offset) * scaleFactor;
            }
            return data;
        }
    }
}
