using System;
using System.Xml.Linq;

namespace RalleLin.Settings
{
    /// <summary>
    /// SerializedName gives the owning property's name, not the class name, and Serialize writes
    /// under that name. DeSerialize must accept what Serialize wrote. Clone comes from ICloneable
    /// and returns object.
    /// </summary>
    public interface UserSettingsElement : ICloneable
    {
        /// <summary>
        /// Provides the name of this element for XML serialization. The name to be returned matches the name of 
        /// a 'property' and not the class name
        /// </summary>
        /// <returns>The element name for serialization.</returns>
        string SerializedName();

        /// <summary>
        /// Serializes the given settings object, using the provided name, where the name should be the name of the property that this object is assigned to
        /// and not its type name!
        /// </summary>
        XElement Serialize();

        /// <summary>
        /// Restores this setting from an XML serialization.
        /// </summary>
        /// <param name="serialization">The XML serialization as a result from a previous serialization of this object type.</param>
        void DeSerialize(XElement serialization);
    }
}
