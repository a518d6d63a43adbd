/*
 * Builds the wavelength calibration check as an ordered list of steps. These are automatic gain
 * when the device supports it, a quick 4-sweep check that the calibration laser is connected, then
 * an accurate 8-sweep measurement. On completion the procedure reads from the accurate step
 * whether calibration is needed and which wavelength was measured.
 */
using System.Linq;
using RalleLin;

namespace FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration
{
    /// <summary>
    /// Contains the steps that need to be executed to check the wavelength calibration of an instrument.
    /// </summary>
    public class ProcedureForWavelengthCalibration : BaseProcedure
    {
        public double MeasuredWavelength { get; private set; }
        public bool needsCalibration;

        public ProcedureForWavelengthCalibration(IDeviceWithUserCalibratableWavelength activeDevice, ITrace traceWithData)
        {
            needsCalibration = false;
            possibleStepStates = new StepStatus();
            possibleStepStates.iconStepAwaiting = "waiting";
            possibleStepStates.iconStepInProgress = "ongoing";
            possibleStepStates.iconStepFailed = "failed";
            possibleStepStates.iconStepSuccess = "success";
            possibleStepStates.iconStepInterrupted = "interrupted";

            procedureCurrentState = States.readyToStart;

            // With a null device no steps are added.
            if (activeDevice != null)
            {
                if (activeDevice is IMultipleChannelGainSwitchableDevice)
                {
                    this.AddStep(new TurnOnAutoGain(activeDevice as IMultipleChannelGainSwitchableDevice));
                }
                this.AddStep(new QuickMeasureOfRefWavelength(activeDevice, 4, traceWithData));
                this.AddStep(new AccurateMeasureOfRefWavelength(activeDevice, 8, traceWithData));
            }
        }

        public override void ProcedureCompleted()
        {
            // Depends on the wording of the accurate step's result message; a null message counts
            // as no calibration needed.
            this.needsCalibration = (OutputMessage != null && OutputMessage.Contains("needs to be calibrated"));
            // Takes the value from the last accurate step; Last() throws if the list holds no such
            // step.
            this.MeasuredWavelength = Steps.OfType<AccurateMeasureOfRefWavelength>().Last().MeasuredWavelength;
        }

        internal override void ResetVariables()
        {
            this.needsCalibration = false;
        }
    }
}
