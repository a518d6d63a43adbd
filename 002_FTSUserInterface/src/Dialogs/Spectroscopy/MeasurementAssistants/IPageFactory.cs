/*
 * Declares a factory that returns a WPF Page looked up by its name.
 */
using System.Windows.Controls;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    interface IPageFactory
    {
        Page Get(string pageName);
    }
}
