namespace Thorlabs.SpectraData.Management
{
	/// <summary>
	/// Indication of type of value that it can hold
	/// </summary>
	public enum TypeDataContent
	{
		/// <summary>
		/// Undefined data-type - container of data is empty
		/// </summary>
		Undefined = 0,

		/// <summary>
		/// Container of data holds a value of boolean data-type
		/// </summary>
		Boolean = 100,

		/// <summary>
		/// Special boolean data-type acts as a controlled semaphore (user has to agree allowing system dialog to appear)
		/// </summary>
		BooleanSemaphore = 110,

		/// <summary>
		/// Container of data holds a value of integer data-type
		/// </summary>
		Integer = 200,

		/// <summary>
		/// Container of data holds a value of number (floating point double type) data-type
		/// </summary>
		Number = 300,

		/// <summary>
		/// Container of data holds a value of text line with no CR or LF characters data-type
		/// </summary>
		Line = 400,

		/// <summary>
		/// Container of data holds a value of text data-type
		/// </summary>
		Text = 410,

		/// <summary>
		/// Container of data holds a value of path-string data-type and browsing will result in absolute value
		/// </summary>
		AbsolutePath = 490,

		/// <summary>
		/// Container of data holds a value of path-string data-type and browsing will result in relative value
		/// </summary>
		RelativePath = 495,

		/// <summary>
		/// Container of data holds a value of byte data collection data-type
		/// </summary>
		Binary = 500,

		/// <summary>
		/// Container of data holds a value of DateTime.Now value
		/// </summary>
		DateTimeStamp = 600,

		/// <summary>
		/// Container of data holds a value of DateTime.Now date-only value
		/// </summary>
		DateStamp = 650,

		/// <summary>
		/// Special data-type indicating that customer intentionally do not wants to hold anything in the entity
		/// </summary>
		None = 700,

		// Names under which annotations read the same data-types

		/// <summary>Same as Boolean</summary>
		TypeBoolean = Boolean,

		/// <summary>Same as BooleanSemaphore</summary>
		TypePermission = BooleanSemaphore,

		/// <summary>Same as Integer</summary>
		TypeInt64 = Integer,

		/// <summary>Same as Number</summary>
		TypeDouble = Number,

		/// <summary>Same as Line</summary>
		TypeString = Line,

		/// <summary>Same as Text</summary>
		TypeStringMultiline = Text,

		/// <summary>Same as AbsolutePath</summary>
		TypePathFile = AbsolutePath,

		/// <summary>Same as RelativePath</summary>
		TypePathFolder = RelativePath,

		/// <summary>Same as Binary</summary>
		TypeIdControl = Binary,

		/// <summary>Same as DateTimeStamp</summary>
		TypeDateTime = DateTimeStamp,

		/// <summary>Same as DateStamp</summary>
		TypeDate = DateStamp
	}
}
