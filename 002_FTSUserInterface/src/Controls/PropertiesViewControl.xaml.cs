namespace FTSUserInterface.Controls
{
    /// <summary>
    /// Interaction logic for PropertiesViewControl.xaml
    /// </summary>
    public partial class PropertiesViewControl
    {
        /// <summary>
        /// Initializes a new instance of the PropertiesViewControl class.
        /// </summary>
        public PropertiesViewControl()
        {
            // There is no code-behind logic; all behaviour is defined in the XAML.
            InitializeComponent();
        }
    }
}
