/*
 * Code-behind for a reference view control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace FTSUserInterface.Dialogs.Spectroscopy
{
    /// <summary>
    /// Interaction logic for ReferenceViewControl.xaml
    /// </summary>
    public partial class ReferenceViewControl : UserControl
    {
        public ReferenceViewControl()
        {
            InitializeComponent();
        }
    }
}
