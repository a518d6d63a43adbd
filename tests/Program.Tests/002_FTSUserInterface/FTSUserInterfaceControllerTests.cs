/*
 * Tests for the user interface controllers: one-off and real-time trace math, taking a virtual
 * instrument's spectrum into its write trace, loading traces from a file, the version check,
 * download speed, and how failed piezo realignment is reported. Two RealProxy classes answer
 * interface calls by method name, while TraceLoadStandIn implements its two interfaces directly
 * and records what the load controller hands it. Spectra builds straight-line spectra with known
 * values, so results can be checked against short formulas. Dialogs are driven by finding their
 * controls by name and selecting or clicking them. Test classes that touch RalleLin share one
 * collection, so they run one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using FTSUserInterface.Controllers;
using FTSUserInterface.Controllers.FileIO;
using FTSUserInterface.Data;
using FTSUserInterface.Dialogs;
using RalleLin;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.FileIO;
using SelteTia;
using Xunit;

namespace Program.Tests.FTSUserInterfaceTests
{
    /// <summary>
    /// Stands in for the main window (003's Form1) where a controller is handed the host program:
    /// the user interface with its display, which shows the spectrum view. Members the controllers
    /// under test do not reach throw.
    /// </summary>
    internal sealed class MainWindowStandIn : RealProxy
    {
        /// <summary>
        /// The display proxy returned for get_Display; the display proxy itself is built with null
        /// here.
        /// </summary>
        private readonly object _display;
        /// <summary>
        /// Optional; only when it is given does set_NumberOfTraces resize a trace collection.
        /// </summary>
        private readonly ITraceCollection _traces;
        /// <summary>
        /// Starts at 4, the same number of traces that TwoLines gives its DataCollection.
        /// </summary>
        public int NumberOfTraces = 4;

        internal MainWindowStandIn(Type type, object display, ITraceCollection traces = null) : base(type)
        {
            _display = display;
            _traces = traces;
        }

        /// <summary>
        /// With traces given, a new number of traces resizes them, as the main window does.
        /// </summary>
        public static IUserInterface Create(ITraceCollection traces = null)
        {
            // The display proxy runs the same Invoke switch, so any call a controller makes on the
            // display must be one of the handled names or it throws NotSupportedException.
            var display = (IDisplay)new MainWindowStandIn(typeof(IDisplay), null).GetTransparentProxy();
            return (IUserInterface)new MainWindowStandIn(typeof(IUserInterface), display, traces).GetTransparentProxy();
        }

        /// <summary>
        /// Property accessors arrive as get_/set_ method names. An unlisted member throws
        /// NotSupportedException, so a controller that starts calling something new fails the test
        /// instead of getting a silent default.
        /// </summary>
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            object result;
            switch (call.MethodName)
            {
                case "get_Display": result = _display; break;
                case "get_CurrentDisplayView": result = DisplayView.Spectrum; break;
                case "get_MaximumNumberOfTraces": result = 26; break;
                case "get_NumberOfTraces": result = NumberOfTraces; break;
                case "set_NumberOfTraces":
                    // The argument arrives boxed as int; it is stored first and then passed on as
                    // uint.
                    NumberOfTraces = (int)call.Args[0];
                    // In the "New Trace" test the count goes from 4 to 5 here, and SetCapacity(5)
                    // is what lets that test see traces.Number equal 5.
                    _traces?.SetCapacity((uint)NumberOfTraces);
                    result = null;
                    break;
                case "set_CurrentDisplayView": case "set_LegendOption": result = null; break;
                case "ShowStatusMessage": result = null; break;
                case "ShowErrorMessage": result = null; break;
                default: throw new NotSupportedException(call.MethodName);
            }
            // Null out-arguments and a count of 0; the transparent proxy hands result back to the
            // caller, which is null for void members and setters.
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    internal static class Spectra
    {
        /// <summary>
        /// 11 points from 6000 to 7000 cm-1 are 100 cm-1 apart, so x = 6000 + 100 * i and i + 1 = 1
        /// + (x - 6000) / 100, the form the assertions below use.
        /// </summary>
        public const uint Length = 11;

        /// <summary>
        /// A spectrum over 6000 to 7000 cm-1 whose values are slope * (i + 1) + offset.
        /// </summary>
        public static TraceDataWithArray Line(double slope, double offset)
        {
            var spectrum = new FTSpectrum(Length, false, false);
            spectrum.Length = Length;
            spectrum.xAxisUnit = new Wavenumbers();
            spectrum.yAxisUnit = new MilliWatt();
            spectrum.XMin = 6000;
            spectrum.XMax = 7000;
            for (int i = 0; i < Length; i++)
            {
                // For example Line(3, 0) gives 3, 6, ..., 33 and Line(1, 0) gives 1, 2, ..., 11.
                spectrum.Value[i] = (float)(slope * (i + 1) + offset);
            }
            spectrum.UpdateYLimits();
            return TraceDataWithArray.Wrap(spectrum);
        }

        /// <summary>
        /// The data collection of the main program with traces A = 3 * (i + 1) and B = i + 1 in the
        /// spectrum view.
        /// </summary>
        public static DataCollection TwoLines()
        {
            var data = new DataCollection(4, new SoftwareSettings());
            ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
            // Trace A at index 0 is 3 * (i + 1) and trace B at index 1 is i + 1, so A - B = 2 * (i
            // + 1); traces C and D are left without data.
            traces.SetData(0, Line(3, 0));
            traces.SetData(1, Line(1, 0));
            return data;
        }

        /// <summary>
        /// Presses a button of a shown dialog as the user does.
        /// </summary>
        public static void Click(Form dialog, string buttonName)
        {
            ((Button)dialog.Controls.Find(buttonName, true).Single()).PerformClick();
        }

        /// <summary>
        /// Picks an entry of a shown dialog's combo box as the user does.
        /// </summary>
        public static void Choose(Form dialog, string comboBoxName, int index)
        {
            ((ComboBox)dialog.Controls.Find(comboBoxName, true).Single()).SelectedIndex = index;
        }
    }

    // RalleLin builds its shared unit list on first use without a lock, so these tests run one
    // after another with the other RalleLin tests.
    [Collection("RalleLin")]
    public class TraceMathControllerTests
    {
        /// <summary>
        /// The math dialog and its controller as the main window's Math button builds them.
        /// </summary>
        private static void ShowMathDialog(DataCollection data, TraceMathController controller)
        {
            // The DataCollection overload of RegisterTraces is used here, unlike the real-time
            // controller, which is given the spectrum view's trace collection.
            controller.RegisterTraces(data, DisplayView.Spectrum);
            controller.RegisterUserInterface(MainWindowStandIn.Create());
            controller.ShowDialog();
        }

        [Fact]
        public void ExpressionOfTwoTracesIsStoredInTheChosenTrace()
        {
            DataCollection data = Spectra.TwoLines();
            using (var dialog = new AdvancedMathWindow(null))
            {
                var controller = new TraceMathController(dialog, -1, new DeviceManager(true), DisplayView.Spectrum);
                ShowMathDialog(data, controller);
                dialog.ExpressionToCalculate = "A - B";
                // Index 2 is trace C, which is why the result is read from index 2 below.
                Spectra.Choose(dialog, "cb_OutputTrace", 2);

                Spectra.Click(dialog, "button_Calculate");

                Assert.Equal(string.Empty, dialog.ErrorMessage);
                ITrace result = data.GetTracesInView(DisplayView.Spectrum)[2];
                // A one-off result is fixed; the real-time result in
                // DifferenceFollowsItsInputTraces is expected not to be.
                Assert.True(result.IsFix());
                // A - B = 2 * (1 + (x - 6000) / 100) on the common x range.
                ISpectrum spectrum = result.data.GetSpectrum();
                Assert.True(spectrum.Length > 0);
                // Each point is checked against the formula at its own x rather than at fixed
                // indices, since the result only covers the common x range; precision is 3 decimal
                // places.
                for (int i = 0; i < spectrum.Length; i++)
                {
                    double x = spectrum.GetXAtIndex(i);
                    Assert.Equal(2.0 * (1 + (x - 6000) / 100), spectrum.Value[i], 3);
                }
                // A successful calculation adds the expression to the history, unlike the failing
                // cases below, whose history stays empty.
                Assert.Contains(dialog.UserInputHistory(), line => line.Contains("A") && line.Contains("B"));
                dialog.CloseWindow();
            }
        }

        [Fact]
        public void ResultInTheNewTraceSlotStaysSelectedForTheNextCalculation()
        {
            DataCollection data = Spectra.TwoLines();
            ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
            using (var dialog = new AdvancedMathWindow(null))
            {
                var controller = new TraceMathController(dialog, -1, new DeviceManager(true), DisplayView.Spectrum);
                controller.RegisterTraces(data, DisplayView.Spectrum);
                controller.RegisterUserInterface(MainWindowStandIn.Create(traces));
                controller.ShowDialog();
                dialog.ExpressionToCalculate = "A - B";
                // Traces A to D, then "New Trace".
                Spectra.Choose(dialog, "cb_OutputTrace", 4);

                Spectra.Click(dialog, "button_Calculate");

                Assert.Equal(string.Empty, dialog.ErrorMessage);
                // Four traces plus the new one.
                Assert.Equal(5u, traces.Number);
                var outputTraces = (ComboBox)dialog.Controls.Find("cb_OutputTrace", true).Single();
                // After the calculation the combo box points at the trace just created rather than
                // at "New Trace".
                Assert.Equal("Trace E", outputTraces.SelectedItem);

                // The next calculation goes into the new trace E instead of adding another one.
                dialog.ExpressionToCalculate = "A + B";
                Spectra.Click(dialog, "button_Calculate");

                Assert.Equal(string.Empty, dialog.ErrorMessage);
                // Still 5, so the second result went into trace E and no sixth trace was added.
                Assert.Equal(5u, traces.Number);
                ISpectrum sum = traces[4].data.GetSpectrum();
                // A + B = 4 * (i + 1) = 4 * (1 + (x - 6000) / 100); only the first point is
                // checked.
                Assert.Equal(4.0 * (1 + (sum.GetXAtIndex(0) - 6000) / 100), sum.Value[0], 3);
                dialog.CloseWindow();
            }
        }

        /// <summary>
        /// A malformed operator sequence and an empty expression must both be rejected.
        /// </summary>
        [Theory]
        [InlineData("A+*B")]
        [InlineData("")]
        public void ExpressionThatCannotBeCalculatedIsReportedAndLeavesTheTracesAlone(string expression)
        {
            DataCollection data = Spectra.TwoLines();
            using (var dialog = new AdvancedMathWindow(null))
            {
                var controller = new TraceMathController(dialog, -1, new DeviceManager(true), DisplayView.Spectrum);
                ShowMathDialog(data, controller);
                dialog.ExpressionToCalculate = expression;

                Spectra.Click(dialog, "button_Calculate");

                Assert.NotEqual(string.Empty, dialog.ErrorMessage);
                Assert.Empty(dialog.UserInputHistory());
                // 3.0 is Line(3, 0) at i = 0, showing trace A was not overwritten.
                Assert.Equal(3.0, data.GetTracesInView(DisplayView.Spectrum)[0].data.GetSpectrum().Value[0], 4);
                dialog.CloseWindow();
            }
        }
    }

    [Collection("RalleLin")]
    public class RealTimeTraceMathControllerTests
    {
        /// <summary>
        /// The update option dialog of trace C as its trace label builds it.
        /// </summary>
        private static AdvancedMathWindow ShowUpdateOptionDialog(DataCollection data, out RealTimeTraceMathController controller)
        {
            var dialog = new AdvancedMathWindow(null);
            // Index 2 makes trace C the trace whose update option is set; here the user interface
            // is registered before the traces, the reverse of ShowMathDialog.
            controller = new RealTimeTraceMathController(dialog, 2, new DeviceManager(true), DisplayView.Spectrum);
            controller.RegisterUserInterface(MainWindowStandIn.Create());
            controller.RegisterTraces(data.GetTracesInView(DisplayView.Spectrum), DisplayView.Spectrum);
            controller.ShowDialog();
            return dialog;
        }

        [Fact]
        public void DifferenceFollowsItsInputTraces()
        {
            DataCollection data = Spectra.TwoLines();
            ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
            using (AdvancedMathWindow dialog = ShowUpdateOptionDialog(data, out RealTimeTraceMathController controller))
            {
                int optionsSet = 0;
                // Counts raises of OnNewUpdateOptionSet; exactly one is expected for one
                // successful Calculate.
                controller.OnNewUpdateOptionSet += (sender, e) => optionsSet++;
                dialog.ExpressionToCalculate = "A-B";

                Spectra.Click(dialog, "button_Calculate");

                Assert.Equal(string.Empty, dialog.ErrorMessage);
                Assert.Equal(1, optionsSet);
                // A real-time result is shown and not fixed, so it keeps following its inputs.
                Assert.True(traces[2].Show);
                Assert.False(traces[2].IsFix());

                // A new spectrum in trace A is taken into the difference.
                traces.SetData(0, Spectra.Line(3, 10));
                // After A becomes 3 * (i + 1) + 10, propagating from trace 0 should make C = 2 *
                // (i + 1) + 10, i.e. 2 * (1 + (x - 6000) / 100) + 10.
                traces.UpdateTracesDependingOn(0);
                ISpectrum difference = traces[2].data.GetSpectrum();
                Assert.True(difference.Length > 0);
                for (int i = 0; i < difference.Length; i++)
                {
                    double x = difference.GetXAtIndex(i);
                    Assert.Equal(2.0 * (1 + (x - 6000) / 100) + 10, difference.Value[i], 3);
                }
                dialog.CloseWindow();
            }
        }

        [Fact]
        public void TraceCannotBeUpdatedFromItself()
        {
            DataCollection data = Spectra.TwoLines();
            using (AdvancedMathWindow dialog = ShowUpdateOptionDialog(data, out _))
            {
                // C is the trace being defined, so an expression that reads C depends on itself
                // and must be rejected.
                dialog.ExpressionToCalculate = "A-C";

                Spectra.Click(dialog, "button_Calculate");

                Assert.NotEqual(string.Empty, dialog.ErrorMessage);
                Assert.Empty(dialog.UserInputHistory());
                dialog.CloseWindow();
            }
        }
    }

    [Collection("RalleLin")]
    public class DataUpdateControllerTests
    {
        [Fact]
        public void SpectrumOfAVirtualOsaIsTakenIntoItsWriteTrace()
        {
            var settings = new SoftwareSettings();
            var data = new DataCollection(4, settings);
            var manager = new DeviceManager(true);
            // The main window builds the data update controller before devices are connected.
            var controller = new DataUpdateController(manager, data, settings);
            int tracesUpdated = 0;
            // The handler's write goes through Interlocked because the polling loop below reads
            // tracesUpdated while acquisition runs.
            controller.SpectraUpdated += (sender, e) => Interlocked.Exchange(ref tracesUpdated, (int)e.NumberOfTracesUpdated);

            DeviceModel model = OSAModelInformation.ListAllOSAModels(false).First(m => "Redstone305".Equals(m.ToString()));
            uint index = manager.CreateVirtualOSA(model.GetInstrumentType(), model.GetInstrumentSeries());
            // A laser line at 1532.8323 nm, which is why the peak is expected between 1532.7 and
            // 1532.9.
            manager.ConfigureVirtualOSA300(index, "Laser (1532.8323 nm)");
            var device = manager.GetActive<IAcquisitionDevice>();
            var spectrumDevice = (IMultipleChannelSpectrumDevice)device;
            ushort channel = spectrumDevice.GetDefaultWriteChannel(DisplayView.Spectrum);
            ITraceCollection traces = data.GetTracesInView(DisplayView.Spectrum);
            // Trace A is set to be written from the device's default spectrum channel, the trace
            // the update should fill.
            traces[0].SetToWrite(spectrumDevice.GetSerial(), channel, spectrumDevice.GetChannelIdentifier(channel), string.Empty);
            try
            {
                Assert.Equal((int)FTSFlag.SUCCESS, device.StartSingleAcquisition());
                // Polls every 20 ms for up to 20 s until acquisition has stopped and an update was
                // counted; on timeout the assertions fail instead of the test hanging.
                DateTime end = DateTime.Now.AddSeconds(20);
                while ((device.IsRunningAcquisition() || tracesUpdated == 0) && DateTime.Now < end)
                {
                    Thread.Sleep(20);
                }

                Assert.Equal(1, tracesUpdated);
                // One single acquisition should yield exactly one collected spectrum for this
                // device and channel.
                Assert.Equal(1UL, data.NumberOfCollectedSpectra(spectrumDevice, channel));
                ISpectrum displayed = traces[0].data.GetDisplayedSpectrum();
                Assert.Equal(Unit.nmVac, displayed.xAxisUnit.ToInt());
                // The x of the largest value, read in the displayed unit (nm in vacuum, checked
                // just above).
                double peak = displayed.GetXAtIndex(displayed.Value.IndexOf(displayed.Value.Max()));
                Assert.InRange(peak, 1532.7, 1532.9);
            }
            finally
            {
                // A run still going after a timeout or failed assertion is cancelled before the
                // device is disposed.
                if (device.IsRunningAcquisition())
                {
                    device.CancelAcquisition();
                }
                ((IDisposable)device).Dispose();
            }
        }
    }

    /// <summary>
    /// Stands in for the main window where the load controller hands it the traces of a file.
    /// </summary>
    internal sealed class TraceLoadStandIn : ITraceLoadInterface, IUserInteractionInterface
    {
        public readonly TraceCollection Traces = new TraceCollection(8);
        public string Error;

        /// <summary>
        /// LoadTrace without an index uses this and moves it on; it starts at 2.
        /// </summary>
        public uint NextFreeTrace = 2;

        public int LoadTrace(ITrace trace) { return LoadTrace(trace, NextFreeTrace++); }
        public int LoadTrace(ITrace trace, uint index) { Traces.SetData(index, trace); return (int)index; }
        public void OnRawTraceLoaded(uint traceIndex) { }
        public void RefreshGraph(bool rescaleX, bool rescaleY) { }
        /// <summary>
        /// Every message box is answered with OK so no dialog blocks the test.
        /// </summary>
        public DialogResult ShowMessageBox_WF(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon) { return DialogResult.OK; }
        /// <summary>
        /// Keeps the last error; null means nothing was reported.
        /// </summary>
        public void ShowErrorMessage(string message) { Error = message; }
        public void ShowStatusMessage(string message) { }
    }

    [Collection("RalleLin")]
    public class LoadTraceFromFileControllerTests
    {
        [Fact]
        public void TracesOfAFileAreLoadedStartingAtThePreferredTrace()
        {
            // A unique temporary name (the "N" format is the GUID without hyphens), deleted in the
            // finally block.
            string fileName = Path.Combine(Path.GetTempPath(), "loadtrace-" + Guid.NewGuid().ToString("N") + ".spf2");
            try
            {
                // Saves traces A and B of TwoLines in SPF2 format.
                Spectra.TwoLines().GetTracesInView(DisplayView.Spectrum).SaveToFile(fileName, SpectrumFileFormat.ThorlabsSPF2);
                var host = new TraceLoadStandIn();
                using (var controller = new LoadTraceFromFileController(fileName, host, host, null) { PreferredOutputTrace = 1 })
                {
                    Assert.True(controller.Run(false));
                    // Run(false) is expected to have finished loading when it returns, since
                    // IsRunning is already false.
                    Assert.False(controller.IsRunning);
                }

                Assert.Null(host.Error);
                // First values 3 and 1 show trace A landed in trace 1, the preferred trace, and
                // trace B in trace 2.
                Assert.Equal(3.0, host.Traces[1].data.GetSpectrum().Value[0], 4);
                Assert.Equal(1.0, host.Traces[2].data.GetSpectrum().Value[0], 4);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void FileThatCannotBeReadIsReported()
        {
            var host = new TraceLoadStandIn();
            // The file does not exist, so Run must return false and report through
            // ShowErrorMessage.
            using (var controller = new LoadTraceFromFileController(Path.Combine(Path.GetTempPath(), "no-such-file.spf2"), host, host, null))
            {
                Assert.False(controller.Run(false));
            }
            Assert.NotNull(host.Error);
        }
    }

    public class SoftwareVersionTests
    {
        [Fact]
        public void ServerWithTheProgramsOwnVersionIsNotNewer()
        {
            // The update check compares the server's x.y.z with the product version of FTSGUI.exe.
            var program = typeof(FTSGUI.Form1).Assembly;
            string productVersion = System.Reflection.CustomAttributeExtensions
                .GetCustomAttribute<System.Reflection.AssemblyInformationalVersionAttribute>(program).InformationalVersion;
            // ToString(3) gives the assembly version as major.minor.build, the x.y.z that is
            // compared.
            string serverVersion = program.GetName().Version.ToString(3);
            // Equal versions must not count as higher.
            Assert.False(FTSUserInterface.Network.SoftwareVersionManagement.IsHigherVersion(serverVersion, productVersion));
        }
    }

    public class DownloadProgressTests
    {
        [Fact]
        public void SpeedWithinTheFirstSecondIsTheRateSoFar()
        {
            // 512 kB in half a second.
            var progress = new FTSUserInterface.Network.DownloadProgress(0, 512 * 1024, 500);

            // 512 * 1024 bytes in 500 ms is 1024 per second in kB, checked to 6 decimals.
            Assert.Equal(1024.0, progress.AverageDownloadSpeed(), 6);
        }
    }

    /// <summary>
    /// Stands in for an instrument that does not answer, so its piezo realignment fails.
    /// </summary>
    internal sealed class UnansweringPiezoDevice : RealProxy
    {
        /// <summary>
        /// The proxy presents the piezo alignment interface; Invoke below handles every member the
        /// same way.
        /// </summary>
        private UnansweringPiezoDevice() : base(typeof(IDeviceWithPiezoAlignment)) { }

        public static IDeviceWithPiezoAlignment Create()
        {
            return (IDeviceWithPiezoAlignment)new UnansweringPiezoDevice().GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            // A ReturnMessage built from an exception makes the proxy throw that TimeoutException
            // at the caller, whatever member was called.
            return new ReturnMessage(new TimeoutException("The instrument did not answer."), (IMethodCallMessage)msg);
        }
    }

    public class OverlayMessageHelperTests
    {
        [Fact]
        public void FailedRealignmentIsNotReportedAsSuccess()
        {
            // The realignment started from the main window and the one started with the program.
            var starts = new Action<EventHandler<FTSUserInterface.DeviceInitializationEventArgs>>[]
            {
                callback => new FTSUserInterface.MainWindow.OverlayMessageHelper().RedoPiezo(UnansweringPiezoDevice.Create(), 0, false, callback),
                callback => new FTSUserInterface.MainWindow.ApplicationStartup().RedoPiezo(UnansweringPiezoDevice.Create(), 0, false, callback),
            };
            // The main window starts the realignment from its UI thread.
            SynchronizationContext previous = SynchronizationContext.Current;
            // A plain SynchronizationContext is installed while both helpers run and restored in
            // finally, so code that captures the current context finds one.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            try
            {
                foreach (var start in starts)
                {
                    FTSUserInterface.DeviceInitializationEventArgs reported = null;
                    using (var done = new ManualResetEventSlim())
                    {
                        // The callback records its arguments and signals; Wait(5000) fails the
                        // test if no report arrives within 5 s.
                        start((sender, e) => { reported = e; done.Set(); });
                        Assert.True(done.Wait(5000));
                    }

                    // The helpers report 1 for a realignment that worked and then the number of errors.
                    Assert.Equal(0, reported.NumberOfSpectrumDevices);
                    Assert.Equal(1, reported.NumberOfSingleValueDevices);
                }
            }
            finally
            {
                // Restores the caller's context, which may have been null.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
    }
}
