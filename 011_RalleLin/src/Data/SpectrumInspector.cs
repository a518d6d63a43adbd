/*
 * Reads an ISpectrum's Value list to find the index of the largest value and to sum values, either
 * over the whole list or over an index range. The spectrum is held by reference and is only read,
 * never written.
 */
using System;
using System.Linq;

namespace RalleLin.Data
{
    sealed class SpectrumInspector : ISpectrumInspector
    {
        private ISpectrum _data;
        
        public SpectrumInspector(ISpectrum data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "The passed to a spectrum inspector cannot be null. ");
            }
            _data = data;
        }

        /// <summary>
        /// For an empty spectrum this is -1.
        /// </summary>
        private int LastSpectrumIndex { get { return (int)_data.Length - 1; } }       

        public int IndexOfHighestValue()
        {
            return IndexOfHighestValue(new ValueRange(0, LastSpectrumIndex));
        }

        /// <summary>
        /// Scans from low to high inclusive, starting from the value at low. The strict &gt; keeps
        /// the first of equal maxima, so for the values 1, 5, 5, 2 the result is 1. Range limits
        /// are truncated to int.
        /// </summary>
        public int IndexOfHighestValue(ValueRange indexRange)
        {
            int low = (int)indexRange.Min, high = (int)indexRange.Max;

			int indexOfHighest = low;
			var tmpValue = _data.Value;
			float highestValue = tmpValue[low];			
			
			for (int index = low + 1; index <= high; ++index)
			{
				if (tmpValue[index] > highestValue)
				{
					indexOfHighest = index;
					highestValue = tmpValue[index];				
				}
			}
			return indexOfHighest;
        }

        public double SumOfValues(int lowIndex, int highIndex)
        {
            // Both ends are inclusive, and low must be strictly below high, so a one-point range
            // such as (3, 3) is rejected. This method does not check indexes beyond the end of the
            // list.
            if (lowIndex < 0 || highIndex < 0)
            {
                throw new IndexOutOfRangeException(string.Format("The indexes to SumOfValues must be positive, but was: {0:D} and {1:D}.", lowIndex, highIndex));
            }
            else if (lowIndex >= highIndex)
            {
                throw new ArgumentException("The low index must be lower than the high index", "lowIndex");
            }

            // The total is accumulated in double, so many float values add up with more precision
            // than a float total would keep.
            double sum = 0;
            var tmpValue = _data.Value;

            for (int i = lowIndex; i <= highIndex; i++)
            {
                sum = sum + tmpValue[i];
            }

            return sum;
        }

        public double SumOfValues()
        {
			// Sums every element of Value with the float overload of Enumerable.Sum, so the result
			// is a float widened to double; the ranged overload adds into a double instead.
			return Enumerable.Sum(_data.Value);
        }
    }
}
