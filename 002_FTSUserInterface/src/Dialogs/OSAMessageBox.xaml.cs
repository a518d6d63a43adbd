using System.Windows;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Represents a Message Box that can display a message and resond to buttons clicks.
    /// </summary>
    public partial class OSAMessageBox
    {
        /// <summary>
        /// With this constructor the message and title stay empty until they are set through the
        /// properties.
        /// </summary>
        public OSAMessageBox()
        {
            InitializeComponent();
        }

        public OSAMessageBox(string message, string title)
        {
            InitializeComponent();
            Message = message;
            Title = title;
        }

        public OSAMessageBox(string message, string title, string acceptButtonText, string cancelButtonText)
        {
            InitializeComponent();
            Message = message;
            Title = title;
            AcceptButtonText = acceptButtonText;
            CancelButtonText = cancelButtonText;
        }

        /// <summary>
        /// Initialize a MesageBox with an owner, message, and buttons.
        /// </summary>
        /// <param name="owner">The parent window for the Message Box</param>
        /// <param name="message">The message that will be contained in the Message Box</param>
        /// <param name="title">The title of the Meassage Box</param>
        /// <param name="acceptButtonText">The text to display for the Accept Button</param>
        /// <param name="cancelButtonText">The text to display for the Cancel Button</param>
        public OSAMessageBox(Window owner, string message, string title, string acceptButtonText, string cancelButtonText)
        {
            // A null owner leaves Owner unset, so the CenterOwner startup location has no window
            // to centre on.
            InitializeComponent();
            if (owner != null)
                Owner = owner;
            Message = message;
            Title = title;
            AcceptButtonText = acceptButtonText;
            CancelButtonText = cancelButtonText;
        }

        /// <summary>
        /// Gets and sets the Message Box's Accept Button display text.
        /// </summary>
        public string AcceptButtonText
        {
            // Reads back only string content. Content of any other type returns null.
            get => ApproveButton.Content as string;
            set => ApproveButton.Content = value;
        }

        /// <summary>
        /// Gets and sets the Message Box's Cancel Button display text.
        /// </summary>
        public string CancelButtonText
        {
            get => CancelButton.Content as string;
            set => CancelButton.Content = value;
        }

        /// <summary>
        /// Gets and sets the Message Box's message.
        /// </summary>
        public string Message
        {
            get => MessageBlock.Text;
            set => MessageBlock.Text = value;
        }

        /// <summary>
        /// Closes the dialog window and sets the DialogResult to true which represents the user accepting the action.
        /// </summary>
        /// <param name="sender">The object that caused the callback.</param>
        /// <param name="e">The event parameters.</param>
        private void ApproveButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return true when the user accepts.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Closes the dialog window and sets the DialogResult to false which represents the user rejecting the action.
        /// </summary>
        /// <param name="sender">The object that caused the callback.</param>
        /// <param name="e">The event parameters.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to false makes ShowDialog return false, so callers can tell a
            // rejection apart from an acceptance.
            DialogResult = false;
            Close();
        }
    }
}
