using System.Windows;
using System.Windows.Forms;

namespace RalleLin.UserInterface
{
    /// <summary>
    /// Supplies the view both as a WinForms Control and as a WPF FrameworkElement for hosting.
    /// </summary>
    public interface IWinFormsCompatibleView
    {
        /// <summary>
        /// Returns a WinForms control to be consumed by a WFH view. 
        /// </summary>
        Control WindowsFormsComponent { get; }

        /// <summary>
        /// Returns a WPF control to be consumed by a WFH view.
        /// </summary>
        FrameworkElement WPFComponent { get; }
    }
}
