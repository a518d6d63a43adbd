/*
 * Exception raised when a module fails to load. It carries a message and an optional inner
 * exception, and it can be rebuilt from serialized data through the protected constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Security.Permissions;

namespace CrtImplementationDetails
{
    [Serializable]
    class ModuleLoadException : Exception
    {
        /// <summary>
        /// Preset message text for the case where a second exception follows the primary failure.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        public ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
        public ModuleLoadException(string message) : base(message) { }
    }
}
