using System;
using System.Runtime.Serialization;

namespace RalleLin.TraceMath
{
	[Serializable]
	public class MathParseException : Exception
	{
		public MathParseException()
		{
		    // The properties are given defaults in every constructor so that Message never sees
		    // null.
		    this.ParsedExpression = string.Empty; // set the MUST properties in constructor chain
		    this.IndexLocation = -1;
		    this.SuggestionForUser = string.Empty;
		}

		public MathParseException(string message) : base(message)
		{
		    this.ParsedExpression = string.Empty; // set the MUST properties in constructor chain
		    this.IndexLocation = -1;
		    this.SuggestionForUser = string.Empty;
		}

		public MathParseException(string message, System.Exception innerException) : base(message, innerException)
		{
		    this.ParsedExpression = string.Empty; // set the MUST properties in constructor chain
		    this.IndexLocation = -1;
		    this.SuggestionForUser = string.Empty;
		}

        public MathParseException(string message, string parsedExpression) : base(message)
        {
	        this.ParsedExpression = parsedExpression;
	        this.IndexLocation = -1;
	        this.SuggestionForUser = string.Empty;
        }

        public MathParseException(string message, string parsedExpression, uint indexLocation) : base(message)
        {
	        this.ParsedExpression = parsedExpression;
	        // The index is stored as an int so that -1 can mean no location.
	        this.IndexLocation = (int)indexLocation;
	        this.SuggestionForUser = string.Empty;
        }

        public MathParseException(string message, string parsedExpression, uint indexLocation, string suggestion) : base(message)
        {
	        this.ParsedExpression = parsedExpression;
	        this.IndexLocation = (int)indexLocation;
	        this.SuggestionForUser = suggestion;
        }

		protected MathParseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		    // The fields are read back under the same names that GetObjectData writes.
		    this.ParsedExpression = (string)info.GetValue("ParsedExpression", typeof(string));
		    this.IndexLocation = (int)info.GetValue("IndexLocation", typeof(int));
		    this.SuggestionForUser = (string)info.GetValue("SuggestionForUser", typeof(string));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
		    info.AddValue("ParsedExpression", this.ParsedExpression, typeof(string));
		    info.AddValue("IndexLocation", this.IndexLocation, typeof(int));
		    info.AddValue("SuggestionForUser", this.SuggestionForUser, typeof(string));
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Intermediate expression, which was constructed during parsing and cause a failure.
		/// For example, the whole expression is "A + B * C" but only "B * C" is affected.
		/// </summary>
		public string ParsedExpression
		{
			get;set;
		}

		/// <summary>
		/// Index in the parsed string, at which location the problem occurs.
		/// For example at Index 4 in "A + B * C".
		/// Can be negative.
		/// </summary>
		public int IndexLocation
		{
			get; set;
		}

		/// <summary>
		/// Suggestion to the user what to do.
		/// For example: "Please select a FFT".
		/// Can be empty.
		/// </summary>
		public string SuggestionForUser
		{
			get; set;
		}

		public override string Message
		{
			get
			{
				// The message appends the expression from the error location onward, the whole
				// expression and the suggestion, each only when present.
				return base.Message + this.GetLocationMessage() + this.GetExpressionMessage() + this.GetSuggestion();
			}
		}

		private string GetLocationMessage()
		{
			// The tail is only taken when the index lies inside the expression, so Substring
			// cannot fail.
			if ((this.IndexLocation >= 0) && !string.IsNullOrWhiteSpace(this.ParsedExpression) && (this.IndexLocation < this.ParsedExpression.Length))
			{
				return this.ParsedExpression.Substring(this.IndexLocation, this.ParsedExpression.Length - (this.IndexLocation));
			}
			return string.Empty;
		}

		private string GetExpressionMessage()
		{
			if (string.IsNullOrWhiteSpace(this.ParsedExpression))
			{
				return string.Empty;
			}
			return " in expression: " + this.ParsedExpression;
		}

		private string GetSuggestion()
		{
			if (string.IsNullOrWhiteSpace(this.SuggestionForUser))
			{
				return string.Empty;
			}
			return ". " + this.SuggestionForUser;
		}
	}
}
