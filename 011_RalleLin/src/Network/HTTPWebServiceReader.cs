/*
 * Fetches a URL over HTTP and parses the body as XML, skipping any text before the XML
 * declaration; every failure, from network errors to parse errors, comes back as null.
 */
namespace RalleLin.Network
{
    using System;
    using System.Xml;
    using System.Net;
    using System.Net.Security;
    using System.IO;

    public class HTTPWebServiceReader : IWebServiceReader
    {
        public HTTPWebServiceReader()
        {
            ApplicationConfiguration.UseUnsafeHeaderParsing = true;
        }

        public XmlDocument Read(Uri url)
        {
            //This part tries to add support for TLS 1.2. TLS 1.0 seems to be deprecated now. If a company's
            //domain gets blacklisted or red-listed in the new browsers, this will help.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            WebRequest request = WebRequest.Create(url);
            // Timeout is in milliseconds, so a response has 30 seconds to arrive.
            request.Timeout = 30000;
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string content = reader.ReadToEnd();

                        // If the body has no "<?xml", IndexOf returns -1 and Substring throws,
                        // which the catch turns into a null result.
                        int startOfXml = content.IndexOf("<?xml");
                        content = content.Substring(startOfXml);
                        content = content.Trim();
                        XmlDocument returnDoc = new XmlDocument();
                        // With no resolver, LoadXml does not fetch external DTDs or entities
                        // referenced by the response.
                        returnDoc.XmlResolver = null;
                        returnDoc.LoadXml(content);

                        return returnDoc;
                    }
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
