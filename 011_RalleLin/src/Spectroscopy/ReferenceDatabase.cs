/*
 * Keeps reference spectra in a tree of categories whose root is one ReferenceDatabaseCategory,
 * where each entry wraps an IReference. Inserts reject null and duplicate references, and they
 * resolve a slash-separated category path from the root. Missing levels are created on demand, and
 * an invalid path places the entry at the root. Each inserted reference that raises
 * PropertyChanged has its events forwarded through the database's own PropertyChanged, and every
 * structural change raises that event too. DatabaseMetadata writes the user-added entries to XML
 * with their category path and reads them back through ReferenceFactory.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Linq;

using System.Runtime.CompilerServices;

using RalleLin.FileIO;
using RalleLin.Spectroscopy;
using RalleLin.Data;

using RalleLin.Spectroscopy.Database;

namespace RalleLin.Spectroscopy
{
	// This class contains all of the reference spectra - both pre-downloaded with the software and
	// created by an active user.
	//
	public class ReferenceDatabase : IReferenceDatabase, IEnumerable, INotifyPropertyChanged
	{
#region Member variables
		/// <summary>
		/// Name of the root XML element produced by the DatabaseMetadata getter.
		/// </summary>
		private const string s_OSA_ReferenceDatabase = "OSA_ReferenceDatabase";

		/// <summary>
		/// Root of the category tree: entries without a valid category live directly here, and
		/// every named category hangs somewhere below it.
		/// </summary>
		private ReferenceDatabaseCategory _references;
#endregion // Member variables

#region Constructors
        /// <summary>
        /// Starts with an empty handler, so the event can be raised even when nobody has
        /// subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public ReferenceDatabase()
		{
			_references = new ReferenceDatabaseCategory();
		}
#endregion // Constructors

#region Reference database manipulation routines
		/// <summary>
		/// Returns the total number of references in the database.
		/// </summary>
		public uint Size()
		{
			// Same value as Count, returned unsigned.
			return (uint)_references.Count;
		}

		public int Count
		{
			get
			{
				return _references.Count;
			}
		}

		/// <summary>
		/// Put a reference to the database
		/// </summary>
		/// <param name="reference">reference spectrum</param>
		/// <returns>true if put to the database, false otherwise</returns>
		public bool InsertReference(IReference reference)
		{
			// Passes no category, so DatabasePath.IsValid in the overload decides where the entry
			// goes.
			return InsertReference(reference, null);
		}


		// inserts a reference into a category. The category is a full path such as FTIR/Ethanol/vap
		// the category is created dynamically if it doesn't already exist
		public bool InsertReference(IReference reference, string category)
		{
			// Duplicates are detected by the root category's Contains; null and duplicate inputs
			// return false instead of throwing.
			if (reference == null || Find(reference))
			{
				return false; // equal reference is already in database
			}

            // A valid path goes through GetCategoryWithName(name), which creates missing levels:
            // inserting into "FTIR/Ethanol/vap" when only FTIR exists creates Ethanol and then
            // vap. An invalid or absent path falls back to the root instead of failing.
            if (DatabasePath.IsValid(category))
            {
			    GetCategoryWithName(category).AddLast(new ReferenceDatabaseEntry(reference));
            }
            else
            {
			    _references.AddLast(new ReferenceDatabaseEntry(reference));
            }

            // Subscribes before raising the change event, so later edits to the reference's name
            // or comment also reach database listeners; the event carries "InsertReference" as its
            // property name.
            RegisterForNotifyPropertyChanged(reference, true);
            NotifyPropertyChanged();
			return true;
		}


		/// <summary>
		/// Put a reference after the given relative reference
		/// </summary>
		/// <param name="reference">Reference to insert</param>
		/// <param name="relativeReference">Reference for reference positioning</param>
		/// <returns>true if reference has been inserted, false oterwise</returns>
		public bool InsertReferenceAfter(IReference reference, IReference relativeReference)
		{
			if (reference == null || Find(reference))
			{
				return false;
			}

			// Unlike a null or duplicate new reference, a missing anchor is an error and throws.
			if (!Find(relativeReference))
			{
				throw new ArgumentException("Cannot insert a reference after a reference which doesn't exist in the database.", "relativeReference");
			}
			// then get the category which the reference is located in
			string category = GetReferenceCategory(relativeReference);
			// The category must already exist (createIfNotExist is false). An empty category
			// string from GetReferenceCategory resolves to the root.
			GetCategoryWithName(category, false).AddAfter(new ReferenceDatabaseEntry(reference), relativeReference);

			RegisterForNotifyPropertyChanged(reference, true);
			NotifyPropertyChanged();
			return true;
		}


		/// <summary>
		/// Put a reference before the given relative reference
		/// </summary>
		/// <param name="reference">Reference to insert</param>
		/// <param name="relativeReference">Reference for reference positioning</param>
		/// <returns>true if reference has been inserted, false otherwise</returns>
		public bool InsertReferenceBefore(IReference reference, IReference relativeReference)
		{
			if (reference == null || Find(reference))
			{
				return false;
			}

			if (!Find(relativeReference))
			{
				throw new ArgumentException("Cannot insert a reference after a reference which doesn't exist in the database.", "relativeReference");
			}

            // then get the category which the reference is located in
            string category = GetReferenceCategory(relativeReference);
		    GetCategoryWithName(category, false).AddBefore(new ReferenceDatabaseEntry(reference), relativeReference);

			RegisterForNotifyPropertyChanged(reference, true);
            NotifyPropertyChanged();
			return true;
		}

		private ReferenceDatabaseCategory GetCategoryWithName(string name)
		{
			return GetCategoryWithName(name, true);
		}
	
		/// <summary>
		/// Turns a null lookup into an ArgumentException; null can only come back when
		/// createIfNotExist is false.
		/// </summary>
		private ReferenceDatabaseCategory GetCategoryWithName(string name, bool createIfNotExist)
		{
			ReferenceDatabaseCategory category = TryGetCategoryWithName(name, createIfNotExist);
			if (category == null)
			{
				throw new ArgumentException($"No category with the requested name: {name} exists.", "name");
			}

			return category;
		}

		/// <summary>
		/// Walks the path parts from the root one level at a time. A null or whitespace name
		/// returns the root. For "FTIR/Ethanol" with no Ethanol under FTIR, this returns null when
		/// createIfNotExist is false, and otherwise creates Ethanol.
		/// </summary>
		private ReferenceDatabaseCategory TryGetCategoryWithName(string name, bool createIfNotExist)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				return _references;
			}

            DatabasePath path = new DatabasePath(name);
			ReferenceDatabaseCategory category = _references;
			foreach(string categoryName in path.Parts)
			{
				ReferenceDatabaseCategory subCategory = category.SubCategory(categoryName);
				if (subCategory != null)
				{
					category = subCategory;
				}
				else if (createIfNotExist)
				{
					category = category.CreateCategory(categoryName);
				}
				else
				{
					return null;
				}
			}

			return category;
		}

		public bool RemoveReference(IReference reference)
		{
			return RemoveReference(reference, true);
		}


		// internal remove where the notification can be controlled
		private bool RemoveReference(IReference reference, bool notify)
		{
			// Null or absent references give false with no event and no change to subscriptions.
			if (reference == null || !_references.Contains(reference))
			{
				return false;
			}
			bool didRemove = _references.Remove(reference);
			if (didRemove)
			{
				// Detaches the forwarding handler so the removed reference stops raising database
				// events.
				RegisterForNotifyPropertyChanged(reference, false);
			}
			// The notify flag lets UpdateCategory suppress this event, because the insert that
			// follows raises its own.
			if (didRemove && notify)
			{
				NotifyPropertyChanged();
			}
			return didRemove;
		}

		
        public void CreateCategory(string name)
        {
            CreateCategory(name, null);
        }


        /// <summary>
        /// A null name throws, and so does a name that ContainsCategory already reports on the
        /// root.
        /// </summary>
        public void CreateCategory(string name, IReference reference)
        {
	        if (name == null)
	        {
		        throw new ArgumentNullException(nameof(name), "cannot create a category with a null name.");
	        }

	        if (_references.ContainsCategory(name))
	        {
		        throw new ArgumentException($"Cannot create a new category with the name {name}, the name already exists.", nameof(name));
	        }

	        // Called only for its side effect: with createIfNotExist true it builds every missing
	        // level of the path.
	        GetCategoryWithName(name);
	        NotifyPropertyChanged();
        }


		public void UpdateCategory(IReference reference, string category)
		{
            // Moves a reference by removing it silently and reinserting it under the new path, so
            // listeners see one change event. The handler is detached and then attached again
            // along the way.
            RemoveReference(reference, false);
			InsertReference(reference, category);
		}


		public void RenameCategory(string oldName, string newName)
		{
            // The category must exist. Paths are built from names during traversal, so entries
            // under it are afterwards found under the new path.
            GetCategoryWithName(oldName, false).Name = newName;
			NotifyPropertyChanged();
		}


		public void DeleteCategory(string name, bool removeOrphans)
		{
            ReferenceDatabaseCategory category = GetCategoryWithName(name, false);
            // When orphans are kept, every item that category.ListAll returns is appended to the
            // root before the category itself is detached.
            if (!removeOrphans)
            {
                foreach(IReferenceDatabaseItem item in category.ListAll())
                {
                    _references.AddLast(item);
                }
            }

			// A name that resolves to the root (blank) makes FindParentCategory throw.
			FindParentCategory(category).Remove(category);
			NotifyPropertyChanged();
		}


		/// <summary>
		/// Refuses the root because the root has no parent; other categories are searched for from
		/// the root down.
		/// </summary>
		private ReferenceDatabaseCategory FindParentCategory(ReferenceDatabaseCategory child)
		{
			if (child == _references)
			{
				throw new ArgumentException("Cannot get the parent of the top level category", nameof(child));
			}

			return FindParentCategory(_references, child);
		}


		/// <summary>
		/// Depth-first search over ListAll that compares each category item with Equals and returns
		/// the category holding it, or null when nothing below categoryToSearch matches.
		/// </summary>
		private static ReferenceDatabaseCategory FindParentCategory(ReferenceDatabaseCategory categoryToSearch, ReferenceDatabaseCategory child)
		{
			foreach(IReferenceDatabaseItem item in categoryToSearch.ListAll())
			{
				if (item.IsCategory)
				{
					if (item.Equals(child))
					{
						return categoryToSearch;
					}

					// Recurses into each subcategory that is not the target itself.
					ReferenceDatabaseCategory foundCategory = FindParentCategory(item as ReferenceDatabaseCategory, child);
					if (foundCategory != null)
					{
						return foundCategory;
					}
				}
			}

			return null;
		}


		public bool ExistsCategory(string name)
		{
			// A pure lookup that never creates categories; a blank name resolves to the root and
			// so counts as existing.
			return TryGetCategoryWithName(name, false) != null;
		}
#endregion // Reference database manipulation routines

#region Accessors
		/// <summary>List All</summary>
		/// <remarks>This list enumerates all items from the references and every sub category. The ordering of the items is
		/// is the order in which they were added and are not grouped by category. The categories themselves are contained
		/// in the returned object.
		/// </remarks>
		public virtual IEnumerator GetEnumerator()
		{
			return new ReferenceEnumerator(_references);
		}


		/// <summary>
		/// Builds the list eagerly, so later database changes do not alter a list already returned.
		/// </summary>
		public IEnumerable<ReferenceEntry> ListEntries()
		{
			List<ReferenceEntry> retVal = new List<ReferenceEntry>();
			foreach(IReferenceDatabaseItem item in _references.ListAll())
			{
				retVal.Add(new ReferenceEntry(item));
			}
			return retVal;
		}


		/// <summary>
		/// Takes the first item of the root's ListAll whose Contains reports the needle. A category
		/// answers with its GetPath for the needle, while a plain entry means root level and gives
		/// empty. Not found also gives empty, so callers cannot tell root from absent.
		/// </summary>
		public string GetReferenceCategory(IReference needle)
		{
            foreach (IReferenceDatabaseItem item in _references.ListAll())
            {
                if (item.Contains(needle))
                {
                    if (item.IsCategory)
                    {
                        ReferenceDatabaseCategory category = item as ReferenceDatabaseCategory;
                        return category.GetPath(needle);
                    }
					return string.Empty;
                }
            }
			return string.Empty;
		}


		/// <summary>
		/// Recurses depth-first, extending the path with DatabasePath.BuildPath at each
		/// subcategory. Only user-added entries are written, and each is added to the same
		/// serialization element.
		/// </summary>
		private static void Serialize(ReferenceDatabaseCategory category, string categoryPath, ref XElement serialization)
		{
            foreach(IReferenceDatabaseItem item in category.ListAll())
            {
                if (item.IsCategory)
                {
                    ReferenceDatabaseCategory subCategory = item as ReferenceDatabaseCategory;
                    Serialize(subCategory, DatabasePath.BuildPath(categoryPath, subCategory.Name), ref serialization);
                    continue;
                }
                
                ReferenceDatabaseEntry entry = item as ReferenceDatabaseEntry;
                if (entry.Reference.IsUserAdded)
                {
                    XElement entryElement = entry.Reference.MetaDescription;
                    // Entries at the root get no Category attribute; on reload they go back to the
                    // root.
                    if (!string.IsNullOrWhiteSpace(categoryPath))
                    {
                        entryElement.SetAttributeValue(XmlCategory, categoryPath);
                    }
                    serialization.Add(entryElement);
                }
            }
        }

		public const string XmlCategory = "Category";
		/// <summary>
		/// Element name of one serialized reference; ReferenceSpectrum.MetaDescription uses it as
		/// its root element.
		/// </summary>
		internal static readonly string XmlItemEntry = "Item";
		
        public XElement DatabaseMetadata
		{
			get
			{
                // A fresh element on every read, so callers can modify the result freely.
                XElement description = new XElement(s_OSA_ReferenceDatabase);
				Serialize(_references, string.Empty, ref description);
            	return description;
			}

			set 
			{
				// Null is ignored. Existing contents are not cleared, so loaded entries are added
				// to whatever is already present.
				if (value == null)
				{
					return;
				}

				ReferenceFactory refFactory = new ReferenceFactory();
				foreach(XElement singleReference in value.Elements(XmlItemEntry))
				{
					// No directory is given. The factory returns null for an unknown Type, and
					// such items are skipped; duplicates are dropped silently by InsertReference.
					IReference newReference = refFactory.CreateReference(singleReference, null);
					if (newReference != null)
					{
                        XAttribute category = singleReference.Attribute(XmlCategory);
                        // A missing or invalid Category attribute places the reference at the
                        // root.
                        if (category != null && DatabasePath.IsValid(category.Value))
                        {
                            InsertReference(newReference, category.Value);
                        }
                        else
                        {
						    InsertReference(newReference);
                        }
					}
				}
			}
		}
#endregion // Accessors


#region Supporting functions
		private bool Find(IReference needle)
		{
			return _references.Contains(needle);
		}

        /// <summary>
        /// CallerMemberName fills in the calling member's name, for example "DeleteCategory", as
        /// the property name.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void RegisterForNotifyPropertyChanged(IReference reference, bool register)
        {
            // References that do not implement INotifyPropertyChanged are stored without any
            // forwarding.
            INotifyPropertyChanged changingReference = reference as INotifyPropertyChanged;
            if (changingReference == null)
            {
                return;
            }

            if (register)
            {
                changingReference.PropertyChanged += PropertyChangedOnMember;
            }
            else
            {
                changingReference.PropertyChanged -= PropertyChangedOnMember;
            }         
        }

        private void PropertyChangedOnMember(object sender, PropertyChangedEventArgs e)
        {
            // Forwards with the reference as sender, not the database, so subscribers can tell
            // which reference changed.
            PropertyChanged?.Invoke(sender, e);
        }
#endregion
	}
}
