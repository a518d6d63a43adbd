/*
 * Calculates a reference spectrum from a HITRAN model on a background worker. Start first asks for
 * calculation parameters in a modal dialog and stops quietly if the user dismisses it. Otherwise
 * it hooks the worker's events, shows a progress dialog and runs the work with those parameters.
 * The work handler computes a cross section and turns it into a transmittance or absorbance
 * reference when that output is chosen. The completion handler unhooks the events, reports
 * failures in a message box and, on success, stores the result for GetReference and raises
 * OnReferenceCalculated.
 */
using FTSUserInterface.Dialogs;
using FTSUserInterface.Dialogs.Spectroscopy;
using System;
using System.ComponentModel;
using System.Windows;

namespace FTSUserInterface.Controllers.Spectroscopy
{
    using Spectroscopy = RalleLin.Spectroscopy;

    internal sealed class ReferenceSpectrumCalculator
    {
        /// <summary>
        /// Raised only when a ReferenceSpectrum result was stored; handlers then read it through
        /// GetReference.
        /// </summary>
        public event EventHandler OnReferenceCalculated;

        /// <summary>
        /// When set, it becomes the owner of both the parameter dialog and the progress dialog.
        /// </summary>
        public Window OwningWindow { get; set; }

        public ReferenceSpectrumCalculator()
        {
        }

        public void Start(Spectroscopy.HITRANReferenceSpectrum hitranModel, RalleLin.Threading.IBackgroundWorker calculator)
        {
            if (null == hitranModel)
            {
                throw new ArgumentNullException("hitranModel", "Cannot calculate a reference spectrum from a null model.");
            }

            if (null == calculator)
            {
                throw new ArgumentNullException("calculator", "Cannot calculate a reference spectrum using a null background worker.");
            }

            var parameters = GetParametersForCalculation(hitranModel);

            if (null == parameters)
            {
                return;
            }

            // The handlers must be attached before RunWorkerAsync below; the completion handler
            // detaches them again.
            SetupBackgroundCalculator(calculator);

            _progressDialog = new ProgressDialog(_backgroundCalculator);
            _progressDialog.OperationDescription = "Calculating Cross Section";

            if (null != OwningWindow)
            {
                _progressDialog.Owner = OwningWindow;
            }

            _progressDialog.Show();

            _backgroundCalculator.RunWorkerAsync(parameters);
        }

        /// <summary>
        /// Null until a calculation finishes with a ReferenceSpectrum result; cancelled and failed
        /// runs keep the previous value.
        /// </summary>
        public Spectroscopy.ReferenceSpectrum GetReference()
        {
            return _calculatedReference;
        }

        private ReferenceCalculationParameters GetParametersForCalculation(Spectroscopy.HITRANReferenceSpectrum hitranModel)
        {
            var calculationDialog = new ReferenceCalculationSetupDialog(new ReferenceCalculationParameters(hitranModel));

            if (null != OwningWindow)
            {
                calculationDialog.Owner = OwningWindow;
            }

            // A closed or cancelled dialog gives false or null, and both mean no parameters.
            if (false == calculationDialog.ShowDialog().GetValueOrDefault(false))
            {
                return null;
            }

            return calculationDialog.CalculationParameters;
        }

        private void SetupBackgroundCalculator(RalleLin.Threading.IBackgroundWorker calculator)
        {
            _backgroundCalculator = calculator;
            // DoWork reports progress and reads CancellationPending, and these settings enable
            // both.
            _backgroundCalculator.WorkerReportsProgress = true;
            _backgroundCalculator.WorkerSupportsCancellation = true;
            _backgroundCalculator.DoWork += backgroundCalculator_DoWork;
            _backgroundCalculator.RunWorkerCompleted += backgroundCalculator_CalculationDone;
        }

        private void CleanUpBackgroundCalculator()
        {
            _backgroundCalculator.DoWork -= backgroundCalculator_DoWork;
            _backgroundCalculator.RunWorkerCompleted -= backgroundCalculator_CalculationDone;
        }

