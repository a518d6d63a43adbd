/*
 * Holds one comparison of a queried value against a fixed threshold.
 */
using System;

namespace RalleLin.LongTermTracking
{
    public class FilterConstraint
    {
        public FilterConstraint(ConstraintComparison comparison, double value)
        {
            Value = value;
            ValueComparison = comparison;
        }

        public double Value{ get; set;}
        public ConstraintComparison ValueComparison{ get; set;}

        /// <summary>
        /// EqualTo uses float.Epsilon as its tolerance, so in practice only identical values match;
        /// e.g. 2.0 against 2.0 is true and 2.0000001 is false. An unrecognised comparison returns
        /// false.
        /// </summary>
        public bool IsFulfilledBy(double queriedValue)
        {
            if (ValueComparison == ConstraintComparison.EqualTo)
            {
                return (Math.Abs(queriedValue - Value) < float.Epsilon);
            }
            else if(ValueComparison == ConstraintComparison.LessThan)
            {
                return queriedValue < Value;
            }
            else if(ValueComparison == ConstraintComparison.GreaterThan)
            {
                return queriedValue > Value;
            }
            return false;
        }
    }

}
