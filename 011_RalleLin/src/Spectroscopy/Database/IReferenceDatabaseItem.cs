using RalleLin.Spectroscopy;

namespace RalleLin.Spectroscopy.Database
{
    /// <summary>
    /// Node of the database tree: a category holds other items, and a plain reference item counts
    /// as 1.
    /// </summary>
    interface IReferenceDatabaseItem
    {
        /// <summary>
        /// Specifies whether this item is a container for other items.
        /// </summary>
        bool IsCategory { get; }
        
        bool Contains(IReference needle);

        /// <summary>
        /// Returns the number of children, 1 if this is not a category item.
        /// </summary>
        int Count { get; }

        string Name { get; }
    }
}
