namespace Thorlabs.SpectraData.Exchange
{
    using System;

    /// <summary>
    /// Occurrence of an error condition
    /// </summary>
    public class SpectrometerException : Exception
	{
        private const CodeSpectrometerException DefaultCode = CodeSpectrometerException.Common;

        private readonly Func<String, String, String> ComposeMessageWithErrorCode = (String codeSuffix, String e) =>
            String.Format("{0}: {1}", String.IsNullOrEmpty(codeSuffix) ? EmptyCodeSuffix : codeSuffix, String.IsNullOrEmpty(e) ? EmptyMessage : e);

        private readonly ushort _registeredException;
        private readonly ReferenceSpectrometerException _reference;
        private const string EmptyCodeSuffix = "Err_0";
        private const string EmptyMessage = "Empty message";
        private readonly string _messageWithCode;

        /// <summary>Gets a user defined code identifying the exception</summary>
        public int Code
		{
			// With an inner exception and no explicit code, the inner HResult is reported, so the
			// code can be a large negative value.
			get
			{
				if (InnerException != null)
				{
					// for a messaging exception to work on - but inner code could still be effective
					if (_registeredException != 0)// explicitly defined code overriding rethrow code
					{
						return _registeredException;
					}
					return HResult; //inner rethrow
				}
				//otherwise
                return _registeredException;
            }
		}

        /// <summary>
        /// Composes a message from the code, supplied message and all descriptive info as available
        /// </summary>
        private String GetMessageWithCode()
        {
            String codeSuffix;
            string e = string.Empty;
            try
            {
                if (_registeredException != 0)
                {
                    // A custom reference table takes precedence over the built-in enum
                    // descriptions.
                    if (_reference != null)
                    {
                        codeSuffix = $"Err_{_registeredException:D}";
                        e = _reference.GetDescription(_registeredException);
                    }
                    else if (Enum.IsDefined(typeof(CodeSpectrometerException), _registeredException))
                    {
                        codeSuffix = $"Err_{_registeredException:D}";
                        e = CodeSpectrometerExceptionDescription.GetDescription((CodeSpectrometerException)_registeredException);
                    }
                    else
                    {
                        // The "ErR_" prefix marks a code that has no description anywhere.
                        codeSuffix = $"ErR_{_registeredException:D}"; // undocumented code
                    }
                }
                else if (InnerException != null)
                {
                    var innerCode = HResult; // rethrow next of previously recognized and mapped code
                    // The inner HResult is shown in hexadecimal, for example -2146233088 is shown
                    // as Er0x80131500.
                    codeSuffix = $"Er0x{innerCode.ToString("X")}";
                }
                else
                {
                    codeSuffix = $"ErR_{_registeredException:D}"; // here HResult is not available (zero)
                }

                if (!String.IsNullOrEmpty(Message))
                {
                    // don't let empty string in - would be concatenated without a separator string
                    if (String.IsNullOrEmpty(e))
                    {
                        e = Message;
                    }
                    else
                    {
                        e = e + " - " + Message;
                    }
                }

                if (InnerException != null && !String.IsNullOrEmpty(InnerException.Message))
                {
                    // don't let empty string in - would be concatenated without a separator string
                    e = e + " - caused by: " + InnerException.Message;
                }
            }
            catch
            {
                codeSuffix = string.Empty;
            }
            return ComposeMessageWithErrorCode(codeSuffix, e);
        }

		/// <summary>Gets a composed message template of error multiplied with a code and enriched with other descriptive information about injection of this exception</summary>
		public string MessageWithCode => _messageWithCode;

        /// <summary>Creates an exception without any particular message and code</summary>
        public SpectrometerException() : this(String.Empty)
		{
		}

		/// <summary>Creates an exception without any particular code but custom message</summary>
		/// <param name="message">The message that describes the error.</param>
		public SpectrometerException(string message) : this(0, message)// 0 deliberatelly
		{
		}

		/// <summary>Creates an exception with custom code and message</summary>
		/// <param name="code">User defined Exception error code</param>
		/// <param name="message">Custom text message</param>
		public SpectrometerException(CodeSpectrometerException code, string message) : this(message, (UInt16)code, CodeSpectrometerExceptionDescription.DefaultReference)
		{
		}

		/// <summary>Creates and initializes a new instance of the SpectrometerException class with a low level reference fragments (usually from another exception)</summary>
		/// <param name="message">The message conveying error information</param>
		/// <param name="code">Arbitrary code reference customly defined</param>
		/// <param name="reference">Reference to full definition of the code</param>
		public SpectrometerException(string message, ushort code, ReferenceSpectrometerException reference) : base(message)
        {
            _reference = reference;
			_registeredException = code;
            // For example, code 1 gives HResult -1577058303, which is 0xA2000001.
            HResult = ReferenceSpectrometerException.GetHResult(code);

            _messageWithCode = GetMessageWithCode();
        }

		/// <summary>Creates and initializes a new instance of the SpectrometerException class with original, low level reason pointed to with inner exception</summary>
		/// <param name="message">The message conveying error information</param>		
		/// <param name="inner">Reference to exception that may be available from the thrown context (probably originating in a third party or just lower level classes)</param>
		public SpectrometerException(string message, Exception inner) : base(message, inner)
        {
            _reference = null;
			// If a SpectrometerException is found inside, its code and composed message are taken
			// over rather than built again.
			if (inner != null)
			{
				HResult = inner.HResult;
				if (ReferenceSpectrometerException.TryExtractSpectrometerException(inner, out var dt, true))
                {
                    _registeredException = ((SpectrometerException)dt)._registeredException;
                    _messageWithCode = dt.MessageWithCode;
                    return;
                }
			}
            _registeredException = 0;
            _messageWithCode = GetMessageWithCode();
        }

		/// <summary>Creates and initializes a new instance of the SpectrometerException class with a specified error code message, our reserved code associated to some previous (probably originating in a third party) reason based in a supplied exception and the default reference</summary>
		/// <param name="code">Arbitrary code reference customly declared</param>
		/// <param name="message">The message that describes the error</param>
		/// <param name="inner">The reference to exception that may be available from the thrown context (probably originating in a third party or just lower level classes)</param>
		public SpectrometerException(CodeSpectrometerException code, string message, Exception inner) : this(message, inner, (UInt16)code, CodeSpectrometerExceptionDescription.DefaultReference)
		{
		}

		/// <summary>Creates and initializes a new instance of the SpectrometerException class with a specified error code message, our reserved code associated to some previous (probably originating in a third party) reason based in a supplied exception and custom reference</summary>
		/// <param name="message">The message that describes the error</param>
		/// <param name="inner">The reference to exception that may be available from the thrown context (probably originating in a third party or just lower level classes)</param>
		/// <param name="code">Arbitrary code reference customly declared</param>
		/// <param name="reference">Reference to key test code to full definition of the code, giving captions and descriptions</param>
		public SpectrometerException(string message, Exception inner, ushort code, ReferenceSpectrometerException reference) : base(message, inner)
		{
            _reference = reference;
            _registeredException = code;
			// An inner exception's HResult takes precedence over the one derived from the code.
			if (inner != null)
			{
                HResult = inner.HResult;
			}
			else
			{
                HResult = ReferenceSpectrometerException.GetHResult(code);
			}
            _messageWithCode = GetMessageWithCode();
        }

		/// <summary>Dumps also the stack trace of the error condition with infrastructure notifications</summary>
		/// <returns>User readable complete error details covering summary, custom reference code and description, message, inner exception reference and a stack trace</returns>
		public override String ToString() => $"{MessageWithCode} - stack trace:\r\n{base.ToString()}";
	}
}
