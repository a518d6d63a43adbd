namespace RalleLin.LongTermTracking.IO
{
    using System;

    /// <summary>
    /// Specifies common parameters shared by the real time and after test output converters
    /// </summary>
	public struct LongTermFileStreamOptions
	{
		/// <summary>
		/// Directory where output is being stored.  
		/// </summary>
		public String Directory { get; set; }

		/// <summary>
		/// Character separating columns in the output file.
		/// </summary>
		public String ColumnSeparator { get; set; }

		/// <summary>
		/// Character separating rows in the output file
		/// </summary>
		public String NewLine { get; set; }
	}
}
