using System.ComponentModel;
using System.Drawing;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// This interface belongs to the Chromaticity Control. It is the interface
    /// of the control, not of the Analysis
    /// </summary>
    public interface IChromaticityPlotControl : INotifyPropertyChanged
    {

        /// <summary>
        /// Point selected in the plot, in the coordinates of SelectedColorSpace.
        /// </summary>
        PointF SelectedPoint { get; set; }

        /// <summary>
        /// The color space whose coordinates SelectedPoint uses.
        /// </summary>
        ColorSpace SelectedColorSpace { get; set; }

    }
}