        private static void backgroundCalculator_DoWork(object sender, DoWorkEventArgs e)
        {
            // The worker hands itself on as sender. The calculation reports to and polls a plain
            // BackgroundWorker, so one passes its progress on and is cancelled with it.
            var calculator = (RalleLin.Threading.IBackgroundWorker)sender;
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            // Cancellation is checked only when the calculation reports progress, so a cancel
            // request takes effect at the next report.
            worker.ProgressChanged += (s, progress) =>
            {
                calculator.ReportProgress(progress.ProgressPercentage);
                if (calculator.CancellationPending)
                {
                    worker.CancelAsync();
                }
            };
            var parameters = (ReferenceCalculationParameters)e.Argument;
            var reference = parameters.Reference;

            // uint.MaxValue means no isotopologue was chosen, so the full reference is used.
            if (parameters.SelectedIsotopologue != uint.MaxValue)
            {
                reference = reference.GetIsotopologueReference(parameters.SelectedIsotopologue);
            }

            // Pressures are converted to atmospheres, and only their numeric value is passed to
            // the cross-section call.
            RalleLin.PhysicalValue totalPressureInAtmonspheres = new RalleLin.AtmospherePressure().ConvertValueTo(parameters.Pressure);
            RalleLin.PhysicalValue absorberPartialPressureInAtmonspheres = new RalleLin.AtmospherePressure().ConvertValueTo(parameters.PartialPressure);

            double temperatureInKelvin = parameters.Temperature;
            // The range is converted to wavenumbers, and its Low and High bound the calculation.
            RalleLin.XAxisRange range = new RalleLin.Wavenumbers().ConvertValueTo(parameters.Range, double.MaxValue);

            Spectroscopy.CrossSection result;
            // A CalculationFailureException without a pending cancel, like any other exception,
            // propagates out of DoWork and is reported through e.Error in the completion handler.
            try
            {
                result = reference.CalculateCrossSection(totalPressureInAtmonspheres.value,
                                                         absorberPartialPressureInAtmonspheres.value,
                                                         temperatureInKelvin,
                                                         range.Low,
                                                         range.High,
                                                         parameters.WavenumberResolution,
                                                         worker);
            }
            catch (RalleLin.TraceMath.CalculationFailureException) when (worker.CancellationPending)
            {
                // A cancelled calculation ends as cancelled, not as a failure.
                e.Cancel = true;
                return;
            }

            // The cross section is scaled by a number column: the absorber's number density at the
            // total pressure, partial pressure and temperature, times the optical path length.
            // Example: a density of 2e17 and a path length of 10 give 2e18.
            if (RalleLin.SpectrumType.TransmissionSpectrum == parameters.OutputSpectrumType)
            {
                var thermodynamicCalculator = new RalleLin.Physics.ThermodynamicCalculator { TotalPressureInHectoPascals = new RalleLin.HectoPascals().ConvertValueTo(totalPressureInAtmonspheres).value, TemperatureInKelvin = temperatureInKelvin };
                thermodynamicCalculator.AddGas(absorberPartialPressureInAtmonspheres, reference.MolecularWeight);

                // Gas index 0 is the single gas added just above.
                double numberDensity = thermodynamicCalculator.GetNumberDensityOfGas(0);
                var transmittanceReference = Spectroscopy.TransmittanceReference.Create(result, numberDensity * parameters.OpticalPathLength);
                transmittanceReference.PathLength_cm = parameters.OpticalPathLength;
                transmittanceReference.PartialPressure_hPa = new RalleLin.HectoPascals().ConvertValueTo(absorberPartialPressureInAtmonspheres).value;

                e.Result = transmittanceReference;
            }
            else if (RalleLin.SpectrumType.AbsorbanceSpectrum == parameters.OutputSpectrumType)
            {
                // Follows the same steps as the transmission branch but produces an absorbance
                // reference; here the total pressure is converted from its bare value with the
                // source unit given.
                var thermodynamicCalculator = new RalleLin.Physics.ThermodynamicCalculator { TotalPressureInHectoPascals = new RalleLin.HectoPascals().ConvertValueTo(totalPressureInAtmonspheres.value, new RalleLin.AtmospherePressure()), TemperatureInKelvin = temperatureInKelvin };
                thermodynamicCalculator.AddGas(absorberPartialPressureInAtmonspheres, reference.MolecularWeight);

                double numberDensity = thermodynamicCalculator.GetNumberDensityOfGas(0);
                var absorbanceReference = Spectroscopy.AbsorbanceReference.Create(result, numberDensity * parameters.OpticalPathLength);
                absorbanceReference.PathLength_cm = parameters.OpticalPathLength;
                absorbanceReference.PartialPressure_hPa = new RalleLin.HectoPascals().ConvertValueTo(absorberPartialPressureInAtmonspheres).value;

                e.Result = absorbanceReference;
            }
            else
            {
                // Any other output type returns the plain cross section.
                e.Result = result;
            }
        }

        private void backgroundCalculator_CalculationDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching first lets the same worker be started again without duplicate handlers.
            CleanUpBackgroundCalculator();

            // A cancelled run ends silently, with no message and no event.
            if (false == e.Cancelled)
            {
                if (null != e.Error)
                {
                    MessageBox.Show(String.Format("Failed to calculate the cross section. {0:S}", e.Error.Message), "Failure", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    // A result that is not a ReferenceSpectrum leaves the stored reference null
                    // and raises no event.
                    _calculatedReference = e.Result as Spectroscopy.ReferenceSpectrum;

                    if (null != _calculatedReference)
                    {
                        if (null != OnReferenceCalculated)
                        {
                            OnReferenceCalculated(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set by Start and kept after completion, which only detaches the handlers.
        /// </summary>
        private RalleLin.Threading.IBackgroundWorker _backgroundCalculator;
        private ProgressDialog _progressDialog;
        private Spectroscopy.ReferenceSpectrum _calculatedReference;
    }
}
