/*
 * Tests that exercise virtual instruments end to end: each one is made through the virtual-device
 * dialog logic or through a VirtualOsaBench, then driven through acquisitions, auto setup,
 * wavelength calibration, replay from SPF2 files and auto save. WithDialog gives every call its
 * own DeviceManager and dialog logic with the user settings' FirstInstance flag forced on, and in
 * its finally cleans up all devices and puts the flag back. AddThroughDialog repeats what the
 * dialog's Add button does, and SingleAcquisition blocks until the instrument is free again, so
 * the next step never overlaps a run. ConnectDevicesTests sits in a collection of its own that
 * never runs in parallel, because InitializeDeviceList closes every virtual instrument, including
 * those of other tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTSGUI;
using FTSGUIController;
using FTSUserInterface.Controllers.AutomaticProcedures.WavelengthCalibration;
using RalleLin;
using RalleLin.AutoSaveData;
using RalleLin.Data;
using RalleLin.Devices;
using RalleLin.Devices.OSA30X;
using SelteTia;
using Xunit;

namespace Program.Tests.RalleLinTests
{
    /// <summary>
    /// The Instrument ▸ jobs on virtual instruments added through Instrument ▸ Devices ▸ Virtual
    /// (the dialog's logic, or the bench that makes them as the dialog does).
    /// </summary>
    [Collection("RalleLin")]
    public class VirtualInstrumentJobsTests
    {
        /// <summary>
        /// Adds the dialog's row of the model with its first source, as the dialog's Add button
        /// does.
        /// </summary>
        internal static bool AddThroughDialog(VirtualDeviceDialog_Logic dialog, string model)
        {
            // Both lists are throwaway controls that the dialog logic only fills and reads. The
            // using blocks dispose them once the Add has been made.
            using (var models = new ListView())
            using (var sources = new ListView())
            {
                // The model list gets its window handle before it is filled, so the selection
                // below is set on a created control.
                models.CreateControl();
                dialog.PopulateDeviceList(models);
                // Exactly the row whose text equals the model is selected and every other row is
                // cleared. If no row matches, nothing is selected.
                foreach (ListViewItem row in models.Items)
                {
                    row.Selected = model == row.Text;
                }
                // The sources are filled only after the model selection is set, and the first row
                // is taken. An empty source list makes Items[0] throw, which fails the test.
                dialog.PopulateSourceList(sources);
                ListViewItem source = sources.Items[0];
                // The dialog's answer is returned as is. ConnectDevicesTests keeps calling this
                // until it returns false.
                return dialog.AddVirtualOSA(model, source.Text, source.SubItems[1].Text);
            }
        }

        /// <summary>
        /// A single acquisition, until the instrument is free again.
        /// </summary>
        private static void SingleAcquisition(OSA device)
        {
            // StartSingleAcquisition returns an int status, compared here with the SUCCESS flag.
            Assert.Equal((int)FTSFlag.SUCCESS, device.StartSingleAcquisition());
            // The result of WaitFor is asserted, so an instrument that never reports itself free
            // fails the test with this message instead of letting the next step start on a busy
            // device.
            Assert.True(VirtualOsaBench.WaitFor(() => !device.GetDeviceInterface().IsRunningAcquisition()), "the single acquisition did not end");
        }

        /// <summary>
        /// Saves FirstInstance, sets it to true and builds a fresh DeviceManager and dialog logic
        /// over the same user settings. The finally block first cleans up every device of that
        /// manager and then restores the flag, even when the test throws.
        /// </summary>
        internal static void WithDialog(Action<DeviceManager, VirtualDeviceDialog_Logic> test)
        {
            bool firstInstance = GlobalData.UserSettings().FirstInstance;
            GlobalData.UserSettings().FirstInstance = true;
            var manager = new DeviceManager(true);
            try
            {
                test(manager, new VirtualDeviceDialog_Logic(manager, GlobalData.UserSettings()));
            }
            finally
            {
                manager.CleanupAllDevices();
                GlobalData.UserSettings().FirstInstance = firstInstance;
            }
        }

        [Fact]
        public void EveryDialogRowGivesAVirtualInstrumentOfItsModelsRangeThatTheMenuRefuses()
        {
            // The row names are read in a manager of their own. Each row is then tested in a fresh
            // WithDialog, so no earlier instrument stays active when GetActive is called.
            string[] rows = null;
            WithDialog((manager, dialog) =>
            {
                using (var models = new ListView())
                {
                    dialog.PopulateDeviceList(models);
                    rows = models.Items.Cast<ListViewItem>().Select(row => row.Text).ToArray();
                }
            });
            foreach (string row in rows)
            {
                WithDialog((manager, dialog) =>
                {
                    Assert.True(AddThroughDialog(dialog, row), row);
                    // GetActive returns the instrument that was just added, and it is cast to OSA
                    // to read its model and range.
                    var device = (OSA)manager.GetActive<ISpectrumDevice>();
                    Assert.Equal("Virtual " + row, device.GetDeviceModel());
                    var state = new SoftwareState();
                    // IsVirtualOSADevice is asked only after the state has been registered with
                    // this manager.
                    state.RegisterDeviceManager(manager);
                    Assert.True(state.IsVirtualOSADevice(device));
                    XAxisRange range = VirtualDeviceDialog_Logic.GetModelFromTypeName(row).WavelengthRange;
                    // The precision overload rounds both sides to one decimal place before
                    // comparing.
                    Assert.Equal(range.Low, device.MinimumWavelength(), 1);
                    Assert.Equal(range.High, device.MaximumWavelength(), 1);
                });
            }
        }

        [Fact]
        public void AutoSetupEndsAndASingleFollowsThatEndsBeforeTheInstrumentIsFree()
        {
            // The bench makes the instrument with a virtual laser as its source, given by name to
            // ConfigureVirtualOSA300.
            using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, "Laser (1532.8323 nm)")))
            {
                var autoSetup = (IAutoSetupDevice)bench.Device;
                autoSetup.StartAutoSetupProcedure();
                Assert.True(VirtualOsaBench.WaitFor(() => !autoSetup.IsRunningAutoSetup()), "the auto setup did not end");

                // A Single pressed while the run reports its end must find the instrument busy.
                IDeviceInterface instrument = ((OSA)bench.Device).GetDeviceInterface();
                // Stays null until the handler sees the AcquisitionStopped update, so the wait
                // below ends only on that report.
                bool? busyAtEnd = null;
                instrument.OnSingleAcquisition += (sender, e) =>
                {
                    if (AcquisitionUpdateFlag.AcquisitionStopped == e.CallbackMessage.LastDataTypeUpdateFlag)
                    {
                        // Read inside the handler, while the end is being reported, not after the
                        // event has returned.
                        busyAtEnd = instrument.IsRunningAcquisition();
                    }
                };
                Assert.Equal((int)FTSFlag.SUCCESS, bench.Device.StartSingleAcquisition());
                Assert.True(VirtualOsaBench.WaitFor(() => null != busyAtEnd), "the single acquisition did not end");
                Assert.True(busyAtEnd);
                // The bench must have received trace updates during the run and recorded no
                // failure.
                Assert.True(bench.TraceUpdates > 0);
                Assert.Null(bench.Failure);
            }
        }

        /// <summary>
        /// Each resolution mode of a Redstone302 made by the dialog spans the model's whole range
        /// at the step the mode names (0.5 cm-1, halved in each finer mode), which the spectrum
        /// reports as its resolution, so the modes go from coarse to fine with a length of their own.
        /// </summary>
        [Fact]
        public void EachResolutionModeOfARedstoneGivesItsOwnLengthAtTheStepItNames()
        {
            WithDialog((manager, dialog) =>
            {
                Assert.True(AddThroughDialog(dialog, "Redstone302"));
                var device = (OSA300Device)manager.GetActive<ISpectrumDevice>();
                var lengths = new System.Collections.Generic.List<uint>();
                // Modes are visited in the order ListAll gives them, and lengths.Count is the
                // index of the current mode. The third mode, for example, expects a step of 0.5 /
                // 4 = 0.125.
                foreach (var mode in device.ResolutionMode.ListAll())
                {
                    device.ResolutionMode.Set(mode.value);
                    SingleAcquisition(device);
                    ISpectrum spectrum = device.OSAChannels[0].LastSpectrum;
                    Assert.Equal(0.5 / (1 << lengths.Count), spectrum.Resolution, 1e-6);
                    // The step between points is the span divided by Length - 1. For 101 points
                    // over a span of 50, that is 50 / 100 = 0.5.
                    Assert.Equal(spectrum.Resolution, (spectrum.XMax - spectrum.XMin) / (spectrum.Length - 1), 1e-4);
                    lengths.Add(spectrum.Length);
                }
                Assert.Equal("Low Resolution", device.ResolutionMode.ListAll().First().ToString());
                // Distinct keeps the order of first appearance, so the two sequences are equal
                // only if no two modes share a length.
                Assert.Equal(lengths.Distinct(), lengths);
            });
        }

        /// <summary>
        /// Instrument ▸ wavelength calibration of a Redstone on the 632.99 nm source: every step of
        /// the procedure (auto gain, the quick check that looks for D1, the accurate measurement)
        /// succeeds and the measured wavelength is the source's. The steps are run one after
        /// another as the procedure's DoStep runs them (DoStep itself touches WPF).
        /// </summary>
        [Fact]
        public void WavelengthCalibrationOfARedstoneCompletesOnItsCalibrationSource()
        {
            using (var bench = new VirtualOsaBench("Redstone302", (manager, index) => manager.ConfigureVirtualOSA300(index, "Laser (632.9918 nm)")))
            {
                var procedure = new ProcedureForWavelengthCalibration(
                    (IDeviceWithUserCalibratableWavelength)bench.Device, bench.Traces.GetTrace(0));
                // Steps run in order, each on a pool thread with up to 60 s to finish. Result is
                // read only when Wait returned true, so a step that hangs fails instead of
                // blocking, and the step's OutputMessage becomes the assertion message.
                foreach (var step in procedure.Steps)
                {
                    var run = System.Threading.Tasks.Task.Run(() => step.DoInstruction());
                    Assert.True(run.Wait(60000) && run.Result, step.OutputMessage);
                }
                // Called after every step has succeeded and before MeasuredWavelength is read.
                procedure.ProcedureCompleted();
                // The overload with a double third argument allows a tolerance of 0.01 nm around
                // the source's wavelength.
                Assert.Equal(632.9918, procedure.MeasuredWavelength, 0.01);
            }
        }

        [Fact]
        public void RawInterferogramsOfAnSpf2FileBecomeAVirtualRedstoneAndAWrongFileIsReported()
        {
            // Both files get fixed names in the temp directory, and the finally block below
            // deletes them.
            string interferograms = Path.Combine(Path.GetTempPath(), "raw-interferograms.spf2");
            string spectra = Path.Combine(Path.GetTempPath(), "spectra.spf2");
            // The bench is disposed before either file is read back, so the replay instrument is
            // made without it.
            using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, "Laser (1532.8323 nm)")))
            {
                var device = (OSA300Device)bench.Device;
                SingleAcquisition(device);
                ((SpectrumBase)device.OSA300Channels[0].LastRawInterferogram).Save(interferograms, SpectrumFileFormat.ThorlabsSPF2);
                ((SpectrumBase)device.OSAChannels[0].LastSpectrum).Save(spectra, SpectrumFileFormat.ThorlabsSPF2);
            }
            try
            {
                WithDialog((manager, dialog) =>
                {
                    uint instruments = DeviceLocator.GetInstrumentNum();
                    // A file that holds spectra instead of raw interferograms throws, and the next
                    // check confirms that no instrument was added by the failed validation.
                    Assert.Throws<InvalidOperationException>(() => manager.ValidateAndGetModelNameFromRawInterferogramsInSPF2(spectra));
                    Assert.Equal(instruments, DeviceLocator.GetInstrumentNum());

                    Assert.True(dialog.AddVirtualRedstoneFromSPF2(interferograms));
                    var replay = (OSA)manager.GetActive<ISpectrumDevice>();
                    Assert.Equal("Virtual Redstone305", replay.GetDeviceModel());
                    SingleAcquisition(replay);
                    ISpectrum spectrum = replay.OSAChannels[0].LastSpectrum;
                    // The x of the highest value is in cm-1, and 1e7 / x converts it to nm. A peak
                    // at about 6523.8 cm-1 gives about 1532.8 nm, inside the 1 nm window.
                    double peak = spectrum.GetXAtIndex(spectrum.Value.IndexOf(spectrum.Value.Max()));
                    Assert.InRange(1.0e7 / peak, 1532.3, 1533.3);
                });
            }
            finally
            {
                File.Delete(interferograms);
                File.Delete(spectra);
            }
        }

        /// <summary>
        /// A Redstone made from an SPF2 file of two raw interferograms (4600 nm, then 1532.8 nm)
        /// replays them in turn, one a Single, and starts again after the last.
        /// </summary>
        [Fact]
        public void AnSpf2RedstoneReplaysTheFilesInterferogramsInTurn()
        {
            string file = Path.Combine(Path.GetTempPath(), "two-raw-interferograms.spf2");
            var files = new FileIOInterface();
            var records = new System.Collections.Generic.List<SpectrumStruct>();
            try
            {
                // Each source gets its own bench, which overwrites the same file with its raw
                // interferogram. Record 0 of the file is read into a new record before the next
                // source overwrites it.
                foreach (string source in new[] { "Laser (4600.0 nm)", "Laser (1532.8323 nm)" })
                {
                    using (var bench = new VirtualOsaBench("Redstone305", (manager, index) => manager.ConfigureVirtualOSA300(index, source)))
                    {
                        SingleAcquisition((OSA)bench.Device);
                        ((SpectrumBase)((OSA300Device)bench.Device).OSA300Channels[0].LastRawInterferogram).Save(file, SpectrumFileFormat.ThorlabsSPF2);
                    }
                    records.Add(new SpectrumStruct(1));
                    Assert.True(files.ReadSpectrum(records.Last(), file, 0).Success);
                }
                // Both records are then written together into the one file, 4600 nm first.
                Assert.True(files.WriteSpectra(records, file, (int)FTSSpectrumFileFormat.SPF2File).Success);
                WithDialog((manager, dialog) =>
                {
                    Assert.True(dialog.AddVirtualRedstoneFromSPF2(file));
                    var replay = (OSA)manager.GetActive<ISpectrumDevice>();
                    // Three Singles over two stored interferograms: the third must replay the
                    // first again, showing the replay wraps around.
                    foreach (double line in new[] { 4600.0, 1532.8323, 4600.0 })
                    {
                        SingleAcquisition(replay);
                        ISpectrum spectrum = replay.OSAChannels[0].LastSpectrum;
                        double peak = spectrum.GetXAtIndex(spectrum.Value.IndexOf(spectrum.Value.Max()));
                        // Each peak may lie within 2 nm of the expected line.
                        Assert.InRange(1.0e7 / peak, line - 2, line + 2);
                    }
                });
            }
            finally
            {
                // The records read from the files are disposed even when an assertion fails.
                records.ForEach(record => record.Dispose());
                File.Delete(file);
            }
        }

        /// <summary>
        /// An auto-save source on the compact spectrometer, a device with one channel, hands on
        /// each spectrum that the device retrieves, and auto save, enabled on it, saves it.
        /// </summary>
        [Fact]
        public void AutoSaveSourceOfASingleChannelSpectrometerHandsOnItsSpectra()
        {
            // The GUID makes the directory unique, so the single-file check below sees only this
            // test's output.
            string directory = Path.Combine(Path.GetTempPath(), "autosave_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                using (var plugin = new PluginsCCTTests.LoadedPluginFixture())
                {
                    var device = (ISingleChannelSpectrumAcquiringDevice)plugin.ActivateVirtualSpectrometer();
                    var source = new AutoSaveSource_Channel((ISingleChannelSpectrumDevice)device, DisplayView.Spectrum);
                    ISpectrum handedOn = null;
                    source.OnSpectrumUpdated += (sender, e) => handedOn = e.Data;
                    // The AutoSaveManager instance is not kept. The controller ties the source to
                    // an item that saves into the test directory.
                    new AutoSaveManager().Enable(new AutoSaveController(source, new AutoSaveItem("Spectrum", true) { FileDirectory = directory }));

                    plugin.AcquireIntoTrace();

                    Assert.NotNull(handedOn);
                    // Assert.Same checks that the device's own spectrum object is handed on, not
                    // an equal copy of it.
                    Assert.Same(device.LastSpectrum, handedOn);
                    // One acquisition must leave exactly one saved file.
                    Assert.Single(Directory.GetFiles(directory));
                }
            }
            finally
            {
                // The directory is deleted together with everything auto save wrote into it.
                Directory.Delete(directory, true);
            }
        }
    }

    /// <summary>
    /// Instrument ▸ Connect Devices closes every virtual instrument of the program, so it runs
    /// alone, after the tests that keep virtual instruments of their own.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AllVirtualInstrumentsCollection
    {
        /// <summary>
        /// Shared by the collection definition and by the Collection attribute on
        /// ConnectDevicesTests, so both name the same collection.
        /// </summary>
        public const string Name = "All virtual instruments";
    }

    [Collection(AllVirtualInstrumentsCollection.Name)]
    public class ConnectDevicesTests
    {
        [Fact]
        public void ConnectDevicesClosesTheVirtualInstrumentsOfWhichTheDialogMakesSeven()
        {
            VirtualInstrumentJobsTests.WithDialog((manager, dialog) =>
            {
                uint added = 0;
                // Adds instruments of one model until the dialog refuses the next Add.
                while (VirtualInstrumentJobsTests.AddThroughDialog(dialog, "OSA202C"))
                {
                    added++;
                }
                // After the loop, the locator counts 7 instruments, and the manager's spectrum
                // devices match the number of successful adds.
                Assert.Equal(7u, DeviceLocator.GetInstrumentNum());
                Assert.Equal(added, manager.SpectrumDeviceNum);

                // InitializeDeviceList returns 0 devices here, and afterwards the locator counts
                // none.
                Assert.Equal(0u, manager.InitializeDeviceList(GlobalData.UserSettings().Plugins));
                Assert.Equal(0u, DeviceLocator.GetInstrumentNum());
            });
        }
    }
}
