using RalleLin.Spectroscopy.Database;
using System.Collections;
using System.Xml.Linq;
using System.ComponentModel;
using System.Collections.Generic;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Encapsulates a database of available calibration references.
    /// </summary>
    public interface IReferenceDatabase : IEnumerable, INotifyPropertyChanged
    {
        /// <summary>
        /// Insert a new reference entry to read and prepare the reference. This can only be used for immediate loading, the
        /// reference is not registered with the database.
        /// </summary>
        /// <param name="reference">A new reference which will not be registered with the database.</param>
        /// <returns>True if the reference was successfully inserted.</returns>
        bool InsertReference(IReference reference);
        /// <summary>
        /// Insert a new reference entry into the specified category. If the requested category does not exist, it 
        /// will be created.
        /// </summary>
        /// <param name="reference">The reference to insert.</param>
        /// <param name="category">The category into which to insert the reference into.</param>
        /// <returns>True if the reference was successfully inserted.</returns>
        bool InsertReference(IReference reference, string category);
        /// <summary>
        /// Insert an additional reference entry after another.
        /// </summary>
        /// <param name="reference">The reference to insert</param>
        /// <param name="relativeReference">The reference after which to insert the reference</param>
        /// <returns>True if the reference was successfully inserted</returns>
        bool InsertReferenceAfter(IReference reference, IReference relativeReference);
        /// <summary>
        /// Insert an additional reference entry before another.
        /// </summary>
        /// <param name="reference">The reference to insert.</param>
        /// <param name="relativeReference">The reference before which to insert the reference.</param>
        /// <returns>True if the reference was successfully.</returns>
        bool InsertReferenceBefore(IReference reference, IReference relativeReference);
        /// <summary>
        /// Removes a reference from the database.
        /// </summary>
        /// <param name="reference">The reference to delete</param>
        /// <returns>True if the reference was successfully removed.</returns>
        bool RemoveReference(IReference reference);

        /// <summary>
        /// Creates a new and empty category.
        /// </summary>
        /// <param name="name">Name of the new category.</param>
        void CreateCategory(string name);

        /// <summary>
        /// Creates a new category from the given reference.
        /// </summary>
        /// <param name="name">The name of the new category.</param>
        /// <param name="reference">The reference to use to create a new category from.</param>
        void CreateCategory(string name, IReference reference);
        
        /// <summary>
        /// Updates an entry with the specified reference, to reflect potential changes to the reference's location
        /// </summary>
        /// <param name="reference">The entry to be updated.</param>
        /// <param name="category">The new category of where the reference might be in now.</param>
        void UpdateCategory(IReference reference, string category);
        /// <summary>
        /// Renames an existing category without modifying its contents.
        /// </summary>
        /// <param name="oldName">The category to be renamed</param>
        /// <param name="newName">The new name of the category.</param>
        void RenameCategory(string oldName, string newName);
        /// <summary>
        /// Deletes a category.
        /// </summary>
        /// <param name="name">The category to remove.</param>
        /// <param name="removeOrphans">If true, contained references will also be removed. If false, they will
        /// be added to the new default category.</param>
        void DeleteCategory(string name, bool removeOrphans);

        /// <summary>
        /// InsertReference with a category creates a missing category itself. CreateCategory and
        /// RenameCategory return nothing, so check here when it matters whether a name is taken.
        /// The single-argument InsertReference does not register the reference with the database.
        /// DeleteCategory with removeOrphans false moves the contained references to the default
        /// category instead of dropping them.
        /// </summary>
        bool ExistsCategory(string name);
        /// <summary>
        /// Returns all entries in the database, running through all categories.
        /// </summary>
        IEnumerable<ReferenceEntry> ListEntries();

        /// <summary>
        /// Stored metainformation about the database, such as the creation user and date.
        /// </summary>
        XElement DatabaseMetadata { get; set; }
    }
}
