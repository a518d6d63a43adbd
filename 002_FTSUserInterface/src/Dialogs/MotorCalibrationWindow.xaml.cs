using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using RalleLin;

namespace FTSUserInterface.Dialogs
{
    public partial class MotorCalibrationWindow : Window
    {
        private readonly OSA device;
        private DispatcherTimer _timer;
        private int _elapsedSeconds;
        private Boolean _allowClosing = true;

        public MotorCalibrationWindow(OSA device)
        {
            this.device = device;
            InitializeComponent();
            
            // Subscribe to the status update event of the device
            this.device.GetDeviceInterface().OnMotorTriggStatus += StatusCallbackFromRunMotorTriggAlgorithm;
            Closing += MotorCalibrationWindow_Closing;

        }

        ~MotorCalibrationWindow()
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
           
            // Disable button to prevent multiple clicks
            RunButton.IsEnabled = false;
            RunButton.Content = "Running...";
            // Closing stays blocked until AsyncDone runs, so the status handler remains subscribed
            // while the algorithm is active.
            _allowClosing = false; // Prevent closing the window while running   

            // Start the async task
            RunMotorTriggAsync();
            _elapsedSeconds = 0;
            // A new timer is created per run and the previous one is not unsubscribed. The run
            // button stays disabled until AsyncDone, so only one run is active at a time.
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            _elapsedSeconds++;
            // Example: 125 elapsed seconds shows as 02:05.
            int minutes = _elapsedSeconds / 60;
            int seconds = _elapsedSeconds % 60;
            RunButton.Content = $"Running... {minutes:D2}:{seconds:D2}";
        }
        // Method to be called when async task completes
        public void AsyncDone()
        {
            // The continuation runs off the UI thread, so timer and button updates must go through
            // the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                // Stop the timer
                if (_timer != null && _timer.IsEnabled)
                {
                    _timer.Stop();
                }

                _allowClosing = true;
                // Reset button content and state
                RunButton.Content = "Run Find posTrigg";
                RunButton.IsEnabled = true;
            });
        }
        // Method to bring your window to the front
        public void BringToFront()
        {
            this.Activate();              // Gives focus and brings to top
        }
        public void RunMotorTriggAsync()
        {
           
            // The continuation always calls AsyncDone, whether the task faulted or not, so the
            // button and the closing gate are always restored.
            Task.Run(() => RunMotorTrigg()).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // Handle exceptions from the task
                    var ex = task.Exception.Flatten().InnerException;
                    MessageBox.Show("Error occurred: " + ex.Message);
                }

                AsyncDone();

            });
        }
        public int RunMotorTrigg()
        {
            int err = device.GetDeviceInterface().RunMotorTriggAlgorithm();

            // A nonzero return is treated as failure; only the message box reports it, and the
            // task still completes normally.
            if (err != 0)
            {
                // Show a safe message to the user
                Dispatcher.Invoke(() =>
                {
                    MessageBox.Show("Error in RunMotorTriggAlgorithm()");
                });


            }
            return err;
        }

        public void StatusCallbackFromRunMotorTriggAlgorithm(object sender, string message)
        {
            Dispatcher.Invoke(() =>
            {
                BringToFront();
                statusText.Text = message;
            });
        }
        private void MotorCalibrationWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_allowClosing)
            {
                // Closing is refused while a run is in progress.
                e.Cancel = true;  // Prevent window from closing
                return;
            }

            // Unsubscribe from events if any
            try
            {
                device.GetDeviceInterface().OnMotorTriggStatus -= StatusCallbackFromRunMotorTriggAlgorithm;


            }
            catch (Exception ex)
            {
                Console.WriteLine("Error unsubscribing to OnMotorTriggStatus: " + ex.Message);
            }
        }

    }
}
