using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleLin.Spectroscopy.Database
{
    /// <summary>
    /// Immutable type which identifies a category path in the ReferenceDatabase
    /// </summary>
    /// <remarks>
    /// An arbitrary number of category names may be stringed together to form a path, but in practice only two (major and minor)
    /// are permitted.  Example::  Raman/EtOH.  
    /// Separations are identified by forward slashes.
    /// </remarks>
    public struct DatabasePath : IEquatable<DatabasePath>
    {
        /// <summary>
        /// Components are split on '/' only; e.g. "Raman/EtOH" yields two parts.
        /// </summary>
        static readonly char CategorySeparator = '/';
        
        /// <summary>
        /// Determines whether a given string is a valid component of a database path.
        /// </summary>
        /// <param name="category">the string to validate</param>
        /// <returns>True if <paramref name="category"/> could be a category name, otherwise false</returns>
        public static bool IsValid(string category)
        {
            // Null, empty and whitespace-only strings are invalid and produce an empty path.
            return false == string.IsNullOrWhiteSpace(category);
        }
        
		public DatabasePath(string category)
		{
			if (IsValid(category))
			{
			// Splitting keeps empty parts, so "a//b" gives three parts, one of them empty.
			_categories = category.Split(new char[] { CategorySeparator });
			}
			else
			{
			_categories = null;
			}
		}
		
		/// <summary>
		/// Helper method to construct a database path from its parts.
		/// </summary>
		/// <param name="firstCategory">The major category name</param>
		/// <param name="secondCategory">The minor category name</param>
		/// <returns>The database path delimited by category separators</returns>
		public static string BuildPath(string firstCategory, string secondCategory)
		{
            // If either side is blank the other is returned unchanged, so no leading or trailing
            // separator appears.
            if (string.IsNullOrWhiteSpace(firstCategory))
            {
                return secondCategory;
            }
            else if (string.IsNullOrWhiteSpace(secondCategory))
            {
                return firstCategory;
            }
			
			return firstCategory + CategorySeparator.ToString() + secondCategory;
		}
		
		private string[] _categories;
		
		/// <summary>
		///  A path with no categories, e.g. it doesn't represent anything.  
		/// </summary>
		public static DatabasePath EmptyCategory
		{
            get
            {
                DatabasePath emptyCategory = new DatabasePath(null);
                return emptyCategory;
            }
		}
		
		/// <summary>
		/// True if this category is an empty category, false otherwise
		/// </summary>
		public bool Empty
		{
            get
            {
                return (null == _categories);
            }
		}
		
		/// <summary>
		/// An explicit coversion of a category into the collection of strings that make up that category.
		/// </summary>
		/// <returns>a collection of strings that make up this category.</returns>
		public IList<string> Parts
		{
            get
            {
                // Null for an empty path, not an empty list.
                return _categories;
            }
		}
		
		public override string ToString()
		{
            if (Empty)
            {
                return string.Empty;
            }
            else
            {
                return string.Join(CategorySeparator.ToString(), _categories);
            }
		}
		
        public override bool Equals(object obj)
        {
            return (obj is DatabasePath) && this.Equals((DatabasePath)obj);
        }
        
        public static bool operator==(DatabasePath firstCategory, DatabasePath secondCategory)
        {
            return firstCategory.Equals(secondCategory);
        }
        
        public static bool operator!=(DatabasePath firstCategory, DatabasePath secondCategory)
        {
            return !firstCategory.Equals(secondCategory);
        }
        
        /// <summary>
        /// Consistent with Equals, which compares the joined string; empty paths hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (Empty)  // are we an empty category??
            {
                return 0;
            }
            else
            {
                return ToString().GetHashCode();
            }
        }
        
        /// <summary>
        /// Strict Equality operator for <see cref="DatabasePath.DatabasePath"/> instances.  Valid only are on two equal structures.
        /// </summary>
        /// <param name="other">another DatabasePath</param>
        /// <returns>true on equivalent structures.</returns>
        public bool Equals(DatabasePath other)
        {
            if (Empty && other.Empty)
            {
                return true;
            }
            
            // Ordinal string comparison, so names differing only in case are different paths.
            return this.ToString().Equals(other.ToString());
        }
	}
}
