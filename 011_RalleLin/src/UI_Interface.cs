using RalleLin.Data;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace RalleLin
{
    /// <summary>
    /// Defines an area without control at upper left of drawn traces - this is the area used for the tool tip. Unobstrauctive.
    /// Analysis panel will not cover this area. Tooltip will move down if analysis panel covers the full screen. Tooltip
    /// will not cover analysis panel when drawn in upper left corner.
    /// </summary>
    public enum LegendShowOption
    {
        Off,
        Name, // Replace by name
        Comment, // Replace by comment
        FileName, // Show name
        SensitivityMode, // Show Mode
        ResolutionMode, // Show Resolution (Mode)
    }

    public enum ImageFileFormat
    {
        /// <summary>
        /// Members map to ordinals in order, which scripts pass as values (PNG is 0).
        /// </summary>
        PNG,
        JPG,
        BMP,
    }

    public enum MovableMarker
    {
        /// <summary>
        /// Line is a vertical bar and Level is a horizontal bar.
        /// </summary>
        Line,
        Level
    }
}
