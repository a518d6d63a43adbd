/*
 * Declares the display part of the main window, which holds Windows Forms controls.
 */
using System.Windows.Forms;

namespace FTSUserInterface.MainWindow
{
    public interface IDisplayArea
    {
        bool Show { get; set; }

        void Add(Control item);
        void Remove(Control item);
    }
}
