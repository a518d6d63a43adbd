namespace Thorlabs.CodedAperture.Runner
{
    /// <summary>
    /// CodedApertureException class.
    /// It extends the <see cref="LogTracedException"/> class, which is the most general exception base class of the library.
    /// </summary>
    /// <seealso cref="Thorlabs.CodedAperture.Runner.LogTracedException" />
    public class CodedApertureException : LogTracedException
    {
        /// <summary>
        /// The default header of this exception
        /// </summary>
        private const string DefaultHeader = "CodedApertureException occurred";

        /// <summary>
        /// Initializes a new instance of the <see cref="CodedApertureException" /> class using given logger instance and a message.
        /// The default header text CodedApertureException occurred is used.
        /// Exception code is <see cref="CodeCodedApertureException.Unknown"/>.
        /// <para>
        /// If header is not set, please try <see cref="CodedApertureException(ILogger, string, string)" /> instead.
        /// <br/>If error code is not available, please use <see cref="CodedApertureException(ILogger, CodeCodedApertureException, string)" /> instead.
        /// </para>
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance. If <c>null</c>, this exception will not log anything.</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public CodedApertureException(Thorlabs.SharedUtils.TraceLog.ILogger logger, string message)
           : this(logger, CodeCodedApertureException.Unknown, DefaultHeader, message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodedApertureException" /> class using given logger instance,
        /// a header and a message.
        /// Exception code is <see cref="CodeCodedApertureException.Unknown"/>.
        /// <para>
        /// If header not required, please try <see cref="CodedApertureException(ILogger, string)" /> instead.
        /// <br/>If error code is not available, please use <see cref="CodedApertureException(ILogger, CodeCodedApertureException, string)" /> instead.
        /// </para>
        /// </summary>    
        /// <param name="logger">The <see cref="ILogger"/> instance. If <c>null</c>, this exception will not log anything.</param>
        /// <param name="header">A general error header. Used as the title of this exception</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        public CodedApertureException(Thorlabs.SharedUtils.TraceLog.ILogger logger, string header, string message)
            : this(logger, CodeCodedApertureException.Unknown, header, message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodedApertureException" /> class using given logger instance,
        /// a message and a specific exception code.
        /// <para>
        /// If no header is required, please try <see cref="CodedApertureException(ILogger, CodeCodedApertureException, string)" /> instead.
        /// <br/>If no error code is available, please use <see cref="CodedApertureException(ILogger, string, string)" /> instead.
        /// </para>
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance. If <c>null</c>, this exception will not log anything.</param>
        /// <param name="code">The specific exception code - listed in <see cref="CodeCodedApertureException"/>.</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        internal CodedApertureException(Thorlabs.SharedUtils.TraceLog.ILogger logger, CodeCodedApertureException code, string message)
            : this(logger, code, DefaultHeader, message)
        { }


        /// <summary>
        /// Initializes a new instance of the <see cref="CodedApertureException" /> class using given logger instance,
        /// a specific exception code, a header and a message.
        /// <para>
        /// If no header is required, please try <see cref="CodedApertureException(ILogger, CodeCodedApertureException, string)" /> instead.
        /// <br/>If no error code is available, please use <see cref="CodedApertureException(ILogger, string, string)" /> instead.
        /// </para>
        /// </summary>     
        /// <param name="logger">The <see cref="ILogger"/> instance. If <c>null</c>, this exception will not log anything.</param>
        /// <param name="code">The specific exception code - listed in <see cref="CodeCodedApertureException"/>.</param>
        /// <param name="header">A general error header. Used as the title of this exception</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        internal CodedApertureException(Thorlabs.SharedUtils.TraceLog.ILogger logger, CodeCodedApertureException code, string header, string message)
            : base (logger, header, message, (ushort)code, CodeCodedApertureExceptionDescription.Reference)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CodedApertureException" /> class using a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// The default header text CodedApertureException occurred is used.
        /// <para>
        /// <see cref="InnerException"/> property returns the same value that is passed into the constructor,
        /// or a null reference if inner exception is not supplied to this instance.
        /// <br/>
        /// Usually, <see cref="InnerException"/> is a standard .NET <see cref="System.Exception"/> or a subclass of it.
        /// </para>
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance. If <c>null</c>, this exception will not log anything.</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception, or a <c>null</c> reference (<c>Nothing</c> in Visual Basic) if no inner exception is specified.</param>
        public CodedApertureException(Thorlabs.SharedUtils.TraceLog.ILogger logger, string message, System.Exception inner)
            : base(logger, DefaultHeader, message, inner)
        { }


        /// <summary>
        /// Initializes a new instance of the <see cref="CodedApertureException"/> class using given logger instance,
        /// a specific exception code, a message and a reference to the inner exception that is the cause of this exception.
        /// The default header text CodedApertureException occurred is used.
        /// <para>
        /// If no error code is available, please use <see cref="CodedApertureException(ILogger, string, Exception)" /> instead.
        /// </para>
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance. If <c>null</c>, this exception will not log anything.</param>
        /// <param name="code">The specific exception code - listed in <see cref="CodeCodedApertureException"/>.</param>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="inner">The exception that is the cause of the current exception, or a <c>null</c> reference (<c>Nothing</c> in Visual Basic) if no inner exception is specified.</param>
        internal CodedApertureException(Thorlabs.SharedUtils.TraceLog.ILogger logger, CodeCodedApertureException code, string message, System.Exception inner)
            : base(logger, DefaultHeader, message, (ushort)code, CodeCodedApertureExceptionDescription.Reference, inner)
        { }
    }
}
