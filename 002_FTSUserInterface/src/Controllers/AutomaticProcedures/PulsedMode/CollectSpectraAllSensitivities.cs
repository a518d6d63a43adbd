/*
 * Step that cycles the pulsed device through all of its sensitivity modes again and again until it
 * is interrupted, collecting an averaged spectrum for each mode and combining the collected traces
 * into a result trace. For each mode it sets the device, runs a HelpStepToCollectSpectrumIntoTrace
 * with 4 averages into the trace at that mode's position, then writes the Min that
 * TraceMathWrapper computes over traces 0 to 3 into the trace whose index equals the number of
 * modes. OnHelpStepMessage passes the help step's messages on; Interrupt sets a flag that is
 * checked before each mode and also stops the running help step.
 */
using System;
using System.Linq;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Plugins;

namespace FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode
{
    internal class CollectSpectraAllSensitivities : BaseStep, IInterruptable
    {
        private IPulsedMeasuringDevice _activeDevice;
        private IDeviceManagerWithPlugins _deviceManager;
        private ITraceCollection _spectrumTraces;
        private IDisplay _display;
        /// <summary>
        /// Set by Interrupt, then read and cleared at the start of each mode in DoInstruction.
        /// </summary>
        private bool _cancelRequest;
        private int _numberOfTraces;
        /// <summary>
        /// The help step that is currently collecting, kept so Interrupt can pass the stop on to
        /// it; it is null until the first mode starts.
        /// </summary>
        private HelpStepToCollectSpectrumIntoTrace _helpStep;
        public CollectSpectraAllSensitivities(IPulsedMeasuringDevice activeDevice,
            IDeviceManagerWithPlugins deviceManager,
            ITraceCollection spectrumTraces,
            IDisplay display, int numberOfTraces)
        {
            _activeDevice = activeDevice;
            _deviceManager = deviceManager;
            _spectrumTraces = spectrumTraces;
            _display = display;
            _numberOfTraces = numberOfTraces;
            _helpStep = null;
            _cancelRequest = false;
        }

        public override string InstructionToUser
        {
            get { return "Acquire spectra in all sensitivities"; }
        }

        public override string Status { get; set; }

        public override string OutputMessage { get; set; } 

        /// <summary>
        /// Subscribed to every help step created in DoInstruction, so text raised by the help step
        /// appears as this step's OutputMessage.
        /// </summary>
        public void OnHelpStepMessage(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is IStep)
            {
                OutputMessage = (sender as IStep).OutputMessage;
                NotifyOfPropertyChanged(nameof(OutputMessage));
            }
        }
        public override bool DoInstruction()
        {
            if (_activeDevice == null)
            {
                OutputMessage = "Active Device is not an OSA.";
                return false;
            }

            var sensitivities = _activeDevice.SensitivityMode.ListAll();
            // The number of modes doubles as the index of the result trace, one past the traces
            // for each mode; e.g. with 4 modes the traces for each mode are 0 to 3 and the result
            // goes to trace 4.
            var numberOfTraces = _activeDevice.SensitivityMode.ListAll().Length;

            OutputMessage = "Starting Acquisition.";
            // Only a cancellation request ends this loop with true, and a failed collection
            // returns false; each pass restarts at trace 0, so later passes overwrite the traces
            // for each mode.
            while (true)
            {
                uint traceIndex = 0;
                foreach (var sensitivity in sensitivities)
                {
                    // Checked only between modes, so an interrupt takes effect once the current
                    // collection returns; returning true here makes BaseProcedure record this step
                    // as successful, and clearing the flag lets a later run start fresh.
                    if (_cancelRequest)
                    {
                        _cancelRequest = false;
                        return true;
                    }

                    _activeDevice.SensitivityMode.Set(sensitivity);
                    OutputMessage = "Acquiring Spectra in " + sensitivity.name + ".";
                    NotifyOfPropertyChanged(nameof(OutputMessage));
                    _helpStep = new HelpStepToCollectSpectrumIntoTrace(_activeDevice,
                        _deviceManager, _spectrumTraces, 4, traceIndex); 

                    // Relays progress from this help step into this step's OutputMessage through
                    // OnHelpStepMessage.
                    _helpStep.PropertyChanged += OnHelpStepMessage;
                    if (!_helpStep.DoInstruction())
                    {
                        return false;
                    }

                    // Labels each trace with the mode that produced it before moving to the next
                    // index.
                    _spectrumTraces[traceIndex].Comment = sensitivity.ToString();
                    traceIndex++;

                    var minMathWrapper = new TraceMathWrapper();
                    ITrace[] collectedTraces = { _spectrumTraces[0], _spectrumTraces[1], _spectrumTraces[2], _spectrumTraces[3] };

                    // The result trace is rebuilt after every mode, so it holds the latest
                    // combination even if the loop is interrupted midway.
                    SetSpectrumTrace(numberOfTraces, minMathWrapper.Min(collectedTraces));
                    var refTrace = (_spectrumTraces)[numberOfTraces];
                    refTrace.Show = true;
                    refTrace.Comment = "Pulsed Mode Result";
                }
            }
        }

        public void Interrupt()
        {
            _cancelRequest = true;
            _helpStep?.Interrupt();
            var numberOfTraces = _activeDevice.SensitivityMode.ListAll().Length;
            // Reports the AverageNum of the result trace's spectrum; a value of 1 or less gives
            // the shorter message.
            var lastUsedSensitivityRetrievedSpectra = _spectrumTraces[numberOfTraces].Spectrum.AverageNum;

            if (lastUsedSensitivityRetrievedSpectra > 1)
            {
                OutputMessage = "Retrievals interrupted after acquiring " + lastUsedSensitivityRetrievedSpectra + " spectra.";
            }
            else
            {
                OutputMessage = "Retrievals interrupted.";
            }
        }

        private void SetSpectrumTrace(int index, ITrace value)
        {
            // Rejects negative indexes and any index at or past the collection size, so the
            // collection must hold at least modes + 1 traces.
            if (index < 0 || index >= _spectrumTraces.Number)
            {
                throw new ArgumentOutOfRangeException("Invalid number passed to SetSpectrumTrace. The number of traces is currently set to " + _spectrumTraces.Number);
            }
            var currentTrace = _spectrumTraces.GetTrace(index);
            // Skips writing when the same trace object is already at that index.
            if (value == currentTrace)
            {
                return;
            }
     
            _spectrumTraces.SetData((uint) index, value);
        }
    }
}
