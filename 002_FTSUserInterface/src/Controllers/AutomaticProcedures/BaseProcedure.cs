/*
 * Runs an ordered list of steps one at a time and keeps both the state of the whole procedure and
 * a status string for each step, for a bound GUI. A caller adds steps with AddStep, calls
 * PrepareForStartingProcedure to reset, then calls DoStep repeatedly; each call runs only the
 * current step and moves currentStep on when that step succeeds. CancelledByUser can be called
 * while a step is running, and it turns that step's later false result into an interrupted outcome
 * instead of a failed one. The status strings come from possibleStepStates, which a subclass must
 * fill before it adds any step. GeneralMethods holds static helpers that find the channel whose
 * detector identifier contains "D1" and read its reference wavelength.
 */
using System.Collections.Generic;
using System.ComponentModel;
using RalleLin;

namespace FTSUserInterface.Controllers.AutomaticProcedures
{
    public abstract class BaseProcedure : INotifyPropertyChanged
    {
        /// <summary>
        /// Moves from readyToStart to ongoingProcedure, then to successfullyFinishedProcedure,
        /// failedProcedure or interruptedProcedure; DoStep reads it to tell an interruption from a
        /// failure.
        /// </summary>
        public States procedureCurrentState;
        /// <summary>
        /// Index into Steps of the step that DoStep runs next; after the last step succeeds it
        /// equals Steps.Count.
        /// </summary>
        private int currentStep = 0;

        /// <summary>
        /// Supplies the strings written into each step's Status; AddStep and ResetStepsState read
        /// it, so it must be assigned before either runs.
        /// </summary>
        public StepStatus possibleStepStates;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName) //hack to update GUI
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        internal abstract void ResetVariables();

        public  List<IStep> Steps { get; set; }
        public string OutputMessage { get; private set; }

        /// <summary>
        /// Steps must already be non-null, so AddStep must have been called at least once, because
        /// ResetStepsState iterates the list.
        /// </summary>
        public void PrepareForStartingProcedure()
        {
            currentStep = 0;
            OutputMessage = string.Empty;
            procedureCurrentState = States.ongoingProcedure;
            ResetVariables();
            ResetStepsState();
        }

        private void ResetStepsState()
        {
            foreach (var step in Steps)
            {
                step.Status = possibleStepStates.iconStepAwaiting;
            }
        }

        public void DoStep()
        {
            // The step is marked in progress before it runs, so bound views can show it as active
            // during a long DoInstruction.
            UpdateStepStatus(possibleStepStates.iconStepInProgress);
            var result = Steps[currentStep].DoInstruction();
            OutputMessage = Steps[currentStep].OutputMessage;

            if (result)
            {
                UpdateStepStatus(possibleStepStates.iconStepSuccess);
                GoToNextStep();
            }
            else
            {
                // The state is interruptedProcedure only if CancelledByUser ran during this step
                // and the step implements IInterruptable; a plain false result marks the procedure
                // failed.
                if (procedureCurrentState == States.interruptedProcedure)
                {
                    UpdateStepStatus(possibleStepStates.iconStepInterrupted);
                }
                else
                {
                    UpdateStepStatus(possibleStepStates.iconStepFailed);
                    procedureCurrentState = States.failedProcedure;
                }

                // Every step after the one that stopped is marked interrupted, because the
                // procedure will not reach them; earlier steps keep their success status.
                for (var i = currentStep + 1; i < Steps.Count; i++)
                {
                    UpdateStepStatus(i, possibleStepStates.iconStepInterrupted);
                }
            }
        }

        internal void UpdateStepStatus(string state)
        {
            UpdateStepStatus(currentStep, state);
        }

        internal void UpdateStepStatus(int stepNumber, string state)
        {
            // Only the upper bound is checked; an index at or past Steps.Count shows a message box
            // and logs a warning instead of throwing.
            if (stepNumber < Steps.Count)
            {
                Steps[stepNumber].Status = state;
                // An empty property name tells WPF bindings that all properties of the object
                // changed, so the whole step list is refreshed.
                NotifyPropertyChanged(string.Empty);
            }
            else
            {
                System.Windows.MessageBox.Show("Index of step is outside the range.", "Reference wavelength calibrator", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                TraceLogGUI.AddTrace(TraceLogLevel.Warning, "Reference wavelength calibrator: index of a step was outside the range.");
            }
        }

        private void GoToNextStep()
        {
            // Example: with 3 steps, finishing index 2 gives 3 == 2 + 1, so the procedure is
            // marked successful and ProcedureCompleted runs before currentStep becomes 3.
            if (Steps.Count == currentStep + 1)
            {
                procedureCurrentState = States.successfullyFinishedProcedure;
                ProcedureCompleted();
            }
            currentStep++;
        }


        public void CancelledByUser()
        {
            // A step that does not implement IInterruptable is not stopped and the state stays
            // unchanged, so its result is later reported as success or failure.
            if (Steps[currentStep] is IInterruptable)
            {
                (Steps[currentStep] as IInterruptable).Interrupt();
                procedureCurrentState = States.interruptedProcedure;
            }
        }

        public void AddStep(IStep newStep)
        {
            // The list is created on the first AddStep, so a subclass constructor can add steps
            // without any other setup.
            if (Steps == null)
            {
                Steps = new List<IStep>();
            }

            newStep.Status = possibleStepStates.iconStepAwaiting;
            Steps.Add(newStep);
        }

        public abstract void ProcedureCompleted();
    }

    public class StepStatus
    {
        public string iconStepSuccess { get; set; }
        public string iconStepFailed { get; set; }
        public string iconStepAwaiting { get; set; }
        public string iconStepInProgress { get; set; }
        public string iconStepInterrupted { get; set; }
    }

    public static class GeneralMethods
    {
        /// <summary>
        /// Returns the IndexOfChannel of the first channel whose detector identifier contains "D1",
        /// or -1 when no channel matches.
        /// </summary>
        public static int FindDut1(OSA osa)
        {
            // Go find index for DUT1 first:
            foreach (SelteTia.IChannelInterface channelInterface in osa.GetDeviceInterface().ChannelInterfaces)
            {
                if (channelInterface.ChannelDescription.GetDetectorIdentifier().Contains("D1"))
                {
                    return (int)channelInterface.IndexOfChannel;
                }
            }
            return -1;// happens when accessed too early, or OSA is not well-instantiated
        }

        public static double GetReferenceWavelength(OSA osa)
        {
            if (FindDut1(osa) == -1)
            {
                throw new System.Exception("Couldn't find the detector info. Try running an acquisition before opening the dialog.");
            }

            // FindDut1 is called again for each access, and the method returns 0 while that
            // channel has no LastSpectrum; the cast throws InvalidCastException if osa does not
            // implement IMultipleChannelDevice.
            return ((IMultipleChannelDevice)osa).OSAChannels[FindDut1(osa)].LastSpectrum != null ? ((IMultipleChannelDevice)osa).OSAChannels[FindDut1(osa)].LastSpectrum.ReferenceWavelength : 0;
        }

    }
}
