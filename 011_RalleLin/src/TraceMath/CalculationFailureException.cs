using System;
using System.Runtime.Serialization;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// An exception to handle problems while calculation, problems in the math operator, or in the argument to it.
	/// </summary>
    [Serializable]
	public class CalculationFailureException : Exception
	{
        /// <returns> Constructor of CalculationFailureException class, can be used to create new Exception object.</returns>
		public CalculationFailureException() { }
        /// <param name="message">the error message from the user</param>
        /// <returns> Constructor of CalculationFailureException class, can be used to create new Exception object.</returns>
		public CalculationFailureException(string message) : base(message) { }
        /// <param name="message">the error message from the user</param>
        /// <param name="innerException">the error, that caused this exception</param>
        /// <returns> Constructor of CalculationFailureException class, can be used to create new Exception object.</returns>
		public CalculationFailureException(string message, Exception innerException) : base(message, innerException) { }
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        /// <returns> Constructor of CalculationFailureException class, can be used to create new Exception object.</returns>
		protected CalculationFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
