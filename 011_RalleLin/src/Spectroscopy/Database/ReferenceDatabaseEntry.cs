namespace RalleLin.Spectroscopy.Database
{
	/// <summary>
	/// This class encapsulates a reference in the database, as opposed to a reference category.
	/// </summary>
	internal sealed class ReferenceDatabaseEntry : IReferenceDatabaseItem
	{
		/// <param name="reference">the reference to hold in this database entry</param>
		public ReferenceDatabaseEntry(IReference reference)
		{
			Reference = reference;
		}
		
		public IReference Reference { get; set; }
		
		public bool IsCategory
		{
		get {
		return false;
		}
		}
		
		public bool Contains(IReference needle)
		{
			// Identity comparison, unlike FindNode which uses Equals.
			return Reference == needle;
		}
		
	public int Count
        {
        	get {
        // Each entry stands for exactly one reference.
        return 1;
        }
        }
		
		public string Name
		{
		get {
		return Reference.Name;
		}
		}
	}
}
