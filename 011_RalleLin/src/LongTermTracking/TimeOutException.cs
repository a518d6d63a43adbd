/*
 * Exception with the usual message, inner-exception and serialization constructors. LongTermTest
 * catches it from monitor updates to flag the duration limit and stop the test.
 */
using System;
using System.Runtime.Serialization;

namespace RalleLin.LongTermTracking
{
    [Serializable]
    public class TimeOutException : Exception
    {
        public TimeOutException()
        {
        }

        public TimeOutException(string message)
            : base(message)
        {
        }

        public TimeOutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TimeOutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
