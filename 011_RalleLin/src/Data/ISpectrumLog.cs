using System.Xml.Linq;

namespace RalleLin.Data
{
    /// <summary>
    /// Interface of logging measured spectrum in buffers so that it can be save to disk by AutoSaveThread.
    /// </summary>
    public interface ISpectrumLog
    {
        /// <summary>
        /// XML setup of the log, read by the auto save thread when it writes buffered spectra.
        /// </summary>
        XElement Configuration { get; set; }
    }
}
