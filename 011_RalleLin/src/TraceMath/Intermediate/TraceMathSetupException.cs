using System;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;

namespace RalleLin.TraceMath.Intermediate
{
    /// <summary>
    /// Thrown to signify an error with the inputs for creating a trace math expression.
    /// </summary>
    [Serializable]
    class TraceMathSetupException : Exception
    {
        public TraceMathSetupException()
        {
            // FailingOperation stays null unless the operator overload is used.
            this.FailingOperation = null;
        }

        public TraceMathSetupException(string message)
            : base(message)
        {
            this.FailingOperation = null;
        }

        public TraceMathSetupException(string str, Exception innerException)
            : base(str, innerException)
        {
            this.FailingOperation = null;
        }

        public TraceMathSetupException(string message, IntermediateOperator failingOperation)
            : base(message)
        {
            this.FailingOperation = failingOperation;
        }

        /// <summary>
        /// Serialization constructor; FailingOperation is not stored or restored, so it is null
        /// after deserialization.
        /// </summary>
        protected TraceMathSetupException(System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }


        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }


        /// <summary>
        /// The operator which failed to provide an operation. Can be null.
        /// </summary>
        public IntermediateOperator FailingOperation { get; set; }

        /// <summary>
        /// The exception message, with the operator name added.
        /// </summary>
        public override string Message
        {
            get
            {
                // GetOperationMessage always returns an empty string, so Message currently equals
                // the base message.
                return base.Message + GetOperationMessage();
            }
        }

        private static string GetOperationMessage()
        {
            return string.Empty;
        }
    }
}
