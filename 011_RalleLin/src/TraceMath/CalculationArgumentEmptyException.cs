using System;
using System.Runtime.Serialization;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// An exception to handle problems while calculation, problems in the math operator, or in the argument to it, that occurs while running an trace math operator, and argument is empty.
	/// </summary>
	[Serializable]
	public class CalculationArgumentEmptyException : Exception
	{
        /// <returns> Constructor of CalculationArgumentEmptyException class, can be used to create new Exception object.</returns>
		public CalculationArgumentEmptyException() { }
        /// <param name="message">the error message from the user</param>
        /// <returns> Constructor of CalculationArgumentEmptyException class, can be used to create new Exception object.</returns>
		public CalculationArgumentEmptyException(string message) : base(message) { }
        /// <param name="message">the error message from the user</param>
        /// <param name="innerException">the error, that caused this exception</param>
        /// <returns> Constructor of CalculationArgumentEmptyException class, can be used to create new Exception object.</returns>
		public CalculationArgumentEmptyException(string message, Exception innerException) : base(message, innerException) { }
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The System.Runtime.Serialization.StreamingContext that contains contextual information about the source or destination.</param>
        /// <returns> Constructor of CalculationArgumentEmptyException class, can be used to create new Exception object.</returns>
		protected CalculationArgumentEmptyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
