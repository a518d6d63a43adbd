using System.Text;

namespace Thorlabs.SpectraData.Exchange
{
    /// <summary>
	/// Converts object into textual representation.
	/// </summary>
	public interface ITexturalRepresentation
    {
        /// <summary>
        /// Encodes the object into a CSV text.
        /// </summary>
        /// <param name="withHeader">Whether header should be included</param>
        /// <param name="columns">Number of columns</param>
        /// <returns>String Builder</returns>
        StringBuilder GetTextualRepresentation_CSV(bool withHeader, ref uint columns);
    }
}
