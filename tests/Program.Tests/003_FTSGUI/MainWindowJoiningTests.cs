using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using FTSGUI;
using FTSGUIController;
using FTSUserInterface.Controllers.FileIO;
using FTSUserInterface.Data;
using FTSUserInterface.Dialogs;
using FTSUserInterface.MainWindow;
using TraceLabelControl = FTSGUI.TraceLabelControl;
using Program.Tests.FTSUserInterfaceTests;
using RalleLin;
using RalleLin.Devices;
using RalleLin.FileIO;
using SelteTia;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// Records the calls made on an interface whose implementation in the main window cannot be
    /// loaded here (the display, the trace load interface) and answers each with the default value
    /// of its return type, or with what the given function returns.
    /// </summary>
    internal sealed class CallRecorder : RealProxy
    {
        public readonly List<IMethodCallMessage> Calls = new List<IMethodCallMessage>();
        private readonly Func<IMethodCallMessage, object> _answer;

        private CallRecorder(Type type, Func<IMethodCallMessage, object> answer) : base(type)
        {
            _answer = answer;
        }

        public static T Create<T>(out CallRecorder recorder, Func<IMethodCallMessage, object> answer = null)
        {
            recorder = new CallRecorder(typeof(T), answer);
            return (T)recorder.GetTransparentProxy();
        }

        public IEnumerable<IMethodCallMessage> CallsOf(string methodName)
        {
            return Calls.Where(call => call.MethodName == methodName);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(call);
            Type returnType = ((MethodInfo)call.MethodBase).ReturnType;
            object result = _answer?.Invoke(call);
            if (result == null && returnType.IsValueType && returnType != typeof(void))
                result = Activator.CreateInstance(returnType);
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// The parts of the main window that Form1 joins in its designer code and Setup. Form1 itself
    /// cannot be loaded here (its controller has a field of a WPF window's type), so each test builds
    /// the part and joins it as Form1 does.
    /// </summary>
    [Collection("RalleLin")]
    public class MainWindowJoiningTests
    {
        private sealed class TraceFileIO : ITraceFileIOInterface
        {
            public readonly List<int> LoadRequests = new List<int>();
            public void LoadTraceFromFile(string fileName, int preferredTraceIndex) { LoadRequests.Add(preferredTraceIndex); }
            public void SaveTraceToFile(string fileName, int traceIndex) { }
        }

        private static ToolStripMenuItem Item(ToolStripItemCollection items, string text)
        {
            return items.OfType<ToolStripMenuItem>().Single(item => item.Text == text);
        }

        private static ToolStripMenuItem ItemOfStrips(Control parent, string text)
        {
            IEnumerable<ToolStripItem> All(ToolStripItemCollection items) =>
                items.Cast<ToolStripItem>().SelectMany(item => new[] { item }.Concat(item is ToolStripDropDownItem dropDown ? All(dropDown.DropDownItems) : new ToolStripItem[0]));
            IEnumerable<Control> Controls(Control control) =>
                control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));
            return Controls(parent).OfType<ToolStrip>().SelectMany(strip => All(strip.Items)).OfType<ToolStripMenuItem>().Single(item => item.Text == text);
        }

        /// <summary>
        /// The settings row with the display and the view handler Form1 gives it: Lin/Log sets the
        /// display's y scaling and the view drop-down asks the main window for the view.
        /// </summary>
        [Fact]
        public void SettingsRowSetsTheScalingOfTheDisplayAndAsksForTheView()
        {
            MainGuiThread.Run(() =>
            {
                var settings = new SoftwareSettings { UserExperienceLevel = RalleLin.Settings.UserExperienceLevel.Advanced };
                var settingsRow = new SettingsRowController(new DeviceManager(true), settings);
                IDisplay display = CallRecorder.Create<IDisplay>(out CallRecorder displayCalls);
                var requestedViews = new List<DisplayView>();
                settingsRow.RegisterDisplay(display);
                settingsRow.OnSwitchIntSpecView += (sender, e) => requestedViews.Add(e.NewDisplayView);
                settingsRow.Update();

                ItemOfStrips(settingsRow.View, "Log").PerformClick();
                ItemOfStrips(settingsRow.View, "Interferogram View").PerformClick();

                Assert.Equal(new object[] { AxisScaling.Log }, displayCalls.CallsOf("SetYAxisScaling").Single().Args);
                Assert.Equal(DisplayView.Interferogram, requestedViews.Single());
            });
        }

        /// <summary>
        /// The trace panel as Form1 builds it: both interfaces handed over, then one label per
        /// trace of the settings. A label's menu loads into its own trace and sets its trace to a
        /// user defined calculation.
        /// </summary>
        [Fact]
        public void TracePanelHasALabelPerTraceWhoseMenuActsOnItsTrace()
        {
            MainGuiThread.Run(() =>
            {
                DataCollection data = Spectra.TwoLines();
                ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
                var fileIO = new TraceFileIO();
                using (var form = new Form())
                {
                    var panel = new TraceLabelPanel(data, SoftwareSettings.DefaultScreenDPI);
                    panel.SetFileIOInterface(fileIO);
                    panel.SetUserInterface(MainWindowStandIn.Create());
                    panel.ChangeTraceLabelNum(3);
                    form.Controls.Add(panel);
                    form.Show();

                    TraceLabelControl[] labels = panel.GetTraceLabels();
                    Assert.Equal(3, labels.Length);
                    labels[2].ShowTraceMenu();
                    var menu = (ContextMenuStrip)typeof(TraceLabelControl).GetField("menu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(labels[2]);
                    Assert.Equal("Trace C", menu.Items[0].Text);
                    Item(menu.Items, "Load").PerformClick();
                    Assert.Equal(new[] { 2 }, fileIO.LoadRequests);

                    labels[2].ShowTraceMenu();
                    Item(Item(menu.Items, "Calculate").DropDownItems, "User Defined").PerformClick();
                    AdvancedMathWindow dialog = Application.OpenForms.OfType<AdvancedMathWindow>().Single();
                    dialog.ExpressionToCalculate = "A-B";
                    Spectra.Click(dialog, "button_Calculate");
                    Assert.Equal(string.Empty, dialog.ErrorMessage);
                    traces.UpdateTracesDependingOn(0);
                    Assert.Equal(2.0, traces[2].data.GetSpectrum().Value[0], 3);
                    dialog.CloseWindow();
                    menu.Close();
                }
            });
        }

        /// <summary>
        /// Settings ▸ "Switch Advanced/Basic mode" toggles the level and tells the main window,
        /// which rebuilds the trace panel, auto-save and title for it.
        /// </summary>
        [Fact]
        public void SwitchOfTheUserLevelIsReportedToTheMainWindow()
        {
            MainGuiThread.Run(() =>
            {
                var settings = new SoftwareSettings { UserExperienceLevel = RalleLin.Settings.UserExperienceLevel.Basic };
                var levelsReported = new List<RalleLin.Settings.UserExperienceLevel>();
                using (var setupWindow = new SetupWindow { m_userSettings = settings, m_spectrumTraces = Spectra.TwoLines().GetTracesInView(DisplayView.Spectrum), m_peakTrackOptions = new RalleLin.Analysis.PeakTrackAnalysis().NewController().Options })
                {
                    setupWindow.AdvBasicModeButtonClicked += (sender, e) => levelsReported.Add(settings.UserExperienceLevel);
                    setupWindow.Show();
                    var button = (Button)setupWindow.Controls.Find("btn_AdvBasicMode", true).Single();
                    typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
                }
                Assert.Equal(RalleLin.Settings.UserExperienceLevel.Advanced, levelsReported.Single());
            });
        }

        /// <summary>
        /// The Level strip shows the y unit per x unit in power density, as the plot's axis does,
        /// and the plain unit in absolute power.
        /// </summary>
        [Fact]
        public void LevelStripShowsTheUnitPerXUnitInPowerDensity()
        {
            MainGuiThread.Run(() =>
            {
                var settings = new SoftwareSettings();
                settings.PrimaryYAxisUnit = new MilliWatt();
                var range = new DisplayRange(1500, 1600, 0, 2);
                IDisplay display = CallRecorder.Create<IDisplay>(out _, call => call.MethodName == "GetDisplayRange" ? range : null);
                var unitLabel = new ToolStripLabel();
                var options = new ToolStripComboBox();
                options.Items.AddRange(new object[] { "Min & Max", "Min & Division" });
                options.SelectedIndex = 0;
                var levels = new MainMenuYRangeSelectorController();
                levels.RegisterSettings(settings);
                levels.RegisterDisplay(display);
                levels.RegisterUnitLabel(unitLabel);
                levels.RegisterOptionSelector(options);
                levels.RegisterYMinAndMaxButtons(new ToolStripNumericInputBox(), new ToolStripNumericInputBox());

                settings.SpectrumDisplay.YAxisPowerMode = AxisPowerMode.PowerDensity;
                levels.Update();
                Assert.Equal("mW/" + settings.xAxisUnit, unitLabel.Text);

                settings.SpectrumDisplay.YAxisPowerMode = AxisPowerMode.AbsolutePower;
                levels.Update();
                Assert.Equal("mW", unitLabel.Text);
            });
        }

        /// <summary>
        /// A level pasted into the Level strip with a comma as decimal separator sets that level
        /// on the plot.
        /// </summary>
        [Fact]
        public void LevelPastedWithADecimalCommaSetsThatLevel()
        {
            MainGuiThread.Run(() =>
            {
                var settings = new SoftwareSettings();
                settings.PrimaryYAxisUnit = new PowerdBm();
                var range = new DisplayRange(1500, 1600, -60, 0);
                IDisplay display = CallRecorder.Create<IDisplay>(out CallRecorder calls, call => call.MethodName == "GetDisplayRange" ? range : null);
                var options = new ToolStripComboBox();
                options.Items.AddRange(new object[] { "Min & Max", "Min & Division" });
                options.SelectedIndex = 0;
                var yMax = new ToolStripNumericInputBox();
                var levels = new MainMenuYRangeSelectorController();
                levels.RegisterSettings(settings);
                levels.RegisterDisplay(display);
                levels.RegisterUnitLabel(new ToolStripLabel());
                levels.RegisterOptionSelector(options);
                levels.RegisterYMinAndMaxButtons(new ToolStripNumericInputBox(), yMax);
                levels.Update();

                // Ctrl+V over the shown level.
                typeof(ToolStripControlHost).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(yMax, new object[] { new KeyPressEventArgs((char)22) });
                yMax.TextBox.SelectAll();
                yMax.TextBox.Paste("-2,5");

                var set = (DisplayRange)calls.CallsOf("SetDisplayRange").Last().GetArg(1);
                Assert.Equal(-2.5, set.YMax, 9);
                Assert.Equal(-60.0, set.YMin, 9);
            });
        }

        /// <summary>
        /// A click on the instrument status of the status bar opens the status dialog, which
        /// marks each group with the icon of its worst message.
        /// </summary>
        [Fact]
        public void StatusDialogShowsTheIconOfEachMessage()
        {
            MainGuiThread.Run(() =>
            {
                var warning = new ErrorMessage { errorString = "Low signal", errorSeverity = AcquisitionErrorSeverityFlag.Warning, isDeviceMessage = true };
                using (var statusBar = new FTSStatusBar(null))
                using (var dialog = new StatusDialog(new List<ErrorMessage> { warning }))
                {
                    var tree = (TreeView)dialog.Controls.Find("tvDevicesAndTraces", true).Single();
                    Assert.Equal(3, tree.ImageList.Images.Count);
                    TreeNode deviceHealth = tree.Nodes[0];
                    Assert.Equal("Low signal", deviceHealth.Nodes[0].Text);
                    Assert.Equal(deviceHealth.Nodes[0].ImageIndex, deviceHealth.ImageIndex);
                    Assert.NotNull(statusBar.GetImage("WarningIcon"));
                }
            });
        }

        /// <summary>
        /// The traces of a file are handed to the main window's LoadTrace, which adapts each of
        /// them to the settings; the reader does not ask for a second adaption.
        /// </summary>
        [Fact]
        public void TracesOfAFileAreHandedOverOnceEach()
        {
            string fileName = Path.Combine(Path.GetTempPath(), "joining-" + Guid.NewGuid().ToString("N") + ".spf2");
            try
            {
                Spectra.TwoLines().GetTracesInView(DisplayView.Spectrum).SaveToFile(fileName, SpectrumFileFormat.ThorlabsSPF2);
                ITraceLoadInterface mainWindow = CallRecorder.Create<ITraceLoadInterface>(out CallRecorder calls);
                using (var reader = new LoadTraceFromFileController(fileName, mainWindow, null, null))
                {
                    Assert.True(reader.Run(false));
                }

                Assert.Equal(2, calls.CallsOf("LoadTrace").Count());
                Assert.Empty(calls.CallsOf("OnRawTraceLoaded"));
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
