/*
 * Exposes a settable XML element holding a spectrum log's configuration.
 */
namespace SelteTia
{
    public interface ISpectrumLog
    {
        System.Xml.Linq.XElement Configuration { get; set; }
    }
}
