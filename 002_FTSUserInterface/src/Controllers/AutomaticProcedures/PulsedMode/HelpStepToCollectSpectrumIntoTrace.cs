/*
 * Collects a set number of averaged spectra from the active device into one trace. DoInstruction
 * points the trace at an averaging update option tied to the device serial, has the device's
 * synchronous collector gather _numberOfAverages spectra, then sets the trace's update option to
 * "fixed" and disposes the collector. Interrupt can be called while collection is running: it sets
 * _cancelRequest and stops the collector's acquisition.
 */
using RalleLin;
using RalleLin.Devices;
using RalleLin.Plugins;

namespace FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode
{
    internal class HelpStepToCollectSpectrumIntoTrace : BaseStep, IInterruptable
    {
        private IPulsedMeasuringDevice _activeDevice;
        private int _numberOfAverages;
        private uint _traceIndex;
        private bool _cancelRequest;
        private IDeviceManagerWithPlugins _deviceManager;
        /// <summary>
        /// Kept so Interrupt can stop an acquisition that DoInstruction started; stays null until
        /// DoInstruction runs.
        /// </summary>
        private ISynchronousSpectrumCollection _syncSpectrumCollection;
        private ITraceCollection _spectrumTraces;

        public HelpStepToCollectSpectrumIntoTrace(IPulsedMeasuringDevice activeDevice, 
            IDeviceManagerWithPlugins deviceManager, 
            ITraceCollection spectrumTraces, 
            int numberOfAverages,
            uint traceIndex)
        {
            _deviceManager = deviceManager;
            _activeDevice = activeDevice;
            _numberOfAverages = numberOfAverages;
            _traceIndex = traceIndex;
            _spectrumTraces = spectrumTraces;
            _cancelRequest = false;
        }

        public void Interrupt()
        {
            _cancelRequest = true;
            // If DoInstruction has not run yet there is no collector, and only the flag is set.
            if (_syncSpectrumCollection != null)
            {
                _syncSpectrumCollection.StopAcquisition();
            }
            OutputMessage = "Retrievals interrupted.";
        }

        public override string InstructionToUser
        {
            get { return "Collecting spectrum into Trace."; }
        }

        public override string Status { get; set; }

        public override string OutputMessage { get; set; }

        public override bool DoInstruction()
        {
            if (_activeDevice == null)
            {
                OutputMessage = "Active Device is not an OSA.";
                return false;
            }
            _syncSpectrumCollection = _activeDevice.SynchronousSpectrumCollector;
            var currentTrace = (_spectrumTraces)[_traceIndex];
            currentTrace.Show = true;
            var idn = _activeDevice.GetSerial();
            _activeDevice.GetDefaultWriteChannel(DisplayView.Spectrum);
            // The trace is switched to the averaging update option for this device's serial before
            // collection starts.
            currentTrace.SetUpdateOptionString("average(" + idn + ",1000)", _deviceManager);
            
            // An interrupt that arrives before collection starts disposes the collector and fails
            // the step, and clears the flag so the object can run again.
            if (_cancelRequest)
            {
                _cancelRequest = false;
                _syncSpectrumCollection.Dispose();
                return false;
            }
            // If Interrupt stops the acquisition during this call, the method still goes on and
            // returns true; the calling step's own flag then ends its loop.
            _syncSpectrumCollection.CollectSpectra(_numberOfAverages);
            currentTrace.SetUpdateOptionString("fixed", _deviceManager);

            _syncSpectrumCollection.Dispose();
            return true;
        }
    }
}
