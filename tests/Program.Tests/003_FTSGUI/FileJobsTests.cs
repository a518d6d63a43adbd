/*
 * Drives the file menu's jobs from their dialogs down to the files. Python and C# scripts run
 * through the script controllers on MainGuiThread's thread, with a RealProxy standing in for the
 * main window as _gui. Auto-save is checked for a refused, then created, folder and for a series
 * whose saved files the replay dialog plays back. WaitFor pumps messages until a condition holds
 * or a minute passes. Scripts, folders and series get GUID names in the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using System.Xml.Linq;
using FTSGUI;
using FTSGUIController;
using FTSUserInterface.Settings;
using RalleLin;
using RalleLin.AutoSaveData;
using RalleLin.Data;
using RalleLin.Settings;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// Scripts, auto-save and replay of auto-saved series, from the file menu's dialogs down to the
    /// files.
    /// </summary>
    [Collection("RalleLin")]
    public class FileJobsTests
    {
        /// <summary>
        /// The main window as a script sees it through _gui: the spectrum traces.
        /// </summary>
        private sealed class ScriptedMainWindow : RealProxy
        {
            /// <summary>
            /// The test shares this collection, so its assertions see what a script wrote.
            /// </summary>
            private readonly TraceCollection _traces;

            /// <summary>
            /// Passing IUserInterface lets the transparent proxy be cast to that interface; every
            /// call on it arrives in Invoke.
            /// </summary>
            public ScriptedMainWindow(TraceCollection traces) : base(typeof(IUserInterface))
            {
                _traces = traces;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                object result = null;
                switch (call.MethodName)
                {
                    case "GetSpectrumTrace": result = _traces.GetTrace((int)call.Args[0]); break;
                    // The script passes a boxed int, which must be unboxed as int before it
                    // becomes uint; unboxing it straight to uint would throw InvalidCastException.
                    case "SetSpectrumTrace": _traces.SetData((uint)(int)call.Args[0], (Trace)call.Args[1]); break;
                    // Any other interface member fails the script with the member's name.
                    default: throw new NotSupportedException(call.MethodName);
                }
                // The ReturnMessage carries the result with no out arguments; it is null for
                // SetSpectrumTrace.
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }

        private static void WaitFor(Func<bool> done)
        {
            // The one-minute limit keeps a stuck job from hanging the run; callers check the
            // condition afterwards.
            DateTime end = DateTime.Now.AddMinutes(1);
            while (!done() && DateTime.Now < end)
            {
                // Pumping this thread's messages lets work posted back to it run and set the
                // condition.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // A last pump delivers whatever was queued as the condition became true.
            Application.DoEvents();
        }

        /// <summary>
        /// Runs the script file as the script window's Run does and returns its output lines once
        /// it has stopped or failed to compile.
        /// </summary>
        private static List<string> RunScript(string source, TraceCollection traces)
        {
            string file = Path.Combine(Path.GetTempPath(), "script_" + Guid.NewGuid().ToString("N") + ".py");
            File.WriteAllText(file, source);
            var lines = new List<string>();
            MainGuiThread.Run(() =>
            {
                // The window hosts the editor panel and the output box the controller writes to.
                using (var window = new Form())
                {
                    var editor = new Panel { Dock = DockStyle.Fill };
                    var output = new ListBox { Dock = DockStyle.Bottom };
                    window.Controls.Add(editor);
                    window.Controls.Add(output);
                    window.Show();
                    var controller = new ScriptSetupDialogController(false);
                    controller.RegisterEditorPanel(editor);
                    controller.RegisterOutputBox(output);
                    bool ended = false;
                    controller.OnScriptStopped += (sender, e) => ended = true;
                    // A compilation error ends the run as well, since no stop follows it.
                    controller.OnCompilationError += (sender, e) => ended = true;

                    controller.OpenFile(file);
                    // The proxy becomes the _gui object the script calls.
                    controller.RunCurrentScript((IUserInterface)new ScriptedMainWindow(traces).GetTransparentProxy());
                    WaitFor(() => ended);
                    Assert.True(ended);
                    // The output is copied before the window and its list box are disposed.
                    lines.AddRange(output.Items.Cast<string>());
                }
            });
            // An assertion failure skips this, leaving the file in the temp folder.
            File.Delete(file);
            return lines;
        }

        [Fact]
        public void PythonScriptReadsTraceAAndWritesItsComputedTraceB()
        {
            var traces = new TraceCollection(4);
            traces.SetData(0, SeriesData.Line(1));
            List<string> output = RunScript(string.Join("\n",
                "from RalleLin.Data import Trace",
                "a = _gui.GetSpectrumTrace(0)",
                "s = a.Spectrum.Clone()",
                "for i in range(s.Length):",
                "    s.Value[i] = 2 * s.Value[i] + 1",
                "b = Trace()",
                "b.Spectrum = s",
                "_gui.SetSpectrumTrace(1, b)",
                "_script.WriteLine('B = 2 A + 1')",
                "_script.WriteLine(_deviceMgr.GetType().Name + ' ' + _math.GetType().Name)",
                "print('last', s.Value[s.Length - 1])",
                ""), traces);

            // The two WriteLine lines come first, then print's line with its arguments joined by a
            // space.
            Assert.Equal(new[] { "B = 2 A + 1", "DeviceManager TraceMathWrapper", "last 23.0" }, output);
            // Trace A holds 1 ... 11, so trace B 3 ... 23.
            Assert.Equal(Enumerable.Range(1, 11).Select(i => 2f * i + 1), traces[1].Spectrum.Value);
            // Trace A keeps its values because the script wrote to a clone.
            Assert.Equal(11f, traces[0].Spectrum.Value[10]);
        }

        [Fact]
        public void PythonSyntaxAndRuntimeErrorsAreReportedAsForCSharp()
        {
            Assert.Equal(new[] { "Line 2: unexpected EOF while parsing" }, RunScript("x = (1,\n", new TraceCollection(4)));
            // Output written before the exception is kept, followed by the error line.
            Assert.Equal(new[] { "before", "Script error: bad value" }, RunScript("_script.WriteLine('before')\nraise ValueError('bad value')\n", new TraceCollection(4)));
        }

        [Fact]
        public void PythonScriptAddsTracesThroughMathAsTheCompletionOffersIt()
        {
            var traces = new TraceCollection(4);
            traces.SetData(0, SeriesData.Line(1));
            traces.SetData(1, SeriesData.Line(2));
            List<string> output = RunScript(string.Join("\n",
                "a = _gui.GetSpectrumTrace(0)",
                "b = _gui.GetSpectrumTrace(1)",
                "print(_math.Add(a, b).Spectrum.Value[10], _math.Max(a, b).Spectrum.Value[10])",
                ""), traces);

            // At index 10, A holds 11 and B holds 22: their sum is 33 and their maximum 22.
            Assert.Equal(new[] { "33.0 22.0" }, output);
        }

        [Fact]
        public void StartUpScriptShowsEveryLineItWrites()
        {
            string file = Path.Combine(Path.GetTempPath(), "startup_" + Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(file, "public class S : RalleLin.RalleLinScript { public override void Run() { _script.WriteLine(\"one\"); _script.WriteLine(\"two\"); _script.WriteLine(\"three\"); } }");
            MainGuiThread.Run(() =>
            {
                using (var dialog = new StartUpScriptDialog(file, null))
                {
                    dialog.Show();
                    Button ok = SeriesData.Find<Button>(dialog, "btnOk");
                    // OK becoming enabled is taken as the sign that the script has finished.
                    WaitFor(() => ok.Enabled);
                    Assert.Equal(new[] { "one", "two", "three" }, SeriesData.Find<ListBox>(dialog, "listBox1").Items.Cast<string>());
                    dialog.Close();
                }
            });
            File.Delete(file);
        }

        [Fact]
        public void AutoSaveRefusedForAMissingFolderStartsEveryTickedItemOnceTheFolderIsMade()
        {
            string folder = Path.GetTempPath();
            // The GUID name ensures this folder does not exist yet.
            string missing = Path.Combine(folder, "missing_" + Guid.NewGuid().ToString("N"));
            var spectra = new TraceCollection(4);
            spectra.SetData(1, SeriesData.Line(1));
            spectra.SetData(2, SeriesData.Line(1));
            var history = new ApplicationHistory();
            history.RecentAutoSaveDirectories.Add(folder);
            // Both folders are placed in the history so the combo box offers them.
            history.RecentAutoSaveDirectories.Add(missing);

            using (var messages = new FTSCalibrationAssistantTests.MessageBoxWatcher())
            using (var dialog = new AutoSaveDialog(new AutoSaveSettings(), spectra, new TraceCollection(4), new TraceCollection(4), new TraceCollection(4), new TraceCollection(4)))
            {
                dialog.LoadHistory(history);
                dialog.Show();
                Application.DoEvents();
                TreeNode traces = SeriesData.Find<TreeView>(dialog, "tvDevicesAndTraces").Nodes.Cast<TreeNode>().Single(n => n.Text == "Spectrum traces");
                ComboBox directory = SeriesData.Find<ComboBox>(dialog, "comboBox_saveDirectory");
                // Each folder is chosen right after its trace is ticked, giving B the missing
                // folder and C the temp folder.
                traces.Nodes.Cast<TreeNode>().Single(n => n.Text == "B").Checked = true;
                directory.SelectedItem = missing;
                traces.Nodes.Cast<TreeNode>().Single(n => n.Text == "C").Checked = true;
                directory.SelectedItem = folder;

                // B's folder is refused; once it is made, B still shows ticked and starts with C.
                Assert.False(dialog.ApplyAutoSaveSettingsIfValid());
                // Once the folder exists, the second apply is accepted without re-ticking B.
                Directory.CreateDirectory(missing);
                Assert.True(dialog.ApplyAutoSaveSettingsIfValid());
                Assert.Equal(new[] { missing, folder }, dialog.AutoSaveSettings.GetAllActivatedItems().Select(i => i.FileDirectory));
                // Two message boxes appear across the two applies.
                Assert.Equal(2, messages.Shown.Count);
                dialog.Close();
            }
            // Only the folder made here is removed.
            Directory.Delete(missing);
        }

        /// <summary>
        /// Spectra 1 ... 5 of trace A auto-saved every update, split two to a folder or named by
        /// their time stamps, are replayed into trace C one after another and stepped back.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void ReplayPlaysEveryAutoSavedFileInOrderAndStepsBack(bool splitIntoFolders, bool useTimeStamps)
        {
            string directory = Path.Combine(Path.GetTempPath(), "series_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var acquired = new TraceCollection(4);
                // With splitting on, at most two files go into each subfolder.
                var item = new AutoSaveItem("Spectrum Trace A", true)
                {
                    FileDirectory = directory,
                    LimitFilesPerSubDirectory = splitIntoFolders,
                    MaxFilesPerDirectory = 2,
                    UseTimestampInsteadIfFileIndex = useTimeStamps,
                };
                // The serial matches the one set on each registered spectrum below.
                acquired.GetTrace(0).SetToWrite("M00012345", 0, string.Empty, string.Empty);
                var autoSave = new AutoSaveManager();
                autoSave.Enable(new AutoSaveController(new AutoSaveSource_Trace(acquired, 0), item));
                for (int k = 1; k <= 5; k++)
                {
                    ISpectrum spectrum = SeriesData.Line(k).GetSpectrum();
                    spectrum.InstrumentSerial = "M00012345";
                    // Each registered spectrum is auto-saved; spectrum k shows up in the replay
                    // with k as its first value.
                    acquired.RegisterNewData(spectrum);
                }
                // Five files at two per folder need 3 subfolders, holding 2, 2 and 1; unsplit
                // files lie directly in the directory.
                Assert.Equal(splitIntoFolders ? 3 : 0, Directory.GetDirectories(directory).Length);

                var traces = new TraceCollection(4);
                using (var messages = new FTSCalibrationAssistantTests.MessageBoxWatcher())
                using (var dialog = new ReplayDialog())
                {
                    dialog.m_traces = traces;
                    // The configuration names the series folder, which the browse button then
                    // loads.
                    dialog.Configuration = new XElement("ReplayDialogConfiguration", new XElement("Directory", directory));
                    dialog.Show();
                    Application.DoEvents();
                    // Index 2 picks trace C.
                    SeriesData.Find<ComboBox>(dialog, "cb_Traces").SelectedIndex = 2;
                    SeriesData.Find<Button>(dialog, "btn_BrowseDirectory").PerformClick();
                    Button next = SeriesData.Find<Button>(dialog, "btn_Next");
                    Button previous = SeriesData.Find<Button>(dialog, "btn_Previous");

                    var played = new List<float>();
                    for (int k = 1; k <= 5; k++)
                    {
                        next.PerformClick();
                        // The first value of trace C shows which saved spectrum the step loaded.
                        played.Add(traces[2].Spectrum.Value[0]);
                    }
                    Assert.Equal(new[] { 1f, 2f, 3f, 4f, 5f }, played);
                    // Next is disabled once the last file has played.
                    Assert.False(next.Enabled);
                    previous.PerformClick();
                    // One step back from the fifth file loads the fourth.
                    Assert.Equal(4f, traces[2].Spectrum.Value[0]);
                    // The replay shows no message boxes.
                    Assert.Empty(messages.Shown);
                    dialog.Close();
                }
            }
            finally
            {
                // The recursive delete also removes any subfolders the split made.
                Directory.Delete(directory, true);
            }
        }
    }
}
