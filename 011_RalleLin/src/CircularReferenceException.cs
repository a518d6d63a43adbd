using System;
using System.Runtime.Serialization;

namespace RalleLin
{
	/// <summary>
	///		Provides an exception detailing a problem with infinite recursion.
	/// </summary>
	[Serializable]
	public class CircularReferenceException : Exception
	{
		/// <summary>
		///		Instantiates a new instance of the <see cref="CircularReferenceException"/> class.
		/// </summary>
		public CircularReferenceException() { }
		#region Overrides of CircularReferenceException {...}
		/// <summary>
		///		Instantiates a new instance of the <see cref="CircularReferenceException"/> class with the given message.
		/// </summary>
		/// <param name="message">The message for the exception.</param>
		public CircularReferenceException(string message) : base(message) { }
		/// <summary>
		///		Instantiates a new instance of the <see cref="CircularReferenceException"/> class with the given message and inner exception.
		/// </summary>
		/// <param name="message">A message detailing the problem with the inner most inner exception.</param>
		/// <param name="innerException">The inner exception containing exception details..</param>
		public CircularReferenceException(string message, Exception innerException) : base(message, innerException) { }
		/// <summary>
		///		Used internally, instantiates a new instance of the <see cref="CircularReferenceException"/> class by restoring serialized 'objects'.
		/// </summary>
		/// <param name="info">The previously serialized object (probably from a process dump).</param>
		/// <param name="context">The context used to restore exception details. <see cref="StreamingContext"/></param>
		protected CircularReferenceException(SerializationInfo info, StreamingContext context) : base(info, context) { }
		#endregion
	}
}
