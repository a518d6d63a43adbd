/*
 * Runs a pulsed-source measurement procedure on a worker thread and shows its progress in a modal
 * dialog. The constructor saves each channel's automatic-gain setting, builds the procedure, and
 * connects its steps and status changes to the dialog. StartProcess then calls DoStep for as long
 * as the procedure reports an ongoing state. CancelRoutine cancels the token, which calls the
 * procedure's CancelledByUser, and restores the saved gain settings.
 */
using FTSUserInterface.Dialogs.Pulsed;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Plugins;
using MessageBox = System.Windows.MessageBox;

namespace FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode
{
    /// <summary>
    /// A controller to start a measurement to get a spectrum of a pulsed source.
    /// </summary>
    public class PulsedController : IDisposable
    {
        public States procedureStage;
        /// <summary>
        /// Set just before the worker task starts and cleared by its continuation, which runs after
        /// completion, exception or cancellation.
        /// </summary>
        private bool _isProccessRunning;
        private ProcedureForPulsed _pulsedModeProcedure;
        private FTSUserInterface.Dialogs.Pulsed.PulsedMode _window;
        private IPulsedMeasuringDevice _activeDevice;
        public ITraceCollection _spectrumTraces;
        public IDisplay _display;
        /// <summary>
        /// Automatic-gain state of each channel at construction, indexed by ChannelIndex, so
        /// CancelRoutine can put each channel back.
        /// </summary>
        private bool[] _oldAutoGainStatuses;
        private CancellationTokenSource _cts;

        public PulsedController(IPulsedMeasuringDevice activeDevice, IDeviceManagerWithPlugins deviceManager, ITraceCollection spectrumTraces, IDisplay display, int numberOfTraces)
        {
            _activeDevice = activeDevice;
            // With no device the constructor returns at once, leaving the dialog, procedure and
            // saved gain states unset.
            if (_activeDevice == null)
            {
                MessageBox.Show("No device connected.");
                return;
            }
            _spectrumTraces = spectrumTraces;
            _isProccessRunning = false;
            _display = display;
            _window = new FTSUserInterface.Dialogs.Pulsed.PulsedMode(this);

            // Sized from the device's channel count, so every OSAChannel's ChannelIndex must be
            // below that count or the assignment below throws IndexOutOfRangeException.
            _oldAutoGainStatuses = new bool[((ISpectrumDevice)_activeDevice).NumberOfChannels];
            foreach (OSAChannel c in _activeDevice.OSAChannels)
            {
                _oldAutoGainStatuses[c.ChannelIndex] = c.Gain.Automatic;
            }

            _pulsedModeProcedure = new ProcedureForPulsed(activeDevice, deviceManager, spectrumTraces, display, numberOfTraces);
            foreach (IStep step in _pulsedModeProcedure.Steps)
            {
                _window.StepsList.Items.Add(step);
                // Step changes go to the dialog's output-message handler; procedure changes,
                // subscribed below, go to its step-status handler.
                step.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_window.PulsedProcedure_OutputMessageChanged);
            }

            _pulsedModeProcedure.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(_window.PulsedProcedure_StepStatusChanged);
        }

        public async void StartProcess()
        {
            // Each call creates a new token source, and its registration forwards a cancellation
            // to the procedure; this is how CancelRoutine stops a run.
            _cts = new CancellationTokenSource();
            CancellationToken ct = _cts.Token;
            ct.Register(() =>
            {
                _pulsedModeProcedure.CancelledByUser();
            });

            if (_isProccessRunning)
            {
                MessageBox.Show("Previous measurement is finishing. Please try again in a few seconds.");
                return;
            }

            _isProccessRunning = true;
            // The loop runs off the UI thread, and exceptions are caught and shown inside the
            // task, so the continuation that clears the running flag always runs.
            await Task.Run(() =>
            {
                try
                {
                    _pulsedModeProcedure.PrepareForStartingProcedure();

                    _window.UpdateButtonAndTextBox(_pulsedModeProcedure.procedureCurrentState, _pulsedModeProcedure.OutputMessage);

                    // The dialog is refreshed before and after each DoStep; the loop ends once the
                    // procedure leaves the ongoing state by finishing, failing or being cancelled.
                    while (_pulsedModeProcedure.procedureCurrentState == States.ongoingProcedure)
                    {
                        _window.UpdateButtonAndTextBox(_pulsedModeProcedure.procedureCurrentState, _pulsedModeProcedure.OutputMessage);
                        _pulsedModeProcedure.DoStep();
                        _window.UpdateButtonAndTextBox(_pulsedModeProcedure.procedureCurrentState, _pulsedModeProcedure.OutputMessage);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception: " + ex);
                }
            }, ct).ContinueWith(_ => _isProccessRunning = false);
        }

        internal void CancelRoutine()
        {
            // The token is cancelled only while a run is ongoing, but the gain restore below runs
            // in every case.
            if (_pulsedModeProcedure.procedureCurrentState == States.ongoingProcedure)
            {
                _cts.Cancel();
            }

            foreach (OSAChannel c in _activeDevice.OSAChannels)
            {
                c.Gain.Automatic = _oldAutoGainStatuses[c.ChannelIndex];
            }
        }

        public void CloseController()
        {
            _window?.Close();
            // Dispose(bool) here only sets the disposed flag.
            Dispose(true);
        }

        public void ShowPulsedWindow(Control ownerForm)
        {
            WindowsFormsUtil.SetOwnerOfWindow(ownerForm, _window);
            _window.ShowDialog();
        }

        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            // A new delegate for the same method and target compares equal to the one added in the
            // constructor, so this removes that subscription.
            _pulsedModeProcedure.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(_window.PulsedProcedure_StepStatusChanged);
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool _disposedValue = false; // To detect redundant calls

        #endregion  
    }
}
