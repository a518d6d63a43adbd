namespace SelteTia
{
    /// <summary>
    /// Status of a library call. ReturnCode holds the FTSFlag number that the library returned;
    /// zero is success, anything else a failure.
    /// </summary>
    public class OperationResult
    {
        private int m_returnCode;

        private string m_errorMessage;

        public OperationResult(int returnCode)
        {
            m_returnCode = returnCode;
        }

        public OperationResult(FTSFlag returnCode)
            : this((int)returnCode)
        {
        }

        public OperationResult(OSACommandResult returnCode)
            : this((int)returnCode)
        {
        }

        public OperationResult(int returnCode, string errorMessage)
            : this(returnCode)
        {
            m_errorMessage = errorMessage;
        }

        public int ReturnCode
        {
            get { return m_returnCode; }
        }

        public bool Success
        {
            get { return m_returnCode == 0; }
        }

        public bool Failure
        {
            get { return m_returnCode != 0; }
        }

        /// <summary>
        /// The library's own text for the failure, or null when it gave none.
        /// </summary>
        public string ErrorMessage
        {
            get { return m_errorMessage; }
        }

        public override string ToString()
        {
            string text = System.Enum.IsDefined(typeof(FTSFlag), m_returnCode) ? ((FTSFlag)m_returnCode).ToString() : m_returnCode.ToString();
            return null == m_errorMessage ? text : text + ": " + m_errorMessage;
        }
    }
}
