using System.Xml.Linq;


namespace FTSUserInterface
{
    /// <summary>
    /// Component whose settings round-trip through an XElement.
    /// </summary>
    public interface IConfigurableComponent
    {
        /// <summary>
        /// Gets or sets the XElement used to store the configuration.
        /// </summary>
        XElement Configuration { get; set; }
    }
}
