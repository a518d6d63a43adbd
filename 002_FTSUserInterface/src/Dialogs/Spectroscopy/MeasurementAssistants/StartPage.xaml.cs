/*
 * Code-behind for the measurement assistant's start page; it only loads the XAML content.
 */
using FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants;
using System.Windows;
using System.Windows.Controls;

namespace FTSUserInterface.Dialogs.Spectroscopy.MeasurementAssistants
{
    public partial class StartPage : Page
    {
        public StartPage()
        {
            InitializeComponent();
        }
    }
}
