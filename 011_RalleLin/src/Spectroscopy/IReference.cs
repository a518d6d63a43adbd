using System;
using System.Xml.Linq;

namespace RalleLin.Spectroscopy
{
    /// <summary>
    /// Encapsulates information about a reference which can be used for a calibration.
    /// </summary>
    public interface IReference
    {
        /// <summary>
        /// The name of a computer-readable type name of the reference. It is used for creating a new reference object of
        /// the specific type for reading and completing.
        /// </summary>
        string ReferenceTypeName { get; }
        /// <summary>
        /// Get name of the reference gas.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// Chemical information about associated molecule.
        /// </summary>
        MoleculeInfo ChemicalInformation { set; get; }
        /// <summary>
        /// Absolute path and filename, read only
        /// </summary>
        string FileName { get; set; }
        /// <summary>
        /// Source of the data, used as a short description where the data was originally obtained from.
        /// </summary>
        string Source { get; }
        /// <summary>
        /// Minimum wavenumber in nm^-1
        /// </summary>
        double MinimumWavenumber { get; }
        /// <summary>
        /// Maximum wavenumber in nm^-1
        /// </summary>
        double MaximumWavenumber { get; }
        /// <summary>
        /// A Boolean flag which specifies whether this reference its data or information was entered by the user, or if
        /// it was read from a file shipped with the software.
        /// </summary>
        bool IsUserAdded { get; set; }
        /// <summary>
        /// A Boolean flag which specifies whether this reference has valid information instead of NaN for its spectral range.
        /// </summary>
        bool IsLoaded { get; }
        /// <summary>
        /// Load the reference and read all necessary information synchronously. This marks IsLoaded to true and 
        /// allows further operation like applying the reference to a calibration.
        /// </summary>
        /// <returns>True if successful, false otherwise</returns>
        bool Load();
        /// <summary>
        /// We need to give the database a chance to store some meta data of the file without them needing to supply a serialize/deserialize function
        /// in the format that the database uses to store it.
        /// </summary>
        XElement MetaDescription { get; set; }
    }
}
