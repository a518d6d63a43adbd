/*
 * Builds the pulsed-mode procedure. It sets the status strings, then adds, in this order,
 * TurnOffAutoGain when the device supports gain switching, PrepareTracesForPulsed, and
 * CollectSpectraAllSensitivities.
 */
using RalleLin;

namespace FTSUserInterface.Controllers.AutomaticProcedures.PulsedMode
{
    using RalleLin.Devices;
    using RalleLin.Plugins;

    public class ProcedureForPulsed : BaseProcedure
    {
        public ProcedureForPulsed(IPulsedMeasuringDevice activeDevice,
            IDeviceManagerWithPlugins deviceManager,
            ITraceCollection spectrumTraces,
            IDisplay display,
            int numberOfTraces)
        {
            // The status strings must be set before any AddStep, because AddStep writes
            // iconStepAwaiting into each new step.
            possibleStepStates = new StepStatus();
            possibleStepStates.iconStepAwaiting = "waiting";
            possibleStepStates.iconStepInProgress = "ongoing";
            possibleStepStates.iconStepFailed = "failed";
            possibleStepStates.iconStepSuccess = "success";
            possibleStepStates.iconStepInterrupted = "interrupted";
            procedureCurrentState = States.readyToStart;
            // With a null device no steps are added, so Steps stays null.
            if (activeDevice != null)
            {
                if (activeDevice is IMultipleChannelGainSwitchableDevice)
                {
                    AddStep(new TurnOffAutoGain((IMultipleChannelGainSwitchableDevice)activeDevice));
                }

                AddStep(new PrepareTracesForPulsed(activeDevice, deviceManager, spectrumTraces, display, numberOfTraces));
                AddStep(new CollectSpectraAllSensitivities(activeDevice, deviceManager, spectrumTraces, display, numberOfTraces));
            }
        }

        /// <summary>
        /// Nothing runs on completion, and there is no subclass state to reset.
        /// </summary>
        public override void ProcedureCompleted()
        {

        }

        internal override void ResetVariables()
        {
        }
    }
}
