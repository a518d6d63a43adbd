/*
 * Runs the main window's math operations on synthetic data whose results are known and checks them
 * numerically, along with the ratio query of the noise generator. Cut and Smooth go through
 * RunMathDialog. It puts the input in trace A, opens the dialog owned by a shown form, lets the
 * test set the controls, and sends the result to trace B with OK. Blackbody and phase correction
 * use controllers whose Run opens a modal dialog, so a WinForms timer fills in and confirms that
 * dialog from within its loop. The Int→Spec case calls InterferogramToSpectrum directly on a
 * cosine interferogram whose line positions and heights are known in advance.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using FTSGUI;
using FTSGUIController;
using FTSUserInterface.Data;
using RalleLin;
using RalleLin.Data;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// Math jobs of the main window as its buttons create them: Cut, Smooth, Blackbody and
    /// Int→Spec.
    /// </summary>
    [Collection("RalleLin")]
    public class MathJobsTests
    {
        /// <summary>
        /// A Gaussian at 1535 nm on a slope, 1500 to 1600 nm in steps of 1 nm.
        /// </summary>
        private static TraceDataWithArray GaussianOnASlope()
        {
            var spectrum = new FTSpectrum(101, false, false);
            spectrum.Length = 101;
            spectrum.xAxisUnit = new NanometersVacuum();
            spectrum.yAxisUnit = new MilliWatt();
            spectrum.XMin = 1500;
            spectrum.XMax = 1600;
            // Point i lies at 1500 + i nm: a slope of 0.01 per point plus a Gaussian of height 1
            // and width 3 nm centred at i = 35; e.g. i = 35 gives 0.35 + 1 = 1.35.
            for (int i = 0; i < 101; i++)
                spectrum.Value[i] = (float)(0.01 * i + Math.Exp(-Math.Pow((1500 + i - 1535) / 3.0, 2)));
            // Recomputed after the values are written, so YMin and YMax reflect them.
            spectrum.UpdateYLimits();
            return TraceDataWithArray.Wrap(spectrum);
        }

        /// <summary>
        /// Opens a math dialog as the main window does, lets the user set it, writes the result
        /// into trace B with OK and returns the trace collection.
        /// </summary>
        private static ITraceCollection RunMathDialog<TDialog>(MathDialogController controller, TraceDataWithArray input, Action<Form, Button> setUp) where TDialog : Form
        {
            // Four traces: the input goes to index 0 (A), and the dialog writes to index 1 (B) as
            // chosen through combo_outputTrace.
            var data = new DataCollection(4, new SoftwareSettings());
            ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
            traces.SetData(0, input);
            controller.RegisterTraceCollection(traces, DisplayView.Spectrum);
            controller.RegisterSettings(new SoftwareSettings());
            controller.RegisterGUI(null);
            using (var owner = new Form())
            {
                // The owner is shown so it can own the dialog; ShowDialog returns with the dialog
                // still open, which is why the dialog is found afterwards among OwnedForms.
                owner.Show();
                controller.ShowDialog(owner);
                Form dialog = owner.OwnedForms.OfType<TDialog>().Single();
                var ok = (Button)dialog.Controls.Find("btnOk", true).Single();
                // WaitWhileDisabled on OK runs before any control is touched; setUp receives OK so
                // it can repeat the wait between its own edits.
                MathDialogTests.WaitWhileDisabled(ok);
                setUp(dialog, ok);
                ((ComboBox)dialog.Controls.Find("combo_outputTrace", true).Single()).SelectedIndex = 1;
                // Clicking OK runs the operation into trace B and sets DialogResult, checked next.
                ok.PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
            }
            return traces;
        }

        [Fact]
        public void CutOf1530To1540NanometresKeepsThosePoints()
        {
            MainGuiThread.Run(() =>
            {
                TraceDataWithArray input = GaussianOnASlope();
                ITraceCollection traces = RunMathDialog<CutTraceDialog>(new CutTraceDialogController(ControllerFactory.Instance()), input, (dialog, ok) =>
                {
                    ((NumericUpDown)dialog.Controls.Find("nud_From", true).Single()).Value = 1530;
                    ((NumericUpDown)dialog.Controls.Find("nud_To", true).Single()).Value = 1540;
                });

                // The end of the range is padded by one point (UnaryOperatorOnXAxisRegion).
                ISpectrum cut = traces[1].data.GetSpectrum();
                // 1530 to 1540 nm at 1 nm is 11 points; a twelfth point from the padded end is
                // allowed.
                Assert.InRange(cut.Length, 11u, 12u);
                for (int i = 0; i < 11; i++)
                {
                    // Point i of the cut lies at 1530 + i nm and equals input point 30 + i, e.g.
                    // cut point 5 is input point 35, the top of the Gaussian.
                    Assert.Equal(1530 + i, cut.GetXAtIndex(i), 3);
                    Assert.Equal(input.GetSpectrum().Value[30 + i], cut.Value[i]);
                }
                // The cut's Y limits must come from its own values, not from the wider input.
                Assert.Equal(cut.Value.Max(), cut.YMax, 5);
                Assert.Equal(cut.Value.Min(), cut.YMin, 5);
            });
        }

        [Fact]
        public void SmoothingWithWidth5And3PassesKeepsTheTypedValues()
        {
            MainGuiThread.Run(() =>
            {
                ITraceCollection traces = RunMathDialog<SmoothOptionDialog>(new SmoothOptionDialogController(ControllerFactory.Instance()), MathDialogTests.Spike(), (dialog, ok) =>
                {
                    var method = (ComboBox)dialog.Controls.Find("cbMethod", true).Single();
                    // The method is picked by its item text, so the index does not depend on the
                    // order of the combo's items.
                    method.SelectedIndex = method.Items.IndexOf("Moving Average");
                    MathDialogTests.WaitWhileDisabled(ok);
                    ((NumericUpDown)dialog.Controls.Find("nudParam1", true).Single()).Value = 5;
                    MathDialogTests.WaitWhileDisabled(ok);
                    ((NumericUpDown)dialog.Controls.Find("nudParam2", true).Single()).Value = 3;
                    MathDialogTests.WaitWhileDisabled(ok);
                    // Read back after all edits to show that setting the passes did not reset the
                    // width.
                    Assert.Equal(5m, ((NumericUpDown)dialog.Controls.Find("nudParam1", true).Single()).Value);
                });

                // Three passes of a 5-point average put 19/125 of the spike of 10 on its own point
                // (one pass of width 3 leaves 1/3 of it there, one of width 5 1/5).
                var smoothed = traces[1].data.GetSpectrum().Value;
                // Centre traced: three offsets, each from -2 to 2, sum to 0 in 19 of 125 ways. The
                // assertions take a baseline of 1 and a spike of 10 at index 10.
                Assert.Equal(1 + 10 * 19 / 125f, smoothed[10], 4);
                // Index 4 is 6 from the spike, reached only by three offsets of -2, so it gets 1
                // in 125; index 3 is 7 away, beyond three half widths, and stays at the baseline
                // 1.
                Assert.Equal(1 + 10 * 1 / 125f, smoothed[4], 4);
                Assert.Equal(1f, smoothed[3], 4);
            });
        }

        [Fact]
        public void BlackbodyAt1500KelvinPeaksNear1932Nanometres()
        {
            MainGuiThread.Run(() =>
            {
                var data = new DataCollection(4, new SoftwareSettings());
                ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
                var settings = new SoftwareSettings();
                // Nanometres as x unit, so the generated spectrum's x values compare with the nm
                // checks below.
                settings.xAxisUnit = new NanometersVacuum();
                var controller = (ManualTraceManipulationController)new BlackBodySpectrumGenerationController();
                controller.RegisterTraces(traces, DisplayView.Spectrum);
                controller.RegisterGUIInterface((FTSGUIMainUserInterface)new FTSUserInterfaceTests.MainWindowStandIn(typeof(FTSGUIMainUserInterface), null).GetTransparentProxy());
                controller.RegisterSettings(settings);

                // The user types 1500 K into the dialog and keeps the even x axis it offers.
                decimal shownTemperature = 0;
                using (var user = new Timer { Interval = 100 })
                {
                    // Run below blocks in the dialog's modal loop; each tick waits until the
                    // dialog is both open and visible, then stops the timer so it acts only once.
                    user.Tick += (sender, e) =>
                    {
                        Form dialog = Application.OpenForms.OfType<BlackBodySpectrumDialog>().FirstOrDefault();
                        if (dialog == null || !dialog.Visible)
                            return;
                        user.Stop();
                        var temperature = (NumericUpDown)dialog.Controls.Find("nud_Temperature", true).Single();
                        // The value the dialog offers is kept before it is overwritten, and
                        // afterwards must lie between 200 and 20000 K.
                        shownTemperature = temperature.Value;
                        temperature.Value = 1500;
                        ((Button)dialog.Controls.Find("btn_Ok", true).Single()).PerformClick();
                    };
                    user.Start();
                    // If Run fails, its status message becomes the assertion text.
                    Assert.True(controller.Run(), controller.GetStatusMessage());
                }

                Assert.InRange(shownTemperature, 200m, 20000m);
                ISpectrum spectrum = traces[0].data.GetSpectrum();
                // The result lands in trace A (index 0) and spans 900 to 2500 nm.
                Assert.Equal(900, spectrum.GetXAtIndex(0), 1);
                Assert.Equal(2500, spectrum.GetXAtIndex((int)spectrum.Length - 1), 1);
                // Index of the largest value; because the comparison is strict, the first of equal
                // maxima wins.
                int peak = Enumerable.Range(0, (int)spectrum.Length).Aggregate((a, b) => spectrum.Value[b] > spectrum.Value[a] ? b : a);
                // Wien: 2897.77 µm K / 1500 K = 1931.8 nm.
                Assert.InRange(spectrum.GetXAtIndex(peak), 1930.0, 1933.5);
            });
        }

        [Fact]
        public void InterferogramOfTwoLinesBecomesTheirSpectrum()
        {
            // 4096 samples at half a reference wavelength of 632.99 nm; lines of amplitudes 2 and
            // 1 on an offset, at the wavenumbers of bins 843 and 830 (6503.1 and 6402.9 cm-1).
            const int n = 4096;
            // dx is 3.16495e-5 cm, half of 632.99 nm; n * dx is 0.12963 cm, so bin = 1/(n * dx) is
            // about 7.714 cm-1.
            const double dx = 632.99e-7 / 2, bin = 1 / (n * dx);
            var interferogram = new TraceData_Interferogram(n, false);
            var samples = (FTSpectrum)interferogram.GetSpectrum();
            samples.Length = n;
            samples.SamplingDistance_cm_vac = dx;
            // The x axis runs from -2048 dx to 2047 dx, so sample n/2 sits at zero path
            // difference.
            samples.XMin = -n / 2 * dx;
            samples.XMax = (n / 2 - 1) * dx;
            for (int i = 0; i < n; i++)
            {
                double x = (i - n / 2) * dx;
                // Both cosines peak at x = 0, the centre sample, so the lines carry no phase
                // offset; the 1000 adds only a constant.
                samples.Value[i] = (float)(1000 + 2 * Math.Cos(2 * Math.PI * 843 * bin * x) + Math.Cos(2 * Math.PI * 830 * bin * x));
            }
            samples.UpdateYLimits();

            // As the Int→Spec button of the main window converts the active interferogram.
            TraceData_Spectrum spectrum;
            using (var conversion = new InterferogramToSpectrum())
            {
                spectrum = conversion.Calculate(interferogram);
            }

            ISpectrum lines = spectrum.GetSpectrum();
            Assert.True(lines.xAxisUnit is Wavenumbers);
            // A peak is higher than its left neighbour, not lower than its right one and above
            // 0.3; the first and last points are skipped because each lacks a neighbour.
            int[] peaks = Enumerable.Range(1, (int)lines.Length - 2)
                .Where(i => lines.Value[i] > lines.Value[i - 1] && lines.Value[i] >= lines.Value[i + 1] && lines.Value[i] > 0.3)
                .ToArray();
            Assert.Equal(2, peaks.Length);
            // Index order is expected to follow wavenumber, so 830 * bin comes first; the heights
            // checked next match the cosine amplitudes 1 and 2.
            Assert.Equal(830 * bin, lines.GetXAtIndex(peaks[0]), 1);
            Assert.Equal(843 * bin, lines.GetXAtIndex(peaks[1]), 1);
            Assert.Equal(1, lines.Value[peaks[0]], 2);
            Assert.Equal(2, lines.Value[peaks[1]], 2);
        }

        /// <summary>
        /// Phase correction of an interferogram whose instrument range is unknown: the band the
        /// user enters, 6000 to 7000 cm-1, keeps the line at 6503 cm-1 in the corrected
        /// interferogram.
        /// </summary>
        [Fact]
        public void PhaseCorrectionUsesTheWavenumberBandTheUserEnters()
        {
            const int n = 4096;
            const double dx = 632.99e-7 / 2, bin = 1 / (n * dx);
            var interferogram = new TraceData_Interferogram(n, false);
            var samples = (FTSpectrum)interferogram.GetSpectrum();
            samples.Length = n;
            samples.SamplingDistance_cm_vac = dx;
            samples.XMin = -n / 2 * dx;
            samples.XMax = (n / 2 - 1) * dx;
            // Per the summary, this leaves the instrument range unknown, so the controller asks
            // for it through QueryInstrumentPropertiesDlg, which the timer below fills in.
            samples.XMinWavenr = -1;
            for (int i = 0; i < n; i++)
                samples.Value[i] = (float)(1000 + 2 * Math.Cos(2 * Math.PI * 843 * bin * (i - n / 2) * dx));
            samples.UpdateYLimits();

            MainGuiThread.Run(() =>
            {
                var data = new DataCollection(4, new SoftwareSettings());
                ITraceCollection traces = data.GetTracesInView(DisplayView.Interferogram);
                traces.SetData(0, interferogram);
                var controller = new InterferogramPhaseCorrectionController();
                controller.RegisterTraces(traces, DisplayView.Interferogram);
                controller.RegisterSettings(new SoftwareSettings());
                using (new FTSCalibrationAssistantTests.MessageBoxWatcher())
                using (var timer = new Timer { Interval = 100 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        Form dialog = Application.OpenForms.OfType<QueryInstrumentPropertiesDlg>().FirstOrDefault();
                        if (dialog == null)
                            return;
                        timer.Stop();
                        ((NumericUpDown)dialog.Controls.Find("nud_MinWavenumber", true).Single()).Value = 6000;
                        ((NumericUpDown)dialog.Controls.Find("nud_MaxWavenumber", true).Single()).Value = 7000;
                        ((Button)dialog.Controls.Find("btn_OK", true).Single()).PerformClick();
                    };
                    timer.Start();
                    Assert.True(controller.Run(), controller.GetStatusMessage());
                }
                ISpectrum corrected = traces[0].data.GetSpectrum();
                // The input spans 4 from trough to crest; a spread between 1 and 5 shows the line
                // survives the correction instead of vanishing or growing.
                Assert.InRange(corrected.Value.Max() - corrected.Value.Min(), 1.0, 5.0);
            });
        }

        /// <summary>
        /// A signal to noise ratio pasted with a comma as decimal separator into the query of the
        /// Noise button is returned as that ratio.
        /// </summary>
        [Fact]
        public void NoiseRatioPastedWithADecimalCommaIsTakenAsTyped()
        {
            MainGuiThread.Run(() =>
            {
                // Set up as NoiseGenerationController asks for the ratio.
                using (var dialog = new QuerySelectionDialog())
                {
                    dialog.Query = "Select desired Signal to Noise Ratio [dB]";
                    dialog.SelectedValue = 40;
                    dialog.View = QueryView.PowerRatioDB;
                    // Show and DoEvents let the dialog create its controls before they are
                    // searched.
                    dialog.Show();
                    Application.DoEvents();

                    var ratio = (TextBox)dialog.Controls.Find("numericBox", true).Single();
                    ratio.SelectAll();
                    // Paste replaces the selected start value, so the box holds only "32,5"; the
                    // comma must be read as the decimal separator, giving 32.5.
                    ratio.Paste("32,5");
                    ((Button)dialog.Controls.Find("btn_OK", true).Single()).PerformClick();

                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    // Compared to 9 decimals, so a reading of 325 or 32 fails.
                    Assert.Equal(32.5, dialog.SelectedValue, 9);
                }
            });
        }
    }
}
