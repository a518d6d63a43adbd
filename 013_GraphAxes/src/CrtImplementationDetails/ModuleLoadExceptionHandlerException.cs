/*
 * Extends the module-load exception with a second, nested exception that came up after the primary
 * one. The constructor stores the nested exception through the NestedException property.
 * GetObjectData writes it under the key "NestedException", and the serialization constructor reads
 * it back under that same key. ToString puts the type, the message, the primary (inner) exception
 * and the nested exception into one block of text.
 */
using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
namespace CrtImplementationDetails
{
    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        Exception m_NestedException;

        /// <summary>
        /// Placeholders: {0} is the runtime type, {1} the message, {2} the inner exception's text
        /// and {3} the nested exception's text.
        /// </summary>
        const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key must match the one written in GetObjectData, or deserialization throws.
            m_NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
            GC.KeepAlive(this);
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get
            {
                return m_NestedException;
            }
            set
            {
                m_NestedException = value;
            }
        }

        public override string ToString()
        {
            string nested;
            string inner;
            // A missing inner or nested exception gives an empty section between its markers, not
            // the word "null".
            if (this.InnerException != null)
                inner = this.InnerException.ToString();
            else
                inner = string.Empty;
            if (this.NestedException != null)
                nested = this.NestedException.ToString();
            else
                nested = string.Empty;
            object[] args = new object[4];
            string text;
            Type type = this.GetType();
            args[0] = type;
            if (this.Message != null)
                text = this.Message;
            else
                text = string.Empty;
            args[1] = text;
            if (inner != null)
                text = inner;
            else
                text = string.Empty;
            args[2] = text;
            if (nested != null)
                text = nested;
            else
                text = string.Empty;
            args[3] = text;
            // For example, with no nested exception the text still contains both nested markers,
            // with an empty line between them.
            string result = string.Format(formatString, args);
            GC.KeepAlive(this);
            return result;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base class writes the standard Exception fields first; the nested exception is
            // then added beside them.
            base.GetObjectData(info, context);
            Exception innerException = m_NestedException;
            info.AddValue("NestedException", (object)innerException, typeof(Exception));
            GC.KeepAlive(this);
        }
    }
}
