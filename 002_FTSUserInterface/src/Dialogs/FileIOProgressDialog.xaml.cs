/*
 * Shows the progress of a cancelable file operation both in a window and on the taskbar, with the
 * window's properties bound to the window itself. OnFileProgress is the entry point for progress
 * reports: it updates the percent, status and error text, closes the window through the captured
 * UI context on Canceled or Done, and switches to an error display on Error. The cancel command
 * either asks the operation to stop or, after an error, just closes the window. Window_Closing
 * uses _userClosedUsingXButton to tell apart a close that should cancel the operation from the
 * close that follows an error.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using RalleLin;
using RalleLin.FileIO;


namespace FTSUserInterface.Dialogs
{
    /// <summary>
    /// Interaction logic for FileIOProgressDialog.xaml
    /// </summary>
    public partial class FileIOProgressDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The operation to cancel; it may be null, which disables the cancel command.
        /// </summary>
        private readonly CancelableOperation _ioOperation;
        /// <summary>
        /// Context of the thread that built the window, used to run Close when a progress report
        /// asks for it.
        /// </summary>
        private readonly SynchronizationContext _uiContext;

        /// <summary>
        /// Starts true, so any close cancels the operation; only CancelCurrentIO clears it, after
        /// an error.
        /// </summary>
        private bool _userClosedUsingXButton;
        private string _errorMessage;
        private string _operationDescription;
        private double _percentProgress;
        private FileIOProgressStatus _currentStatus;
        private string _cancelButtonTitle;


        public FileIOProgressDialog(CancelableOperation operation, string operationDescription)
        {
            InitializeComponent();
            _ioOperation = operation;
            _userClosedUsingXButton = true;
            _operationDescription = operationDescription;
            // Captured here, so the dialog must be created on the UI thread for later closes to be
            // marshalled to that thread.
            _uiContext = SynchronizationContext.Current;

            PercentProgress = 0;
            CurrentStatus = FileIOProgressStatus.InProgress;
            ErrorMessage = string.Empty;
            CancelButtonTitle = "Cancel";
            DataContext = this;

            SetProgressState(TaskbarItemProgressState.Normal);
        }

        /// <summary>
        /// Raises TaskBarProgressState, so the taskbar binding picks up later changes.
        /// </summary>
        private void SetProgressState(TaskbarItemProgressState newState)
        {
            TaskBarProgressState = newState;
            NotifyPropertyChanged("TaskBarProgressState");
        }

        #region Data Bound Properties

        public Visibility ShowErrorIcon
        {
            get
            {
                return (FileIOProgressStatus.Error == CurrentStatus) ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public string WindowTitle
        {
            get
            {
                return _operationDescription + StatusMessage;
            }
        }

        public double PercentProgress
        {
            get
            {
                return _percentProgress;
            }
            // One change also raises TaskBarValue, StatusMessage and WindowTitle, since all three
            // are computed from it.
            private set
            {
                _percentProgress = value;
                NotifyPropertyChanged("PercentProgress");
                NotifyPropertyChanged("TaskBarValue");
                NotifyPropertyChanged("StatusMessage");
                NotifyPropertyChanged("WindowTitle");
            }
        }

        public double TaskBarValue
        {
            get
            {
                // Maps the percent to the 0 to 1 fraction the taskbar expects; for example, 45
                // becomes 0.45.
                return (_percentProgress / 100.0);
            }
        }

        public TaskbarItemProgressState TaskBarProgressState
        {
            get;
            set;
        }

        public FileIOProgressStatus CurrentStatus
        {
            get
            {
                return _currentStatus;
            }
            // Notifications fire only when the status actually changes.
            private set
            {
                if (value != _currentStatus)
                {
                    _currentStatus = value;
                    NotifyPropertyChanged("CurrentStatus");
                    NotifyPropertyChanged("ShowErrorIcon");
                    NotifyPropertyChanged("StatusMessage");
                    NotifyPropertyChanged("WindowTitle");
                }
            }
        }

        public string CancelButtonTitle
        {
            get
            {
                return _cancelButtonTitle;
            }
            private set
            {
                if (value != _cancelButtonTitle)
                {
                    _cancelButtonTitle = value;
                    NotifyPropertyChanged("CancelButtonTitle");
                }
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            // Null values are ignored, so a report with a null message keeps the last error text.
            private set
            {
                if (value != null && (!value.Equals(_errorMessage)))
                {
                    _errorMessage = value;
                    NotifyPropertyChanged("ErrorMessage");
                    NotifyPropertyChanged("StatusMessage");
                    NotifyPropertyChanged("WindowTitle");
                }
            }
        }

        /// <summary>
        /// Text appended to the operation description in WindowTitle; for example, 45 while in
        /// progress shows "45 % Complete", and an error with blank text shows "Operation Failed! ".
        /// </summary>
        public string StatusMessage
        {
            get
            {
                if (CurrentStatus == FileIOProgressStatus.InProgress)
                {
                    return string.Format("{0:F0} % Complete", PercentProgress);
                }

                if (FileIOProgressStatus.Canceled == CurrentStatus)
                {
                    return "Operation Canceled";
                }

                if (FileIOProgressStatus.Done == CurrentStatus)
                {
                    return "Operation Success!";
                }

                if (FileIOProgressStatus.Error == CurrentStatus)
                {
                    return string.IsNullOrWhiteSpace(ErrorMessage) ? "Operation Failed! " : ErrorMessage;
                }

                return string.Empty;
            }
        }

        #endregion

        #region Notify Property Change

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region UI Event Callback

        /// <summary>
        /// Closing the window yourself marks the status Finished and then requests cancellation, so
        /// an operation that is still running is asked to stop. Close is not called again here,
        /// since that throws while the window is closing.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_userClosedUsingXButton)
            {
                CurrentStatus = FileIOProgressStatus.Done;
                _ioOperation?.Cancel();
            }
        }

        #endregion


        public void OnFileProgress(object sender, FileIOProgressEventArgs e)
        {
            // The progress is truncated to a whole number; for example, 45.7 becomes 45.
            PercentProgress = (int)e.Progress;
            CurrentStatus = e.Status;
            ErrorMessage = e.Message;

            if (FileIOProgressStatus.Canceled == CurrentStatus ||
              FileIOProgressStatus.Done == CurrentStatus)
            {
                SetProgressState(TaskbarItemProgressState.None);
                // Send runs Close synchronously on the captured UI context; because the flag is
                // still true, Window_Closing then also sets the status to Done and calls Cancel on
                // the operation.
                _uiContext.Send(CloseDialog, null);
            }
            else if (FileIOProgressStatus.Error == CurrentStatus)
            {
                // After an error the window stays open, and the button now closes it instead of
                // canceling.
                CancelButtonTitle = "Close";
                SetProgressState(TaskbarItemProgressState.Error);
            }
        }

        private void CloseDialog(object state)
        {
            this.Close();
        }

        /// <summary>
        /// In the Error state the flag is cleared first, so the close does not call Cancel on the
        /// operation. Otherwise this only asks the operation to stop, and the window stays open
        /// until a later Canceled or Done report closes it; when there is no operation, it closes
        /// directly.
        /// </summary>
        private void CancelCurrentIO()
        {
            if (FileIOProgressStatus.Error == CurrentStatus)
            {
                _userClosedUsingXButton = false;
                Close();
                return;
            }

            if (_ioOperation != null)
            {
                _ioOperation.Cancel();
            }
            else
            {
                Close();
            }
        }

        private bool CanCancelCurrentIO()
        {
            return (_ioOperation != null);
        }

        /// <summary>
        /// Each read returns a new RelayCommand, which is enabled only when an operation was
        /// supplied.
        /// </summary>
        public ICommand CancelOperation
        {
            get
            {
                return new RelayCommand(CancelCurrentIO,
                                      CanCancelCurrentIO);
            }
        }
    }
}
