/*
 * Exercises the long-term tracking, replay and auto-save parts of the GUI using small spectra
 * built by SeriesData. A statistics analysis driven through AnalysisManager feeds a LongTermTest,
 * whose mean series is shown in a TimeSeriesPanel. An experiment setup is written to XML and read
 * back, and saved CSV files are stepped through in ReplayDialog. Checking a trace in
 * AutoSaveDialog yields one activated save item. Message boxes are collected by a watcher and
 * checked, and the replay test removes the directory it creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using FTSGUI;
using FTSGUIController.LongTermTracking;
using FTSUserInterface.Settings;
using RalleLin;
using RalleLin.Analysis;
using RalleLin.AutoSaveData;
using RalleLin.Data;
using RalleLin.FileIO;
using RalleLin.LongTermTracking;
using RalleLin.LongTermTracking.Parameters;
using RalleLin.Settings;
using RalleLin.Statistics;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    internal static class SeriesData
    {
        /// <summary>
        /// Values scale * (1, 2, ... 11) from 6000 to 7000 cm-1.
        /// </summary>
        public static TraceDataWithArray Line(float scale)
        {
            // Offset 0; the scale multiplies each value, so index 10 holds 11 * scale, e.g. 22 for
            // scale 2.
            TraceDataWithArray line = FTSUserInterfaceTests.Spectra.Line(scale, 0);
            // One second apart, as spectra acquired one after another.
            line.TimeStamp = new DateTime(2026, 1, 1).AddSeconds(scale);
            return line;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches nested controls too; Single fails if the name is missing or used twice.
            return (T)parent.Controls.Find(name, true).Single();
        }
    }

    [Collection("RalleLin")]
    public class LongTermTrackingTests
    {
        [Fact]
        public void MeanOfEachAnalysisReachesThePanelWithItsStatistics()
        {
            var traces = new TraceCollection(4);
            traces.SetData(0, SeriesData.Line(1));
            // The main window hands the analysis manager the traces of all views.
            var manager = new AnalysisManager();
            manager.RegisterUserSettings(new SoftwareSettings());
            // Only the second of the five collections holds data, the one the monitor of Trace A
            // reads.
            manager.RegisterTraceCollections(new TraceCollection(4), traces, new TraceCollection(4), new TraceCollection(4), new TraceCollection(4));
            var controller = new StatisticsAnalysisController(new StatisticsAnalysis());
            manager.Add(controller);

            // As the setup dialog leaves it: one monitor of the mean, in a running test that
            // listens to the analyses.
            var monitor = new AnalysisResultMonitor(controller.Mode().NewResult(), controller, false);
            // Only the parameter named "mean" is monitored, on Trace A.
            monitor.Setup(monitor.GetPossibleParameters().Where(p => p.ParameterName == "mean").ToArray(), "Trace A");
            var longTermTest = new LongTermTest();
            longTermTest.AddMonitorGroup(new IParameterMonitor[] { monitor });
            longTermTest.RegisterAnalysisManager(manager);

            // Each Update is expected to add one mean to the series; for scale * (1 to 11) the
            // mean is 6 * scale, so the means are 6, 12 and 18.
            foreach (float scale in new[] { 1f, 2f, 3f })
            {
                traces.SetData(0, SeriesData.Line(scale));
                controller.Update();
            }

            using (var panel = new TimeSeriesPanel(true, new TimeSeriesPanelSettings()))
            {
                ITimeSeries mean = longTermTest.GetParameter(0);
                // The panel's data type is taken from the series before any values are given to
                // it.
                panel.Controller.DataType = mean.OriginalDataType();
                panel.ShowStatistics = true;

                panel.UpdateValues(mean);
                // One mean per spectrum, the third three times the first.
                Assert.Equal(3u, panel.Controller.GetDataLength());
                Assert.StartsWith("Length: 3", panel.Controller.FormatStatistics());
                Histogram histogram = panel.Controller.GetDataHistogram();
                Assert.Equal(3u, histogram.DataCount);
                Assert.Equal(mean.Value(0), histogram.LowerBound, 4);
                // The bounds span the data: 6 to 18, the lowest and highest means.
                Assert.Equal(3 * mean.Value(0), histogram.UpperBound, 4);

                // A later point is added to the points already held, also outside the buckets.
                traces.SetData(0, SeriesData.Line(4));
                controller.Update();
                // The fourth mean, 24, lies above the upper bound of 18.
                panel.UpdateValues(mean);
                Assert.Equal(4u, panel.Controller.GetDataLength());
                Assert.Equal(4u, panel.Controller.GetDataHistogram().DataCount);
                Assert.StartsWith("Length: 4", panel.Controller.FormatStatistics());

                // Clearing the collected data empties the panel.
                longTermTest.ClearData();
                panel.UpdateValues(longTermTest.GetParameter(0));
                Assert.Equal(0u, panel.Controller.GetDataLength());
            }
        }

        [Fact]
        public void SelectionOfARunIsRestoredFromItsXml()
        {
            var mean = new ParameterIdentifyer("Statistics Analysis", "Mean Value", "mean", typeof(double), 0);
            var rms = new ParameterIdentifyer("Statistics Analysis", "Root Mean Square", "RMS", typeof(double), 0);
            // RMS is offered but switched off, so only mean counts as enabled.
            rms.Enabled = false;
            var setup = new LongTermExperimentSetup();
            setup.EnableMonitorWithParameters("Statistics", new[] { mean, rms });
            // A monitor disabled by name must come back disabled after the round trip.
            setup.DisableMonitor("DeviceStatus_M00123");

            // The next setup tree starts from the XML of the last run.
            XElement saved = setup.ToXML();
            var restored = new LongTermExperimentSetup(saved);

            Assert.Equal(LongTermExperimentSetup.Name(), saved.Name.LocalName);
            Assert.True(restored.IsMonitorEnabled("Statistics"));
            Assert.False(restored.IsMonitorEnabled("DeviceStatus_M00123"));
            Assert.Equal(new List<string> { "mean" }, restored.EnabledParametersForMonitor("Statistics"));
            var offered = new[]
            {
                new ParameterIdentifyer("Statistics Analysis", "Mean Value", "mean", typeof(double), 0),
                new ParameterIdentifyer("Statistics Analysis", "Root Mean Square", "RMS", typeof(double), 0),
            };
            // Fresh identifiers with the same names take their Enabled flags from the restored
            // selection.
            restored.RestoreParameters("Statistics", offered);
            Assert.True(offered[0].Enabled);
            Assert.False(offered[1].Enabled);
        }
    }

    [Collection("RalleLin")]
    public class ReplayDialogTests
    {
        [Fact]
        public void NextAndPreviousLoadTheSavedSpectraIntoTheChosenTrace()
        {
            // A new directory under temp, unique per run, deleted with its contents in finally.
            string directory = Path.Combine(Path.GetTempPath(), "replay_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                // Named as auto save names its files.
                for (int i = 0; i < 3; i++)
                {
                    // File i holds scale i + 1, so value 10 is 11, 22 and 33; the files are named
                    // Run000000000.csv to Run000000002.csv.
                    SeriesData.Line(i + 1).SaveToFile(Path.Combine(directory, string.Format("Run{0:D9}.csv", i)), SpectrumFileFormat.CSV);
                }

                var traces = new TraceCollection(4);
                var loaded = new List<uint>();
                using (var messages = new FTSCalibrationAssistantTests.MessageBoxWatcher())
                using (var dialog = new ReplayDialog())
                {
                    // The trace collection is set on the public field directly, and the directory
                    // comes from Configuration rather than being typed.
                    dialog.m_traces = traces;
                    dialog.Configuration = new XElement("ReplayDialogConfiguration", new XElement("Directory", directory));
                    // Each load reports the trace index it wrote to.
                    dialog.TraceLoaded += (sender, e) => loaded.Add(e.TraceIndex);
                    dialog.Show();
                    Application.DoEvents();

                    // Index 2 of the combo matches traces[2], checked below.
                    SeriesData.Find<ComboBox>(dialog, "cb_Traces").SelectedIndex = 2;
                    SeriesData.Find<Button>(dialog, "btn_BrowseDirectory").PerformClick();
                    Assert.Empty(messages.Shown);
                    Button next = SeriesData.Find<Button>(dialog, "btn_Next");
                    Button previous = SeriesData.Find<Button>(dialog, "btn_Previous");

                    next.PerformClick();
                    Assert.Empty(messages.Shown);
                    // The first Next loads the first file, whose value 10 is 11.
                    Assert.Equal(11.0, traces[2].data.GetValueAtIndex(10), 3);
                    next.PerformClick();
                    Assert.Equal(22.0, traces[2].data.GetValueAtIndex(10), 3);
                    Assert.True(previous.Enabled);
                    // After two loads Previous is enabled, and it goes back to the first file.
                    previous.PerformClick();
                    Assert.Equal(11.0, traces[2].data.GetValueAtIndex(10), 3);
                    // Three loads, each into trace 2.
                    Assert.Equal(new List<uint> { 2, 2, 2 }, loaded);

                    // Change Directory opens the folder browser; closing it keeps the directory.
                    var browsers = new List<string>();
                    using (var timer = new Timer { Interval = 100 })
                    {
                        timer.Tick += (sender, e) =>
                        {
                            // Every form other than the replay dialog counts as the folder
                            // browser; its title is recorded and it is closed, which lets the
                            // click below return.
                            foreach (Form browser in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToList())
                            {
                                browsers.Add(browser.Text);
                                browser.Close();
                            }
                        };
                        timer.Start();
                        SeriesData.Find<Button>(dialog, "btn_BrowseDirectory").PerformClick();
                    }
                    Assert.Equal(new List<string> { "Browse For Folder" }, browsers);
                    Assert.Equal(directory, SeriesData.Find<TextBox>(dialog, "tb_pathInput").Text);
                    dialog.Close();
                }
            }
            finally
            {
                // Recursive, so the saved CSV files go too.
                Directory.Delete(directory, true);
            }
        }
    }

    [Collection("RalleLin")]
    public class AutoSaveDialogTests
    {
        [Fact]
        public void CheckingATraceActivatesItsItemWithTheSettingsShown()
        {
            // The temp directory is put in the history so the directory combo offers it at index
            // 0.
            string directory = Path.GetTempPath();
            var spectra = new TraceCollection(4);
            // Only spectrum trace B (index 1) holds data.
            spectra.SetData(1, SeriesData.Line(1));
            var history = new ApplicationHistory();
            history.RecentAutoSaveDirectories.Add(directory);

            using (var messages = new FTSCalibrationAssistantTests.MessageBoxWatcher())
            using (var dialog = new AutoSaveDialog(new AutoSaveSettings(), spectra, new TraceCollection(4), new TraceCollection(4), new TraceCollection(4), new TraceCollection(4)))
            {
                dialog.LoadHistory(history);
                dialog.Show();
                Application.DoEvents();

                TreeView tree = SeriesData.Find<TreeView>(dialog, "tvDevicesAndTraces");
                TreeNode traceB = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Spectrum traces").Nodes.Cast<TreeNode>().Single(n => n.Text == "B");
                traceB.Checked = true;
                // Checking a trace's node also selects it, so the settings shown belong to that
                // trace.
                Assert.Same(traceB, tree.SelectedNode);

                SeriesData.Find<ComboBox>(dialog, "comboBox_saveDirectory").SelectedIndex = 0;
                SeriesData.Find<TextBox>(dialog, "textBox_filePrefix").Text = "Run";
                // Saving every Xth spectrum maps to AutoSaveInterval.Updates.
                SeriesData.Find<RadioButton>(dialog, "radio_SaveEvery_Xth_Spectrum").Checked = true;

                // Applying must succeed and leave exactly one activated item, the one for trace B.
                Assert.True(dialog.ApplyAutoSaveSettingsIfValid());
                AutoSaveItem item = dialog.AutoSaveSettings.GetAllActivatedItems().Single();
                Assert.Equal(AutoSaveItemType.SpectrumTrace, item.SourceType);
                Assert.Equal("B", item.SourceDevice);
                Assert.Equal(directory, item.FileDirectory);
                Assert.Equal("Run", item.FilePrefix);
                Assert.Equal(AutoSaveInterval.Updates, item.LimitTimeBetweenSaves);
                // Applying also shows a message naming Spectrum Trace B, found in the second item
                // of a collected message.
                Assert.Contains(messages.Shown, m => m.Item2.Contains("Spectrum Trace B"));

                // Unchecking it switches saving off again.
                traceB.Checked = false;
                // After unchecking, applying again leaves no activated item.
                Assert.True(dialog.ApplyAutoSaveSettingsIfValid());
                Assert.Empty(dialog.AutoSaveSettings.GetAllActivatedItems());
                dialog.Close();
            }
        }
    }
}
