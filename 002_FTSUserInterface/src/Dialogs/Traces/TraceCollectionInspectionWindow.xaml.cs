/*
 * Window code that gives the window a trace inspection view model as its data context and restores
 * the saved size and position on opening. The close button handler saves them before closing.
 */
using System.Windows;
using System.Windows.Controls;
using RalleLin;

namespace FTSUserInterface.Dialogs.Traces
{
    /// <summary>
    /// Interaction logic for TraceCollectionInspectionWindow.xaml
    /// </summary>
    public partial class TraceCollectionInspectionWindow : Window 
    {
        public TraceCollectionInspectionWindow(ITraceCollection inputTraces, DisplayView view)
        {
            InitializeComponent();

            DataContext = new TraceCollectionInspectionViewModel(inputTraces, view);

            WindowSettings.RestoreWindowSizeAndLocation(this);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            WindowSettings.SaveWindowSizeAndLocation(this);

            Close();
        }
    }
}
