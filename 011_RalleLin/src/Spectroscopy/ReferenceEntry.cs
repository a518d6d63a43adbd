/*
 * Wraps a reference database item, passed in as any object, so callers can read its name and tell
 * categories from single references. Single entries expose their reference and its runtime type,
 * and categories expose their children, each wrapped in a new ReferenceEntry.
 */
using System;
using System.Collections.Generic;
using RalleLin.Spectroscopy.Database;

namespace RalleLin.Spectroscopy
{
    public struct ReferenceEntry
    {
        private IReferenceDatabaseItem _entry;

        public ReferenceEntry(object entry)
        {
            // If entry does not implement IReferenceDatabaseItem, the cast leaves _entry null, and
            // reading Name or IsCategory then throws NullReferenceException.
            _entry = entry as IReferenceDatabaseItem;
        }

        public String Name
        {
            get
            {
                return _entry.Name;
            }
        }

        public Boolean IsCategory
        {
            get
            {
                return _entry.IsCategory;
            }
        }



        public Type TypeOfReference
        {
            get
            {
                ReferenceDatabaseEntry databaseReference = _entry as ReferenceDatabaseEntry;
                // Categories, and any other item that is not a ReferenceDatabaseEntry, give null
                // here instead of throwing.
                if (null == databaseReference)
                {
                    return null;
                }
                return databaseReference.Reference.GetType();
            }
        }

        public IReference Contents
        {
            get
            {
                if (IsCategory)
                {
                    throw new System.InvalidOperationException("Cannot get the contents of a category entry.");
                }
                return (_entry as ReferenceDatabaseEntry).Reference;
            }
        }

        public IEnumerable<ReferenceEntry> GetContents()
        {
            if (false == IsCategory)
            {
                throw new System.InvalidOperationException("Cannot get the contents of a single reference entry.");
            }
            ReferenceDatabaseCategory categoryItem = _entry as ReferenceDatabaseCategory;
            // Children are copied into a new list, so the set returned is fixed when this method
            // is called.
            List<ReferenceEntry> results = new List<ReferenceEntry>();
            foreach (IReferenceDatabaseItem item in categoryItem.ListAll())
            {
                results.Add(new ReferenceEntry(item));
            }
            return results;
        }


        
    }
}
