/*
 * Persists and restores data as a single XElement, with SaveXml returning a success flag.
 */
using System.Xml.Linq;


namespace FTSUserInterface.Controllers.FileIO
{
    public interface IFileDataController
    {
        bool SaveXml(XElement element);
        XElement LoadXml();
    }
}
