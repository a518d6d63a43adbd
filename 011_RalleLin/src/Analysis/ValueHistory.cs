using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleLin.Analysis
{
    /// <summary>
    /// Stores a list/history of values and errors.
    /// </summary>
    public class ValueHistory
    {
        /// <summary>
        /// values is the list of values
        /// </summary>
        public LinkedList<Double> values;
        /// <summary>
        /// errors is the list of errors
        /// </summary>
        public LinkedList<Double> errors;

        /// <summary>
        /// Constructor
        /// </summary>
        public ValueHistory()
        {
            values = new LinkedList<double>();
            errors = new LinkedList<double>();
        }

        /// <summary>
        /// Adds the value and the error to the list and the error list respectively.
        /// </summary>
        /// <param name="newValue">Value to add</param>
        /// <param name="newError">Error associated to the value</param>
        public void AppendValue(Double newValue, Double newError)
        {
            values.AddLast(newValue);
            errors.AddLast(newError);
        }

        /// <summary>
        /// Deletes the values stored before the "last" N measurements. If a list is contains less than newNumberOfElements elements then it is left unchanged.
        /// </summary>
        /// <param name="newNumberOfElements">Number of elements of the list after the operation.</param>
        public void RebuildList(uint newNumberOfElements)
        {
            // The list is left unchanged when either list already holds newNumberOfElements or
            // fewer items.
            if (values.Count <= newNumberOfElements || errors.Count <= newNumberOfElements)
            {
                return;
            }

            LinkedList<Double> newValues = new LinkedList<double>();
            LinkedList<Double> newErrors = new LinkedList<double>();

            // The last N items are moved to the front of new lists, so the kept values stay in
            // their original order and the older ones are dropped.
            for (uint i = 0; i < newNumberOfElements; i++)
            {
                Double val = values.Last.Value;
                Double err = errors.Last.Value;
                newValues.AddFirst(val);
                newErrors.AddFirst(err);
                values.RemoveLast();
                errors.RemoveLast();
            }

            values = newValues;
            errors = newErrors;
        }

        /// <summary>
        /// Calculates the average of values
        /// </summary>
        /// <returns>Average of value</returns>
        public Double GetAverageValue()
        {
            return GetAverage(this.values);
        }

        /// <summary>
        /// Calculates the average of errors
        /// </summary>
        /// <returns>Average of the errors</returns>
        public Double GetAverageError()
        {
            return GetAverage(this.errors);
        }

        private static double GetAverage(LinkedList<Double> list)
        {
            // An empty or null list averages to 0, so "no data" cannot be told apart from a true
            // zero mean.
            if (list == null || list.Count == 0)
            {
                return 0.0;
            }
            double sum = 0.0, count = 0.0;
            foreach (Double val in list)
            {
                sum += val;
                count++;
            }
            return sum / count;
        }
    }

}
