using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalleLin.TraceMath.Intermediate
{
    /// <summary>
    /// An operator node; its arguments are kept in source order.
    /// </summary>
    internal sealed class CompositeExpression : IExpression
    {
        /// <summary>
        /// List of arguments
        /// </summary>
        private List<IExpression> arguments;
        public IList<IExpression> Arguments
        {
            get
            {
                return arguments;
            }
        }

        /// <summary>
        /// All elements of the expression that are not constant values (parameters)
        /// are represented by a IntermediateOperator object
        /// </summary>
        public IntermediateOperator operation;

        /// <summary>
        /// Some operators always return a scalar value (eg. stdev, mean, median), 
        /// some always return an array (write, ave)
        /// depending on the arguments some are "scalar" if the argument is a scalar, things like "min" and "max"
        /// </summary>

        private static bool HasAlwaysScalarResult(IntermediateOperator op)
        {
            return 
                op.GetType() == typeof(IntermediateMinValue) ||
                op.GetType() == typeof(IntermediateMaxValue) || 
                op.GetType() == typeof(IntermediateMeanValue) ||
                op.GetType() == typeof(IntermediateMedian) || 
                op.GetType() == typeof(IntermediateStdev) ||
                op.GetType() == typeof(IntermediateSum)||
                op.GetType() == typeof(IntermediateLength);
        }

        private static bool HasAlwaysArrayResult(IntermediateOperator op)
        {
            return 
                op.GetType() == typeof(IntermediateAverageTrace) || 
                op.GetType() == typeof(IntermediateWrite);
        }

        public CompositeExpression()
        {
            arguments = new List<IExpression>();
        }

        public void AddArgument(IExpression newArgument)
        {
            arguments.Add(newArgument);
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(50);

            stringBuilder.Append(operation.ToString());
            stringBuilder.Append("(");
            stringBuilder.Append(string.Join(", ", arguments));
            stringBuilder.Append(")");

            return stringBuilder.ToString();
        }

        public bool IsScalar
        {
            get
            {
                if (CompositeExpression.HasAlwaysScalarResult(operation))
                {
                    return true;
                }
                if (CompositeExpression.HasAlwaysArrayResult(operation))
                {
                    return false;
                }

                // An operator that has no arguments is treated as a trace.
                if (arguments.Count == 0)
                {
                    return false;
                }
                // ret starts true and is ANDed, so the result is scalar only if all arguments are.
                bool ret = true;
                foreach (var argument in arguments)
                {
                    ret = ret && argument.IsScalar;
                }
                return ret;
            }
        }
    }

}
