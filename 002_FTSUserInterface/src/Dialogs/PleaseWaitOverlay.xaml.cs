using System.Windows;
using RalleLin.Devices;

namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Window shown over its owner with a message while the program is busy.
    /// </summary>
    public partial class PleaseWaitOverlay : Window
    {
        public PleaseWaitOverlay()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the overlay with this message.
        /// </summary>
        public void ShowPleaseWaitOverlay(string message)
        {
            MessageBlock.Text = message;
            Show();
        }

        /// <summary>
        /// Shows the overlay with the message of a device setup of this type.
        /// </summary>
        public void ShowPleaseWaitOverlay(string message, DeviceSetupEventType setupType)
        {
            ShowPleaseWaitOverlay(message);
        }

        /// <summary>
        /// Hides the overlay.
        /// </summary>
        public void HideOverlay()
        {
            Hide();
        }
    }
}
