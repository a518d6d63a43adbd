/*
 * Shows a progress window for a long operation. It is driven either by an IBackgroundWorker passed
 * to the constructor or, with the parameterless constructor, by download callbacks through
 * IDownloadProgressReceiver. Both paths use DisplayPercentDone for updates and
 * CloseDialogOnCompletion to finish. The window binds to itself, and the taskbar value and state
 * bindings are refreshed through NotifyPropertyChanged with an empty name. _userClosedUsingXButton
 * tells a user close apart from a programmatic one, so that only a user close cancels and
 * unsubscribes the worker.
 */
#pragma warning disable CS1591
namespace FTSUserInterface.Dialogs
{
    using System.ComponentModel;
    using Network;
    using RalleLin.Threading;
    using System.Windows;
    using System.Windows.Shell;

    public partial class ProgressDialog : Window, IDownloadProgressReceiver, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by the cancel button only when no worker is attached. The empty default delegate
        /// lets it be invoked without a null check.
        /// </summary>
        public event System.EventHandler CancelDownload = delegate { };

        /// <summary>
        /// Creates an progress dialog that is tied to an external source.
        /// </summary>
        /// <param name="backgroundWorker">The external source that drives this dialog's progress.</param>
        public ProgressDialog(IBackgroundWorker backgroundWorker)
        {
            InitializeComponent();

            _backgroundWorker = backgroundWorker;
            // Any close counts as a user close until CloseDialogOnCompletion clears this flag.
            _userClosedUsingXButton = true;
            _backgroundWorker.ProgressChanged += OnProgressChanged;
            _backgroundWorker.RunWorkerCompleted += OnCalculationDone;

            DataContext = this;
            SetProgressState(TaskbarItemProgressState.Normal);
        }

        /// <summary>
        /// Creates an progress dialog that is tied to a manual source.
        /// </summary>
        public ProgressDialog()
        {
            InitializeComponent();

            _backgroundWorker = null;
            _userClosedUsingXButton = true;
            DataContext = this;
            SetProgressState(TaskbarItemProgressState.Normal);
        }

        public string OperationDescription
        {
            get
            {
                return _operationDescription;
            }
            set
            {
                _operationDescription = value;
                // The title shows only the description until SetText appends the status text.
                Title = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty property name tells WPF bindings that every property may have changed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OnUpdateProgress(double percentProgress, DownloadProgress progress)
        {
            // The fractional part is truncated, so 42.9 is shown as 42.
            DisplayPercentDone((int)percentProgress);
        }

        public void OnDownloadComplete(string localFileName)
        {
            CloseDialogOnCompletion();
        }

        private void CloseDialogOnCompletion()
        {
            SetProgressState(TaskbarItemProgressState.None);
            // Cleared before Close so that Window_Closing, which Close raises, does not cancel the
            // worker.
            _userClosedUsingXButton = false;
            Close();
        }

        public void OnDownloadFailed(bool cancelled)
        {
            CloseDialogOnCompletion();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With a worker attached, cancellation is requested and the finish arrives later
            // through OnCalculationDone. Otherwise, cancellation is left to the CancelDownload
            // listeners.
            if (_backgroundWorker != null)
                _backgroundWorker.CancelAsync();
            else
                CancelDownload(this, System.EventArgs.Empty);
        }

        private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            DisplayPercentDone(e.ProgressPercentage);
        }

        private void DisplayPercentDone(int percentDone)
        {
            // For example, 42 produces "42 % Complete.".
            SetText(string.Format("{0:D} % Complete.", percentDone));
            progressBar.Value = percentDone; 
            // TaskBarValue is derived from the progress bar and raises no change of its own, so
            // all bindings are refreshed here.
            NotifyPropertyChanged("");
        }

        private void SetProgressState(TaskbarItemProgressState newState)
        {
            TaskBarProgressState = newState;
            NotifyPropertyChanged("");
        }

        public double TaskBarValue
        {
            get
            {
                // Maps the bar's 0 to 100 range onto 0 to 1, so 42 becomes 0.42.
                return progressBar.Value / 100.0;
            }
        }

        public TaskbarItemProgressState TaskBarProgressState { get; set; }

        private void OnCalculationDone(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                SetText("Operation Canceled");
            else
                SetText("Operation Done.");

            // Unsubscribes before closing. Window_Closing then skips its own cleanup, because
            // CloseDialogOnCompletion clears the user-close flag.
            DeregisterFromBackgroundWorker();
            CloseDialogOnCompletion();
        }

        private void DeregisterFromBackgroundWorker()
        {
            // Requires a worker; both callers reach this only when one was supplied.
            _backgroundWorker.ProgressChanged -= OnProgressChanged;
            _backgroundWorker.RunWorkerCompleted -= OnCalculationDone;
        }

        private void SetText(string text)
        {
            lbl_percentComplete.Content = text;
            Title = OperationDescription + " " + text;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Only a user close with a worker attached cancels the running operation. Completion
            // paths close without cancelling.
            if (_userClosedUsingXButton && _backgroundWorker != null)
            {
                _backgroundWorker.CancelAsync();
                DeregisterFromBackgroundWorker();
            }
        }

        private IBackgroundWorker _backgroundWorker;
        private bool _userClosedUsingXButton;
        private string _operationDescription;
    }
}
