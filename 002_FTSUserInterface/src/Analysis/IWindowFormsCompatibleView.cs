using System.Windows;

namespace FTSUserInterface.Analysis
{
    /// <summary>
    /// Interface for objects to be nested inside the common Cockpit/Standalone User Control used for Windows Forms return type
    /// and use within the FTS desktop application.
    /// </summary>
    public interface IWindowFormsCompatibleView
    {
        /// <summary>
        /// Return type of ForHost for the objects currently defined at Main /ThorSpectraUI/ProductSpecificControls/CockpitMaster.xaml.
        /// </summary>
        FrameworkElement WPFComponent { get; }

    }
}
