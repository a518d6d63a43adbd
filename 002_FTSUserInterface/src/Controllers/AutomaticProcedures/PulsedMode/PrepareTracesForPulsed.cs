/*
 * Step that prepares the display and the result trace before pulsed acquisition. It shows the
 * spectrum view with legends labelled by sensitivity mode, then makes the trace whose index equals
 * the number of sensitivity modes visible and sets its update option to "fixed".
 * CollectSpectraAllSensitivities writes its combined result to that same index, so both count
 * modes from the same ListAll call.
 */
using RalleLin;
using RalleLin.Devices;
using RalleLin.Plugins;

namespace FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode
{
    internal class PrepareTracesForPulsed : BaseStep
    {
        private IPulsedMeasuringDevice _activeDevice;
        private IDeviceManagerWithPlugins _deviceManager;
        private ITraceCollection _spectrumTraces;
        private IDisplay _display;
        private int _numberOfTraces;

        public PrepareTracesForPulsed(IPulsedMeasuringDevice activeDevice,
            IDeviceManagerWithPlugins deviceManager,
            ITraceCollection spectrumTraces,
            IDisplay display, int numberOfTraces)
        {
            _activeDevice = activeDevice;
            _deviceManager = deviceManager;
            _spectrumTraces = spectrumTraces;
            _display = display;
            _numberOfTraces = numberOfTraces;
        }

        public override string InstructionToUser
        {
            get { return "Preparing traces"; }
        }

        public override string Status { get; set; }

        public override string OutputMessage { get; set; }

        public override bool DoInstruction()
        {
            // A null device fails before the display or any trace is touched.
            if (_activeDevice == null)
            {
                OutputMessage = "Active Device is not an OSA.";
                return false;
            }
            _display.CurrentDisplayView = DisplayView.Spectrum;
            _display.LegendOption = LegendShowOption.SensitivityMode;

            //the reference trace will be the last element in the collection
            var sensitivities = _activeDevice.SensitivityMode.ListAll().Length;
            // Example: a device with 4 modes uses traces 0 to 3 for the spectra of each mode and
            // trace 4 here, so the collection must hold at least 5 traces.
            var referenceTrace = (_spectrumTraces)[sensitivities];
            referenceTrace.Show = true;
            referenceTrace.SetUpdateOptionString("fixed", _deviceManager);
            
            OutputMessage = "Traces prepared for pulsed measurements.";
            return true;
        }
    }
}
