/*
 * Declares a non-public exception that only forwards an optional message and inner exception to
 * Exception, adding no state of its own.
 */
using System;

namespace Thorlabs.SharedUtils.ErrorHandle
{
    class CustomException:Exception
    {
        public CustomException() { }
        public CustomException(string message)
            : base(message) { }
        public CustomException(string message, Exception inner)
            : base(message, inner) { }
    }
}
