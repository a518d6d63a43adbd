/*
 * Decides which values of a series to keep. ShouldAdd rejects infinities (on by default), NaN (off
 * by default) and any value that fulfils one of the constraints. ApplyFilter keeps the accepted
 * values in their original order.
 */
using System;
using System.Collections.Generic;

namespace RalleLin.LongTermTracking
{
    public class TimeSeriesFilter
    {
        /// <summary>
        /// Each constraint describes values to exclude, not values to keep.
        /// </summary>
        public LinkedList<FilterConstraint> Constraints;

        public TimeSeriesFilter()
        {
            RemoveInfinites = true;
            RemoveNaN = false;
            Constraints = new LinkedList<FilterConstraint>();

        }

        public bool RemoveNaN { get; set; }

        public bool RemoveInfinites { get; set; }

        public bool ShouldAdd(double value)
        {
            if (RemoveInfinites && Double.IsInfinity(value))
            {
                return false;
            }

            if (RemoveNaN && Double.IsNaN(value))
            {
                return false;
            }

            foreach (FilterConstraint constraint in Constraints)
            {
                if (constraint.IsFulfilledBy(value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A null sequence yields an empty list. Example: a default filter turns [1, +∞, NaN, 2]
        /// into [1, NaN, 2].
        /// </summary>
        public List<double> ApplyFilter(IEnumerable<double> data)
        {
            List<double> result = new List<double>();
            if (data == null)
            {
                return result;
            }
            foreach (double value in data)
            {
                if (ShouldAdd(value))
                {
                    result.Add(value);
                }
            }

            return result;
        }
    }
}
