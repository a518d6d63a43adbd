using System.Collections.Generic;
using System;

namespace RalleLin.Spectroscopy.Database
{
	/// <summary>
	/// Encapsulates a category in the <see cref="ReferenceDatabaseBusinessLogic"/>.
	/// </summary>
	internal sealed class ReferenceDatabaseCategory : IReferenceDatabaseItem
	{
		/// <summary>
		/// Create a new category, with no database entries
		/// </summary>
		public ReferenceDatabaseCategory()
		{
			entries = new LinkedList<IReferenceDatabaseItem>();
		}
		
		/// <param name="name">the name of the category</param>
		public ReferenceDatabaseCategory(string name)
		{
			entries = new LinkedList<IReferenceDatabaseItem>();
			Name = name;
		}
		
		/// <summary>
		/// Add the new entry to the last place in this category.
		/// </summary>
		/// <param name="newEntry">any arbitrary entry</param>
		public void AddLast(IReferenceDatabaseItem newEntry)
		{
			entries.AddLast(newEntry);
		}
		
		/// <summary>
		/// Find the node which exists in our entries which contains the given reference
		/// </summary>
		/// <param name="reference">the reference whose node is being sought</param>
		/// <returns>a linkedlist node that contains the reference</returns>
		/// <exception cref="System.ArgumentException">on reference equal to null, or not in this database category.</exception>
		private LinkedListNode<IReferenceDatabaseItem> FindNode(IReference existingEntry)
		{
			// Only direct entries are searched, not subcategories; entries match by the
			// reference's Equals.
			foreach(IReferenceDatabaseItem entry in entries)
			{
			if (false == entry.IsCategory)
			{
			ReferenceDatabaseEntry dbEntry = entry as ReferenceDatabaseEntry;
			if (dbEntry.Reference.Equals(existingEntry))
			{
			return entries.Find(entry);
			}
			}
			}
			// FindNode throws when the reference is not found, so the null checks in callers are
			// never reached through it.
			throw new System.ArgumentException("Cannot find the given reference in the current category.", "existingEntry");
		}
		
		/// <summary>
		/// Add the <paramref name="newEntry"/> to the database.
		/// </summary>
		/// <param name="newEntry">The database entry to add to the list of known entries</param>
		/// <param name="existingEntry">The reference after which <paramref name="newEntry">will be added</paramref></param>
		/// <exception cref="System.ArgumentException">if the reference we are looking for cannot be found.</exception>
		public void AddAfter(IReferenceDatabaseItem newEntry, IReference existingEntry)
		{
		LinkedListNode<IReferenceDatabaseItem> reference = FindNode(existingEntry);
		if (null == reference)
		{
			throw new System.ArgumentException("Cannot insert a database item after an entry which doesn't exist.", "existingEntry");
		}
		entries.AddAfter(reference, newEntry);
		}
		
		/// <summary>
		/// Add the <paramref name="newEntry"/> after the given <paramref name="existingEntry"/>
		/// </summary>
		/// <param name="newEntry">The database entry to add to the list of known entries</param>
		/// <param name="existingEntry">A database entry after which <paramref name="newEntry"/> will be added</param>
		/// <exception cref="System.ArgumentException">if the <paramref name="existingEntry"/>> cannot be found.</exception>
		public void AddAfter(IReferenceDatabaseItem newEntry, IReferenceDatabaseItem existingEntry)
		{
		LinkedListNode<IReferenceDatabaseItem> node = entries.Find(existingEntry);
		if (null == node)
		{
			throw new System.ArgumentException("Cannot insert a database item after an entry which doesn't exist.", "existingEntry");
		}
		
		entries.AddAfter(node, newEntry);
		}
		
		/// <summary>
		/// Add the <paramref name="newEntry"/> before the given <paramref name="existingEntry"/>
		/// </summary>
		/// <param name="newEntry">The database entry to add to the list of known entries</param>
		/// <param name="existingEntry">A database entry before which <paramref name="newEntry"/> will be added</param>
		/// <exception cref="System.ArgumentException">if the <paramref name="existingEntry"/>> cannot be found.</exception>
		public void AddBefore(IReferenceDatabaseItem newEntry, IReferenceDatabaseItem existingEntry)
		{
		LinkedListNode<IReferenceDatabaseItem> node = entries.Find(existingEntry);
		if (null == node)
		{
			throw new System.ArgumentException("Cannot insert a database item after an entry which doesn't exist.", "existingEntry");
		}
		
		entries.AddBefore(node, newEntry);
		}
		
		/// <summary>
		/// Adds a new entry before the given <paramref name="existingEntry"/> in the list of known database entries.
		/// </summary>
		/// <param name="newEntry">The database entry to add</param>
		/// <param name="existingEntry">The reference before which <paramref name="newEntry"/> will be added</param>
		/// <exception cref="System.ArgumentException">if the given reference cannot be found in the database.</exception>
		public void AddBefore(IReferenceDatabaseItem newEntry, IReference existingEntry)
		{
		LinkedListNode<IReferenceDatabaseItem> reference = FindNode(existingEntry);
		if (null == reference)
		{
			throw new System.ArgumentException("Cannot insert a database item after an entry which doesn't exist.", "existingEntry");
		}
		entries.AddBefore(reference, newEntry);
		}
		
