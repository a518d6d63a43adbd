using System;

namespace RalleLin.TraceMath.Intermediate
{
    /// <summary>
    /// String Parameters are used to show the configuration of trace math expressions.
    /// They are never evaluated.
    /// </summary>
    internal sealed class StringParameter : IExpression
    {
        /// <summary>
        /// Value to be printed in ToString().
        /// </summary>
        private string value;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">The string value for this expression.</param>
        public StringParameter(string value)
        {
            // The value is stored as given, including null, and returned unchanged by ToString and
            // GetValue.
            this.value = value;
        }

        /// <summary>
        /// Show a string in an expression.
        /// </summary>
        public override string ToString()
        {
            return value;
        }

        /// <summary>
        /// Get the string value for this expression.
        /// </summary>
        public string GetValue()
        {
            return value;
        }

        /// <summary>
        /// A string parameter is never a scalar, so operators expecting scalars reject it.
        /// </summary>
        public bool IsScalar
        {
            get { return false; }
        }
    }
}
