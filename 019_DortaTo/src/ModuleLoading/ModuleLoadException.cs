/*
 * Defines the exceptions raised when a C++ module fails to load. ModuleLoadException is a plain
 * serializable exception. ModuleLoadExceptionHandlerException adds a second, nested exception for
 * a failure that occurs while the first is being handled, and it keeps both the primary inner
 * exception and the nested one. The nested exception survives serialization under the key
 * NestedException: GetObjectData writes it and the serialization constructor reads it back, so
 * both must keep the same key and type.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using JetBrains.Annotations;

namespace ModuleLoading
{
    // ReSharper disable once InheritdocConsiderUsage
    [Serializable]
    internal class ModuleLoadException : Exception
    {
        /// <summary>
        /// Shared text describing a nested failure; the trailing newline makes any following text
        /// start on its own line.
        /// </summary>
        public const String Nested =
            "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
        
        /// <inheritdoc />
        protected ModuleLoadException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }

        public ModuleLoadException(
            String message,
            Exception innerException)
            : base(message, innerException)
        {

        }

        public ModuleLoadException(String message)
            : base(message)
        {

        }
    }

    [PublicAPI]
    // ReSharper disable once InheritdocConsiderUsage
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// Format slots: {0} is the exception type, {1} the message, {2} the primary (inner)
        /// exception text and {3} the nested exception text, and each section is framed by start
        /// and end markers.
        /// </summary>
        private const String formatString =
            "\n{0}: {1}" +
            "\n--- Start of primary exception ---\n{2}" +
            "\n--- End of primary exception ---" +
            "\n\n--- Start of nested exception ---\n{3}" +
            "\n--- End of nested exception ---\n";
        private Exception m_nestedException;
        
        /// <inheritdoc />
        protected ModuleLoadExceptionHandlerException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
            var type = typeof(Exception);
            var key = "NestedException";
            // Reads back the entry that GetObjectData stored under the same key;
            // SerializationInfo.GetValue throws if the entry is absent.
            NestedException = (Exception) info.GetValue(key, type);
            GC.KeepAlive(this);
            return;
        }

        /// <summary>
        /// innerException is the primary failure, handed to the base class; nestedException is the
        /// later failure that occurred while handling it.
        /// </summary>
        public ModuleLoadExceptionHandlerException(
            String message,
            Exception innerException,
            Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get => m_nestedException;
            set => m_nestedException = value;
        }
        public override String ToString()
        {
            String innerExceptionDetails, nestedExceptionDetails;
            
            // Construct the inner exception details.
            if (InnerException != null)
            {
                innerExceptionDetails =
                    InnerException.ToString();
            }
            else
            {
                innerExceptionDetails = String.Empty;
            }

            // Construct the nested exception details.
            if (NestedException != null)
            {
                nestedExceptionDetails = NestedException.ToString();
            }
            else
            {
                nestedExceptionDetails = String.Empty;
            }

            // Null parts become empty strings, so a missing inner or nested exception leaves an
            // empty section between its markers.
            var args = new Object[]
            {
                GetType(),
                (Message != null) ? Message : String.Empty,
                (innerExceptionDetails != null) ? innerExceptionDetails : String.Empty,
                (nestedExceptionDetails != null)
                    ? nestedExceptionDetails
                    : string.Empty
            };

            var result = String.Format(formatString, args);
            GC.KeepAlive(this);
            return result;
        }
        
        /// <inheritdoc />
        [SecurityCritical]
        public override void GetObjectData(
            SerializationInfo info,
            StreamingContext context)
        {
            // The base call stores the standard Exception fields first; the nested exception is
            // then added as type Exception so that the serialization constructor can read it back
            // with the same type.
            base.GetObjectData(info, context);
            var type = typeof(Exception);
            var nested = NestedException;
            info.AddValue("NestedException", nested, type);
            GC.KeepAlive(this);
            return;
        }
    }
}
