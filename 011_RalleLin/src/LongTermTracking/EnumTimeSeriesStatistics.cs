/*
 * Counts how often each member of an enum type occurs in a series, and reports the per-member
 * counts and the total.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace RalleLin.LongTermTracking
{
    sealed class EnumTimeSeriesStatistics : TimeSeriesStatistics
    {
        uint numberOfUpdates;
        private Type dataType;
        /// <summary>
        /// Keyed by the enum's integer value and filled with zero for every defined member, so
        /// ToString also lists members that never occurred.
        /// </summary>
        private Dictionary<int, uint> counter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataType">The Enum Type has to be set before we know the numeric values.</param>
        public EnumTimeSeriesStatistics(Type dataType) : base()
        {
            if (null == dataType) { throw new ArgumentNullException("dataType", "A data type must be provided when creating a Enum time series statistics."); }
            if (!dataType.IsEnum) { throw new ArgumentException("The data type must be an Enum in an Enum time series statistics.", "dataType"); }

            numberOfUpdates = 0;
            this.dataType = dataType;

            counter = new Dictionary<int, uint>();
            foreach(int val in Enum.GetValues(dataType))
            {
                counter.Add(val, 0);
            }
        }

        public Type Type { get { return dataType; } }

        public override uint NumberOfUpdates
        {
            get
            {
                return numberOfUpdates;
            }
        }


        /// <summary>
        /// The double is truncated to int to find the member; e.g. 2.0 adds to the member with
        /// value 2. A value with no matching key makes the dictionary indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public override void AddValue(double newValue)
        {
            numberOfUpdates += 1;
            int index = (int)newValue;
            counter[index] = counter[index] + 1;

        }

        /// <summary>
        /// Writes one line per member as name and count, then a final total line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            foreach(KeyValuePair<int, uint> kvp in counter)
            {
                string name = Enum.GetName(dataType, kvp.Key);
                sb.Append(name + ": " + FormatIntegerValue(kvp.Value) + "\n");
            }
            sb.Append("Total Number: " + FormatIntegerValue(numberOfUpdates));

            return sb.ToString();
        }

    }
        
}
