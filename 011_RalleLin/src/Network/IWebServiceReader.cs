using System;
using System.Xml;

namespace RalleLin.Network
{
    /// <summary>
    /// Returns a whole parsed document in one call, with no size query or partial read as in
    /// INetworkFileReader.
    /// </summary>
    public interface IWebServiceReader
    {
        /// <summary>
        /// Read the XML at the provided URL and return as XmlDocument
        /// </summary>
        /// <param name="url">URL of an XML file</param>
        /// <returns>XmlDocument from the given URL</returns>
        XmlDocument Read(Uri url);
    }
}
