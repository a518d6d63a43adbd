using System;
using System.Windows.Forms;
using FTSGUI;
using FTSUserInterface.LongTermTracking;
using RalleLin.Data;
using RalleLin.Devices;

namespace FTSGUIController.LongTermTracking
{
    /// <summary>
    /// Bridges device measurement events to one long-term experiment and the single
    /// TimeSeriesWindow that displays it; at most one window is tracked at a time.
    /// </summary>
    public class TimeSeriesController : LongTermMeasurementController
    {
        public EventHandler OnStartLongTermTest;
        public EventHandler OnExitLongTermTest;
        private TimeSeriesWindow m_window = null;

        private readonly AutoPowerDownDeviceDataListener m_deviceUpdate = 
            new AutoPowerDownDeviceDataListener();

        /// <summary>
        /// Constructor.
        /// </summary>
        public TimeSeriesController(RalleLin.LongTermTracking.ILongTermTest experiment) 
            : base(experiment)
        {
            // Subscribed once here and never removed, so the experiment keeps this controller
            // reachable for as long as the experiment lives.
            m_experiment.OnLongTermTestFinished += OnLongTermTestFinished;
        }

        /// <summary>
        /// Puts a new spectrum into the long term test,
        /// and updates any open TimeSeriesWindow.
        /// </summary>
        /// <param name="sender">Sender of message.</param>
        /// <param name="e">Data to be attached.</param>
        public virtual void OnNewSpectrumArrived(Object sender, TraceMeasuredEventArgs e)
        {
            // Data arriving while the experiment is stopped is dropped entirely, including the
            // power-down notification, so an idle device is not kept awake by it.
            if (m_experiment.Running)
            {
                // Marks the device as in use before the experiment reads from it.
                m_deviceUpdate.NotifyAutoPowerDownDeviceOfDataUse(e.Device, true);
                m_experiment.OnNewSpectrumArrived(e.Device);
                // Refresh follows the experiment update so the window draws the value just added.
                UpdateWindow();
            }
        }

        /// <summary>
        /// Puts a new value into the long term test,
        /// and updates any open TimeSeriesWindow.
        /// </summary>
        /// <param name="sender">Sender of message.</param>
        /// <param name="e">Data to be attached.</param>
        public virtual void OnNewSingleValueMeasured(Object sender, SingleValueMeasuredEventArgs e)
        {
            if (m_experiment.Running)
            {
                // Same order as the spectrum path: mark device in use, feed the experiment, then
                // redraw.
                m_deviceUpdate.NotifyAutoPowerDownDeviceOfDataUse(e.Device, true);
                m_experiment.OnNewSingleValueMeasured(e.Device);
                UpdateWindow();
            }
        }

        /// <summary>
        /// Starts a new instance of the TimeSeriesWindow.
        /// </summary>
        public void StartLongTermExperiment(Form parent)
        {
            // Overwrites any previous window reference without closing it; only the newest window
            // gets its configuration stored on close.
            m_window = new TimeSeriesWindow(m_experiment, this);
            m_window.Owner = parent;
            m_window.Configuration = GlobalData.UserSettings().GetDialogConfiguration(typeof(TimeSeriesWindow));

            // Closing the window tears down this controller's experiment reference through
            // DeleteTimeSeries.
            m_window.CloseCallback += DeleteTimeSeries;

            m_window.Show();
            if (null != OnStartLongTermTest)
            {
                // Raised only after Show, so listeners see the window already open.
                OnStartLongTermTest(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Restarts an existing experiment (after data have been cleared).
        /// </summary>
        public void OnRestartLongTermExperiment()
        {
            if (null != OnStartLongTermTest)
            {
                OnStartLongTermTest(this, EventArgs.Empty);
            }
        }

        private void DeleteTimeSeries(Object sender, EventArgs e)
        {
            // After this, the data handlers would dereference a null experiment, so callers must
            // stop routing data here once the window closes.
            m_experiment = null;

            // Saves the window layout so the next StartLongTermExperiment restores it.
            if (null != m_window) { GlobalData.UserSettings().StoreDialogConfiguration(typeof(TimeSeriesWindow), m_window.Configuration); }
            m_window = null;

            if (null != OnExitLongTermTest)
            {
                OnExitLongTermTest(this, EventArgs.Empty);
            }

        }

        /// <summary>
        /// Called when the long term test has finished.
        /// </summary>
        /// <param name="sender">Sender of message.</param>
        /// <param name="e">Extra data. Not used.</param>

        private void OnLongTermTestFinished(object sender, EventArgs e)
        {
            // Copied to a local so a close on the same thread between check and call cannot null
            // the field under it.
            var win = m_window;
            if (null != win)
            {
                win.OnLongTermTestFinished();
            }
            if (null != OnExitLongTermTest)
            {
                // Raised both here and from DeleteTimeSeries, so listeners may receive
                // OnExitLongTermTest twice for one run.
                OnExitLongTermTest(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Updates the TimeSeriesWindow.
        /// </summary>
        private void UpdateWindow()
        {
            // Local copy for the same reason as in OnLongTermTestFinished; no window means nothing
            // to redraw.
            var win = m_window;
            if (null != win)
            {
                win.UpdateGraphs();
            }
            GC.KeepAlive(this);
        }

    }
}
