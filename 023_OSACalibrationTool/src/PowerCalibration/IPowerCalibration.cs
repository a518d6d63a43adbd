/*
 * Contract for a power calibration that can render itself as XML.
 */
using System.Xml.Linq;

namespace OSACalibrationTool.PowerCalibration
{
    public interface IPowerCalibration
    {
        XElement Serialize();
    }
}
