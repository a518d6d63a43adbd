/*
 * Drives math jobs of the main window through their controllers and dialogs and checks the numbers
 * they produce: unit conversion, curve fitting through a dialog and through the analysis panel,
 * absorbance from the expression calculator, a y-unit change of a trace, and the library trace
 * log. Synthetic traces come from a local helper or from shared helpers, with known peaks so that
 * the expected results can be worked out by hand. Cases that open forms run through
 * MainGuiThread.Run. The trace-log case changes system settings and restores them at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTSGUI;
using FTSGUIController;
using FTSGUIController.MathDialog;
using FTSUserInterface.Controllers;
using FTSUserInterface.Data;
using FTSUserInterface.Dialogs;
using Program.Tests.FTSGUITests;
using Program.Tests.FTSUserInterfaceTests;
using Program.Tests.RalleLinTests;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.MathFunctions;
using SelteTia;
using Xunit;

namespace Program.Tests.SelteTiaTests
{
    /// <summary>
    /// Math jobs of the main window whose numbers come from the native-library replacement:
    /// Convert, Curve Fit, Absorbance, the y-unit change of a trace and the library trace log.
    /// </summary>
    [Collection("RalleLin")]
    public class MathAndUnitsTests
    {
        /// <summary>
        /// A spectrum of 201 points over xMin to xMax with the values value(x).
        /// </summary>
        private static TraceDataWithArray Spectrum(double xMin, double xMax, Unit xUnit, Unit yUnit, Func<double, double> value)
        {
            // XMin and XMax are set before any sample is filled, because each sample's value is
            // computed from GetXAtIndex. With 201 points the ends are included, so 1500 to 1600
            // gives a 0.5 step and 6000 to 7000 gives a 5 step.
            var spectrum = new FTSpectrum(201, false, false);
            spectrum.Length = 201;
            spectrum.xAxisUnit = xUnit;
            spectrum.yAxisUnit = yUnit;
            spectrum.XMin = xMin;
            spectrum.XMax = xMax;
            for (int i = 0; i < 201; i++)
                spectrum.Value[i] = (float)value(spectrum.GetXAtIndex(i));
            // The y limits are recomputed only after every value is written, so they match the
            // filled data.
            spectrum.UpdateYLimits();
            return TraceDataWithArray.Wrap(spectrum);
        }

        [Fact]
        public void ConvertShowsTheAirWavelengthOf1550NanometresInVacuum()
        {
            MainGuiThread.Run(() =>
            {
                using (var owner = new Form())
                {
                    owner.Show();
                    // As Math ▸ Convert opens it, with the NIST atmosphere it starts with.
                    new UnitConversionDialogController().Show(owner);
                    // The dialog is found among the owner's owned forms, so the owner must be
                    // shown first.
                    Form dialog = owner.OwnedForms.OfType<UnitConversionDialog>().Single();
                    var from = (ComboBox)dialog.Controls.Find("cbFromUnitX", true).Single();
                    var to = (ComboBox)dialog.Controls.Find("cbToUnitX", true).Single();
                    // First is used here and Single for the target unit, so a repeated vacuum
                    // entry in the source list would not fail this step.
                    from.SelectedItem = from.Items.Cast<Unit>().First(u => u.ToInt() == Unit.nmVac);
                    to.SelectedItem = to.Items.Cast<Unit>().Single(u => u.ToInt() == Unit.nmAir);
                    ((NumericUpDown)dialog.Controls.Find("nud_InputX", true).Single()).Value = 1550m;

                    // The answer is read right after the input is set, so the label must already
                    // be updated by the time the value change returns. The expected value, 1549.58
                    // to two places, is the vacuum value divided by the refractive index of air.
                    string answer = dialog.Controls.Find("lbl_AnswerX", true).Single().Text;
                    Assert.Equal(1549.58, double.Parse(answer), 2);
                    dialog.Close();
                }
            });
        }

        [Fact]
        public void GaussianCurveFitFromTheDefaultStartFindsTheLine()
        {
            MainGuiThread.Run(() =>
            {
                var data = new DataCollection(4, new SoftwareSettings());
                ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
                // The trace is a Gaussian of height 5 centred at 6480 cm^-1 with sigma 40, on a
                // floor that starts at 0.1 and rises by 1e-4 per cm^-1.
                traces.SetData(0, Spectrum(6000, 7000, new Wavenumbers(), new MilliWatt(),
                    x => 5.0 * Math.Exp(-0.5 * Math.Pow((x - 6480.0) / 40.0, 2)) + 0.1 + 1e-4 * (x - 6000)));

                // As the Curve Fit button of the main window opens it.
                var controller = new CurveFitDialogController(ControllerFactory.Instance());
                controller.RegisterTraceCollection(traces, DisplayView.Spectrum);
                controller.RegisterSettings(new SoftwareSettings());
                controller.RegisterGUI(null);
                using (var owner = new Form())
                using (var messages = new FTSCalibrationAssistantTests.MessageBoxWatcher())
                {
                    owner.Show();
                    controller.ShowDialog(owner);
                    Form dialog = owner.OwnedForms.OfType<CurveFitDialog>().Single();
                    ((ComboBox)dialog.Controls.Find("combo_curveType", true).Single()).SelectedIndex = 0;
                    ((ComboBox)dialog.Controls.Find("combo_outputTrace", true).Single()).SelectedIndex = 1;
                    ((Button)dialog.Controls.Find("btnOk", true).Single()).PerformClick();
                    // MessageBoxWatcher records every message box shown while it is alive. An
                    // empty list means the fit raised no error.
                    Assert.Empty(messages.Shown);
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }

                // The chosen output index 1 is where the fitted function lands, as a
                // TraceDataFunction whose parameters can be read by name.
                var fit = ((TraceDataFunction)traces[1].data).GetParameters();
                Assert.Equal(6480.0, fit["Mean"], 0);
                // Sigma is compared by absolute value because it enters the Gaussian only squared,
                // so a fit may return either sign.
                Assert.InRange(Math.Abs(fit["Sigma"]), 38.0, 46.0);
            });
        }

        [Fact]
        public void CurveFitAnalysisKeepsAGaussianStartTypedOnTheLowerOfTwoLines()
        {
            // Lines of 1 mW at 1530 nm and 3 mW at 1570 nm, 5 nm wide, in 0.1 nm steps.
            FTSpectrum spectrum = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1500, 1600, 1001,
                i => AnalysisTraces.Line(i, 300, 50) + 3 * AnalysisTraces.Line(i, 700, 50));
            // Setting ModelFunction on the options runs the analysis, so LastResult is read only
            // after the function is set.
            IAnalysisController controller = AnalysisTraces.Controller(new CurveFitAnalysis(), spectrum);
            AnalysisTraces.SetRange(controller, 1500, 1600, new NanometersVacuum());

            // As the function editor of the analysis panel hands over a Gaussian typed at 1530 nm.
            var typed = new ModelFunction_Gaussian();
            typed.Mean.Value = 1530.0;
            typed.Sigma.Value = 3.0;
            ((ICurveFitAnalysisOptions)controller.Options).ModelFunction = typed;

            // The fit must stay on the 1 mW line at 1530 nm, which sits at index 300 of 0.1 nm
            // steps from 1500, and not jump to the stronger 3 mW line at 1570 nm.
            var fit = (ModelFunction_Gaussian)((CurveFitData)controller.LastResult).Function;
            Assert.Equal(1530.0, fit.Mean.Value, 2);
            Assert.Equal(1.0, fit.Amplitude.Value, 2);
        }

        [Fact]
        public void CurveFitAnalysisFitsTheDefaultPolynomialPlusAGaussian()
        {
            // A 1 mW line at 1550 nm, 2 nm wide, on a sloping floor, in 0.1 nm steps.
            FTSpectrum spectrum = AnalysisTraces.Spectrum(new NanometersVacuum(), new MilliWatt(), SpectrumType.EmissionSpectrum, 1500, 1600, 1001,
                i => 0.1 + 2e-4 * i + AnalysisTraces.Line(i, 500, 20));
            IAnalysisController controller = AnalysisTraces.Controller(new CurveFitAnalysis(), spectrum);
            AnalysisTraces.SetRange(controller, 1500, 1600, new NanometersVacuum());

            // The function editor's default polynomial with a Gaussian added, as its Add button
            // builds it.
            ((ICurveFitAnalysisOptions)controller.Options).ModelFunction =
                new ModelFunction_Sum(new IModelFunction[] { new ModelFunction_Polynomial(2), new ModelFunction_Gaussian() });

            var result = (CurveFitData)controller.LastResult;
            Assert.NotNull(result.Function);
            // ListParts exposes the terms of the sum, and the single Gaussian among them is the
            // peak. The line at index 500 sits at 1550 nm, and the order-2 polynomial covers the
            // straight floor.
            var gaussian = ((ModelFunction_Sum)result.Function).ListParts().OfType<ModelFunction_Gaussian>().Single();
            Assert.Equal(1550.0, gaussian.Mean.Value, 2);
            Assert.True(result.RSquare > 0.999);
        }

        [Fact]
        public void AbsorbanceOfATransmissionInPercent()
        {
            DataCollection data = Spectra.TwoLines();
            // Trace 0 becomes a transmission of 10 % below 6500 cm^-1 and 1 % above it.
            data.GetTracesInView(DisplayView.Spectrum).SetData(0, Spectrum(6000, 7000, new Wavenumbers(), Unit.Create(Unit.percent), x => x < 6500 ? 10.0 : 1.0));
            using (var dialog = new AdvancedMathWindow(null))
            {
                // As the main window's Math button opens the expression calculator.
                var controller = new TraceMathController(dialog, -1, new DeviceManager(true), DisplayView.Spectrum);
                controller.RegisterTraces(data, DisplayView.Spectrum);
                controller.RegisterUserInterface(MainWindowStandIn.Create());
                controller.ShowDialog();
                dialog.ExpressionToCalculate = "Absorbance(A)";
                // Output index 2 is where the result trace is written and read back below.
                Spectra.Choose(dialog, "cb_OutputTrace", 2);

                Spectra.Click(dialog, "button_Calculate");

                Assert.Equal(string.Empty, dialog.ErrorMessage);
                ISpectrum absorbance = data.GetTracesInView(DisplayView.Spectrum)[2].data.GetSpectrum();
                // Absorbance is -log10(T / 100), so 10 % at the first point, 6000 cm^-1, gives 1,
                // and 1 % at the last point, index 200 at 7000 cm^-1, gives 2.
                Assert.Equal(1.0, absorbance.Value[0], 4);
                Assert.Equal(2.0, absorbance.Value[200], 4);
                dialog.CloseWindow();
            }
        }

        [Fact]
        public void PowerDensityInDbmPerNanometreTurnsIntoThePowerOfEachPointInMilliwatt()
        {
            // 0 dBm/nm, that is 1 mW/nm, on points 0.5 nm apart.
            TraceDataWithArray trace = Spectrum(1500, 1600, new NanometersVacuum(), Unit.Create(Unit.dBmNorm), x => 0.0);

            // The conversion replaces both the unit and the values in the wrapped spectrum.
            trace.ConvertYAxisDataTo(Unit.Create(Unit.mW));

            ISpectrum spectrum = trace.GetSpectrum();
            Assert.Equal(Unit.mW, spectrum.yAxisUnit.ToInt());
            // Index 100 sits at 1550 nm: 1 mW/nm times 0.5 nm gives 0.5 mW.
            Assert.Equal(0.5, spectrum.Value[100], 4);
        }

        [Fact]
        public void LibraryTraceLogKeepsTheInstrumentsOpenedAndClosedAndWritesThemWhenStarted()
        {
            var settings = new SystemSettings();
            // The current operator library is saved first so that the finally block can put it
            // back.
            string operatorLibrary = settings.OperatorLibrary;
            // A GUID makes the folder name unique, and the trailing separator lets a file name be
            // appended directly.
            string folder = Path.Combine(Path.GetTempPath(), "tracelog-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            try
            {
                int index = DeviceLocator.CreateVirtualSpectrometer(InstrumentModel.VirtualOSA202);
                using (var device = new LibDeviceInterface((uint)index))
                {
                    Assert.True(device.CloseSpectrometer().Success);
                    // The first close succeeds, and the second finds nothing to close, so it fails
                    // and writes the error line looked for below.
                    Assert.False(device.CloseSpectrometer().Success);
                }

                // The tail, as the trace log dialog's Library tab reads it: newest line first.
                var tail = settings.GetTraceLogTail().Split(new[] { Environment.NewLine }, StringSplitOptions.None).ToList();
                string error = "Error SpectrometerNotFound: no instrument to close at index " + index;
                int errorLine = tail.FindIndex(line => line.EndsWith(error));
                // Each search starts just after the previous hit. Because the tail is newest
                // first, error, closed and opened must appear in that order.
                int closedLine = tail.FindIndex(errorLine + 1, line => line.EndsWith("closed the instrument at index " + index));
                // D3 pads the index to three digits, so index 2 appears as VIRTUAL002.
                int openedLine = tail.FindIndex(closedLine + 1, line => line.Contains("opened the simulated instrument VIRTUAL" + index.ToString("D3")));
                Assert.True(0 <= errorLine && errorLine < closedLine && closedLine < openedLine);

                // Continuous saving of the Library tab: the lines so far, oldest first, then each
                // new one.
                settings.OperatorLibrary = folder;
                settings.TraceLogFileID = 4;
                // Setting the library folder and the file ID turns continuous saving on, so the
                // flag reads true without being set.
                Assert.True(settings.LogTraceLogMessages);
                int second = DeviceLocator.CreateVirtualSpectrometer(InstrumentModel.VirtualOSA202);
                new LibDeviceInterface((uint)second).CloseSpectrometer();
                var file = File.ReadAllLines(folder + "TraceLog_4.txt").ToList();
                int errorInFile = file.FindIndex(line => line.EndsWith(error));
                // The file is oldest first, so the earlier error line must come before the close
                // of the second instrument.
                Assert.True(0 <= errorInFile && errorInFile < file.FindLastIndex(line => line.EndsWith("closed the instrument at index " + second)));
            }
            finally
            {
                // Logging is switched off before the library is restored and the folder deleted,
                // so no further lines are written to the folder being removed.
                settings.LogTraceLogMessages = false;
                settings.OperatorLibrary = operatorLibrary;
                Directory.Delete(folder, true);
            }
        }
    }
}
