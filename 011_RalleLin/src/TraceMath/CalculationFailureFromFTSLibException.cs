using System;
using System.Runtime.Serialization;
using SelteTia;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// An exception to handle problems while calculation due to exception from the FTS Library.
	/// </summary>
    [Serializable]
	internal class CalculationFailureFromFTSLibException : CalculationFailureException
	{
        /// <param name="result">the operation Result that caused this exception</param>
        /// <returns> Constructor of CalculationFailureFromFTSLibException class, can be used to create new Exception object.</returns>
		public CalculationFailureFromFTSLibException(OperationResult result) { Result = result; }
        /// <param name="message">the error message from the user</param>
        /// <param name="result">the operation Result that caused this exception</param>
        /// <returns> Constructor of CalculationFailureFromFTSLibException class, can be used to create new Exception object.</returns>
		public CalculationFailureFromFTSLibException(string message, OperationResult result) : base(message) { Result = result; }
        /// <param name="message">the error message from the user</param>
        /// <param name="innerException">the error, that caused this exception</param>
        /// <param name="result">the operation Result that caused this exception</param>
        /// <returns> Constructor of CalculationFailureFromFTSLibException class, can be used to create new Exception object.</returns>
		public CalculationFailureFromFTSLibException(string message, Exception innerException, OperationResult result) : base(message, innerException) { Result = result; }

        /// <summary>
        /// Holds the return code that is written out with the exception when it is serialized.
        /// </summary>
        public OperationResult Result { get; set; }

		/// <summary>
		/// Implements the exception part of the iserializable implementation.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The return code is stored under the key FTSLibErrorCode, which the deserialization
			// constructor reads back; both sides must use the same key.
			info.AddValue("FTSLibErrorCode", Result.ReturnCode, typeof(int));
			base.GetObjectData(info, context);
		}

        /// <returns> Constructor of CalculationFailureFromFTSLibException class, used to deserialize CalculationFailureFromFTSLibException object and its field belong to a stream.</returns>
		protected CalculationFailureFromFTSLibException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Only the return code survives serialization; the rest of the result is rebuilt from
			// that code.
			OperationResult result = new OperationResult(info.GetInt32("FTSLibErrorCode"));
			Result = result;
		}
	}
}
