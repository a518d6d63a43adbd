/*
 * Builds a spectrum collection of four traces with a spike in trace A and opens the smoothing
 * dialog through its controller, as the main window's Smooth button does. The test switches the
 * method to moving average, sends the output to trace B and confirms with OK. Then it checks that
 * trace B holds the spread-out spike while trace A keeps its own. OK can be disabled right after
 * the dialog opens and again after the method changes, so each of these steps is followed by a
 * wait until OK is enabled.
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
    /// Math ▸ Smooth as the main window opens it: the dialog previews the smoothing of the
    /// input trace and OK writes the result into the output trace.
    /// </summary>
    [Collection("RalleLin")]
    public class MathDialogTests
    {
        /// <summary>
        /// A flat spectrum of 1 mW with one point of 11 mW in the middle.
        /// </summary>
        internal static TraceDataWithArray Spike()
        {
            // 21 points put the spike at index 10 with ten points on each side; x runs from 6000
            // to 7000 wavenumbers, which is 50 per step.
            var spectrum = new FTSpectrum(21, false, false);
            spectrum.Length = 21;
            spectrum.xAxisUnit = new Wavenumbers();
            spectrum.yAxisUnit = new MilliWatt();
            spectrum.XMin = 6000;
            spectrum.XMax = 7000;
            for (int i = 0; i < 21; i++)
                spectrum.Value[i] = (i == 10) ? 11f : 1f;
            spectrum.UpdateYLimits();
            return TraceDataWithArray.Wrap(spectrum);
        }

        internal static void WaitWhileDisabled(Control control)
        {
            // DoEvents keeps this GUI thread handling messages so the dialog can enable OK again;
            // after 20 seconds the assertion fails instead of the test hanging.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!control.Enabled && DateTime.Now < end)
                Application.DoEvents();
            Assert.True(control.Enabled);
        }

        [Fact]
        public void SmoothingWithAMovingAverageSpreadsTheSpikeIntoTheOutputTrace()
        {
            MainGuiThread.Run(() =>
            {
                var data = new DataCollection(4, new SoftwareSettings());
                ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
                traces.SetData(0, Spike());

                // As the Smooth button of the main window opens it.
                var controller = new SmoothOptionDialogController(ControllerFactory.Instance());
                controller.RegisterTraceCollection(traces, DisplayView.Spectrum);
                controller.RegisterSettings(new SoftwareSettings());
                controller.RegisterGUI(null);
                using (var owner = new Form())
                {
                    owner.Show();
                    // ShowDialog returns while the dialog is still open, so it is looked up
                    // afterwards among the owner's owned forms.
                    controller.ShowDialog(owner);
                    Form dialog = owner.OwnedForms.OfType<SmoothOptionDialog>().Single();
                    var ok = (Button)dialog.Controls.Find("btnOk", true).Single();
                    WaitWhileDisabled(ok);

                    var method = (ComboBox)dialog.Controls.Find("cbMethod", true).Single();
                    // The entry is chosen by its text, so the order of the items does not matter.
                    method.SelectedIndex = method.Items.IndexOf("Moving Average");
                    WaitWhileDisabled(ok);
                    ((ComboBox)dialog.Controls.Find("combo_outputTrace", true).Single()).SelectedIndex = 1;
                    // Trace B is empty, so no question asks to replace its data.
                    using (var messages = new FTSCalibrationAssistantTests.MessageBoxWatcher())
                    {
                        ok.PerformClick();
                        Assert.Empty(messages.Shown);
                    }
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                }

                // Trace B (index 1) is the output trace chosen above.
                var smoothed = traces[1].data.GetSpectrum().Value;
                Assert.Equal(21, smoothed.Count);
                // Moving average lowers the 11 mW peak and raises its neighbour, so both values
                // lie between the flat level and the peak.
                Assert.InRange(smoothed[10], 1.5f, 10.5f);
                Assert.InRange(smoothed[9], 1.5f, 10.5f);
                // Index 0 is too far from the spike to change and stays at 1 mW.
                Assert.Equal(1f, smoothed[0], 3);
                // The input trace keeps its spike, so smoothing wrote only into the output trace.
                Assert.Equal(11f, traces[0].data.GetSpectrum().Value[10], 3);
            });
        }
    }
}