		public IEnumerable<IReferenceDatabaseItem> ListAll()
		{
			return entries;
		}
		
		/// <summary>
		/// Remove the given reference if it exists in the category or any sub-category.
		/// </summary>
		/// <param name="itemToRemove">the reference in the database to remove.</param>
		/// <returns>true if the reference has been found and removed, false otherwise.</returns>
		public bool Remove(IReference itemToRemove)
		{
			// first, we look to see if we have the named entry as a sub-category...
			foreach(IReferenceDatabaseItem entry in entries)
			{
			// Contains is recursive, so a reference deep in a subcategory is delegated to that
			// subcategory.
			if (entry.Contains(itemToRemove))
			{
			if (entry.IsCategory)
			{
			ReferenceDatabaseCategory category = entry as ReferenceDatabaseCategory;
			return category.Remove(itemToRemove);
			}
			
			// Returning at once after removal avoids continuing to enumerate the modified list.
			entries.Remove(entry);
			return true;
			}
			}
			return false;
		}
		
		public bool Remove(ReferenceDatabaseCategory itemToRemove)
		{
			foreach(IReferenceDatabaseItem entry in entries)
			{
				if (entry.IsCategory)
			{
			// Categories compare by reference equality, as Equals is not overridden.
			if (entry.Equals(itemToRemove))
			{
			entries.Remove(itemToRemove);
			return true;
			}
			}
			}
			return false;
		}
		
		/// <summary>
		/// Return the named category if it exists, otherise defaults to null.
		/// </summary>
		/// <param name="name">the name of the category to seek</param>
		/// <returns>the category in this category, null if not found</returns>
		public ReferenceDatabaseCategory SubCategory(string name)
		{
			foreach(IReferenceDatabaseItem entry in entries)
			{
				if (entry.IsCategory)
			{
			// Exact, case-sensitive name match; the first matching subcategory wins.
			if (entry.Name.Equals(name))
			{
			return entry as ReferenceDatabaseCategory;
			}
			}
			}
			return null;
		}
		
		/// <summary>
		/// determines whether a given key is a category in the current category
		/// </summary>
		/// <param name="name">The name of the category being sought</param>
		/// <returns>true if the category exists, false otherwise</returns>
		public bool ContainsCategory(string name)
		{
		return null != SubCategory(name);
		}
		
		/// <summary>
		/// Creates a new sub-category in the current database category
		/// </summary>
		/// <param name="name">the name of the new category</param>
		/// <returns>the database category which has been added to the list of categories in the database</returns>
		/// <exception cref="System.ArgumentException">if the database in this category already contains a category named <paramref="name"/></exception>
		public ReferenceDatabaseCategory CreateCategory(string name)
		{
		// Names are unique among the direct subcategories of one category.
		if (ContainsCategory(name))
		{
			throw new System.ArgumentException("Cannot create a category with a name which already exists.", "name");
		}
		ReferenceDatabaseCategory newCategory = new ReferenceDatabaseCategory(name);
		entries.AddLast(newCategory);
		return newCategory;
		}
		
		public string GetPath(IReference needle)
		{
			// Throws unless the reference lies somewhere below this category.
			if (false == Contains(needle))
		{
			 throw new System.ArgumentException("Cannot get the path to a reference which doesn't exist in this category.", "needle");
		}
			
			foreach (IReferenceDatabaseItem entry in entries)
			{
				if (entry.IsCategory)
			{
				// Looks up the subcategory holding the needle, not the current entry, so the
				// result does not depend on which category entry is being iterated.
				ReferenceDatabaseCategory category = GetCategory(needle);
				if (null != category)
			{
					// Builds the path from this category's name downward, e.g. "Raman" plus "EtOH"
					// gives "Raman/EtOH".
					return DatabasePath.BuildPath(Name, category.GetPath(needle));
					}
			}
			else if (entry.Contains(needle))
			{
				return Name;
			}
			}
			throw new System.ArgumentException("Cannot get the path to a reference which doesn't exist in this category.", "needle");
		}
		
		public bool IsCategory
		{
		get {
		return true;
		}
		}
	
		public bool Contains(IReference needle)
		{
			foreach(IReferenceDatabaseItem entry in entries)
			{
			if (entry.Contains(needle))
			{
				return true;
			}
			}
			return false;
		}
		
		/// <summary>
		/// Gets the category which contains the given reference or null.
		/// </summary>
		/// <param name="needle">the reference one is looking for</param>
		/// <returns>a category or null</returns>
		private ReferenceDatabaseCategory GetCategory(IReference needle)
		{
			foreach(IReferenceDatabaseItem entry in entries)
			{
			if (entry.Contains(needle) && entry.IsCategory)
			{
			return entry as ReferenceDatabaseCategory;
			}
			}
			return null;
		}
		
		public int Count
		{
		get {
        // Counts references recursively; a category adds only its entries, not itself.
        int count = 0;
        foreach(IReferenceDatabaseItem entry in entries)
        {
        count += entry.Count;
        }
		return count;
		}
		}
		
		public string Name { get; set; }
		
		private LinkedList<IReferenceDatabaseItem> entries;
	}
}
