using System.Diagnostics.Contracts;

namespace RalleLin.TraceMath.Intermediate
{
    /// <summary>
    /// Represents a parsed trace math expression
    /// </summary>
    public class TraceMathIntermediateExpression
    {
        /// <summary>
        /// A trace math expression which represents an expression that has been
        /// parsed by the TraceMathParser.
        /// </summary>
        internal IExpression expression;

        /// <summary>
        /// Clean, null expression.
        /// </summary>
        public TraceMathIntermediateExpression()
        {
            // A default instance holds no expression; users must check for null before evaluating.
            this.expression = null;
        }

        /// <summary>
        /// A trace math expression which represents an expression that has been
        /// parsed by the TraceMathParser.
        /// </summary>
        internal TraceMathIntermediateExpression(IExpression expression)
        {
            // Only code inside the assembly can wrap a parsed expression, keeping IExpression
            // internal.
            this.expression = expression;
        }
    }
}
