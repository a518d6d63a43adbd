/*
 * Holds the shared logic of the steps that measure the calibration laser. DoInstruction applies
 * the subclass's device settings and runs continuous acquisition until enough spectra from the D1
 * detector have arrived. It then finds the peaks of the calibration trace and passes a single peak
 * to the subclass's IsPeakRef for the verdict. Interrupt sets a flag that the acquisition wait
 * loop polls, so a step can be stopped from another thread.
 */
using SelteTia;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Devices.OSA30X;
using RalleLin.Data;
using System;
using System.Threading;

namespace FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration
{
    /// <summary>
    /// Acquires spectra and checks the peak of the calibration laser against the reference wavelength.
    /// </summary>
    public abstract class BaseStepToMeasureRefWavelength : BaseStep, IInterruptable
    {
        private readonly int numberOfSweepsTillStableGain;
        /// <summary>
        /// Counts spectra received on the D1 channel in the current run; the event handler writes
        /// it and the wait loop reads it.
        /// </summary>
        private int acquisitionsCounter;
        public int indexDut1;
        private readonly double tolerance;
        public bool cancelRequest;
        private readonly ITrace calibrationTrace;
        public OSA osa;

        public BaseStepToMeasureRefWavelength(IAcquisitionDevice activeDevice, int numberOfValidSweeps, double toleranceInPicometers, ITrace calibrationTrace)
        {
            this.osa = activeDevice as OSA;
            this.calibrationTrace = calibrationTrace;
            this.indexDut1 = GeneralMethods.FindDut1(this.osa);
            // A missing D1 detector marks the step as interrupted from the start, and
            // DoInstruction then refuses to run.
            if (this.indexDut1 == -1)
            {
                Interrupt();
                // Appended after Interrupt, so the error follows the interruption message.
                this.OutputMessage += "\nError! No detector of type D1 found.";
            }
            this.numberOfSweepsTillStableGain = numberOfValidSweeps;
            this.tolerance = toleranceInPicometers;
            this.cancelRequest = false;
        }

        #region IStep members

        public override string InstructionToUser { get; }

        public override string Status { get; set; }

        public override string OutputMessage { get; set; }

        public double RefWavelength
        {
            get
            {
                double refWav = GeneralMethods.GetReferenceWavelength(this.osa);
                // Zero is treated as "no reference available", so callers get an exception instead
                // of a value the subclasses would divide by.
                if (refWav == 0)
                {
                    throw new Exception("Try running an acquisition before opening the dialog.");
                }
                return refWav;
            }
        }

        public override bool DoInstruction()
        {
            if (this.osa == null)
            {
                this.OutputMessage += "\nNot a Redstone.";
                return false;
            }
            if (this.indexDut1 == -1)
            {
                // No D1 channel: no spectrum would ever be counted.
                return false;
            }
            bool stopped = DoSomeAcquisitions(this.numberOfSweepsTillStableGain);
            // False means the wait ended by cancellation; the flag is cleared so a later run of
            // this step does not stop at once.
            if (!stopped)
            {
                this.cancelRequest = false;
                return false;
            }
            PeakTrackAnalysisResult peaks = GetPeaksOfLastSpectrum();

            // Zero or several peaks mean the source is not taken as the calibration laser, and
            // IsPeakRef is not called.
            if (peaks == null || peaks.Number != 1)
            {
                this.OutputMessage = string.Format("The connected source doesn't seem to be the calibration laser. It shows {0} peaks, when one peak is expected.", peaks == null ? 0 : peaks.Number);
                return false;
            }

            // stopped is true at this point, so the result is IsPeakRef's verdict.
            stopped = stopped && IsPeakRef(peaks);

            return stopped;
        }

        public abstract bool IsPeakRef(PeakTrackAnalysisResult peaks);

        public abstract void ChangeSettingsOfDevice();

        public abstract string GetResultsString(double errorInPPM, double measWav, bool isWellCalibrated);
        #endregion

        private bool DoSomeAcquisitions(int numberOfAcquisitions)
        {
            // The counter is reset and the handler attached before acquisition starts, so only
            // spectra from this run count toward the target.
            this.acquisitionsCounter = 0;
            this.osa.OnRetrievedSpectrum += OnNewAcquisition;
            ChangeSettingsOfDevice();
            osa.StartContinuousAcquisition();
            bool stop = false;
            while (!stop && !this.cancelRequest) // Wait
            {
                // Polls every 500 ms. With a target of 4, the loop leaves on the first poll that
                // sees at least 4 D1 spectra, so the count can overshoot while it sleeps.
                Thread.Sleep(500);
                if (acquisitionsCounter >= numberOfAcquisitions)
                {
                    stop = true;
                }
            }
            // Acquisition is stopped and the handler detached on both the completed and the
            // cancelled path.
            this.osa.CancelAcquisition();
            this.osa.OnRetrievedSpectrum -= OnNewAcquisition;
            // True only when the target was reached and no cancellation arrived in the meantime.
            return stop && !this.cancelRequest;
        }

        public void Interrupt()
        {
            this.cancelRequest = true;
            this.OutputMessage = "Calibration interrupted.";
        }

        private void OnNewAcquisition(object sender, NewMeasurementEventArgs args)
        {
            if (args.ChannelIndex == this.indexDut1)
            {
                this.acquisitionsCounter++;
            }
        }

        private PeakTrackAnalysisResult GetPeaksOfLastSpectrum()
        {
            // The conversion to nm (vac) is applied to a clone, not to the trace's own spectrum
            // object, and peaks are found on that converted clone.
            SpectrumBase calibrationTraceInWavelength = (SpectrumBase)this.calibrationTrace.Spectrum.Clone();
            Unit.Create(Unit.nmVac).ConvertSpectrumTo(calibrationTraceInWavelength);
            HelpStepToFindPeaks helpStepToFindPeaks = new HelpStepToFindPeaks(calibrationTraceInWavelength);
            helpStepToFindPeaks.DoInstruction();
            return helpStepToFindPeaks.Results;
        }
    }
}
