using System;
using System.Runtime.Serialization;
using System.Text;
using RalleLin.FileIO;

namespace FTSUserInterface.Scripting
{
    /// <summary>
    /// The exception that is thrown when a there is a syntax error reported by the interpreter.
    /// </summary>
    [Serializable]
    public class SyntaxErrorException : Exception
    {
        /// <summary>
        /// A line number of -1 means no line is known, and ToString then omits the line part.
        /// </summary>
        public SyntaxErrorException() : this(string.Empty, null) { }
        public SyntaxErrorException(string message) : this(message, null) { }
        public SyntaxErrorException(string message, System.Exception innerException) : base(message, innerException)
        {
            LineNumber = -1;
            FailingCodeLine = string.Empty;
        }
        /// <summary>
        /// Use this overload when the interpreter reports a position. Any line at 0 or above is
        /// printed.
        /// </summary>
        public SyntaxErrorException(string message, int lineNumber, string failingCodeLine, System.Exception innerException) : base(message, innerException)
        {
            LineNumber = lineNumber;
            FailingCodeLine = failingCodeLine;
        }
        /// <summary>
        /// Gets the line number that caused the error.
        /// </summary>
        public int LineNumber { get; private set; }
        public string FailingCodeLine { get; private set; }

        /// <summary>
        /// For example, message "bad token" and line 3 give "Syntax error bad token' on line 3."
        /// followed by a new line and the failing code line when one is set.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("Syntax error ");
            if (!string.IsNullOrEmpty(Message))
            {
                sb.Append(Message);
            }
            if (LineNumber >= 0)
            {
                sb.Append("' on line " + LineNumber + ".");
            }
            if (!string.IsNullOrWhiteSpace(FailingCodeLine))
            {
                sb.Append(FileSystem.NewLineWindows);
                sb.Append(FailingCodeLine);
                sb.Append("\""); 
            }
            return sb.ToString();
        }
        // Note: MSDN documentation indicates this is not needed, but without it Copy-Paste of exceptions makes it impossible to debug.
        // I could find no other solution than to implement the Serializable pattern here.
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the ones read in the serialization constructor, or LineNumber
            // and FailingCodeLine are lost when the exception is copied.
            info.AddValue("LineNumber",  LineNumber, typeof(int));
            info.AddValue("FailingCodeLine", FailingCodeLine, typeof(string));
            base.GetObjectData(info, context);
        }
        /// <summary>
        /// This constructor is needed for deserialization. It restores the two extra properties
        /// written by GetObjectData.
        /// </summary>
        protected SyntaxErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            FailingCodeLine = info.GetString("FailingCodeLine");
            LineNumber = info.GetInt32("LineNumber");
        }
    }
}
