/*
 * Exercises the calibration assistant against virtual instruments. It reads power-calibration
 * files through the controller, writes them back and compares them, checks the interpolated curve
 * through the work-set points, and checks how the assistant window reacts when it cannot read a
 * calibration. Each controller is connected to a bare set of WinForms controls in the order the
 * window uses. The two instruments are created once, lazily, and shared by every case of the
 * class.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTSCalibrationAssistant;
using RalleLin;
using RalleLin.Devices;
using RalleLin.Settings;
using SelteTia;
using Xunit;

namespace Program.Tests.FTSCalibrationAssistantTests
{
    public class CalibrationAssistantTests
    {
        /// <summary>
        /// An offset line followed by tab-separated pairs of wavelength and factor. The pairs are
        /// read into the work set in this order, 1000, 1300, 1550, 1700.
        /// </summary>
        private const string Osa200CalibrationFile =
            "Power offset:\t4000\r\n" +
            "1000\t1.250\r\n" +
            "1300\t1.100\r\n" +
            "1550\t0.950\r\n" +
            "1700\t1.020\r\n";

        /// <summary>
        /// Two detectors, the second one with only its unattenuated table.
        /// </summary>
        private const string Osa300CalibrationFile =
            "Detector=1\tAttenuator=false\r\n" +
            "1000\t1.250\r\n" +
            "1300\t1.100\r\n" +
            "Detector=1\tAttenuator=true\r\n" +
            "OD=500.00\r\n" +
            "1000\t0.625\r\n" +
            "1300\t0.550\r\n" +
            "Detector=2\tAttenuator=false\r\n" +
            "1550\t0.950\r\n" +
            "1700\t1.020\r\n";

        /// <summary>
        /// One virtual instrument for all tests of the class, since the library holds eight.
        /// </summary>
        private static readonly Lazy<OSA> s_virtualOsa200 = new Lazy<OSA>(() =>
        {
            // A DeviceManager creates the virtual instrument and returns it as the active OSA.
            // Lazy runs this only on the first Value access, and with its default mode only once
            // even across threads.
            var deviceManager = new DeviceManager(true);
            deviceManager.CreateVirtualOSA(InstrumentModel.VirtualOSA201C, Series.OSA200);
            return deviceManager.GetActive<OSA>();
        });

        private static readonly Lazy<OSA> s_virtualOsa300 = new Lazy<OSA>(() =>
        {
            var deviceManager = new DeviceManager(true);
            deviceManager.CreateVirtualOSA(InstrumentModel.VirtualRedstone305, Series.OSA300);
            return deviceManager.GetActive<OSA>();
        });

        /// <summary>
        /// Both the OSA200 and OSA300 instruments are read through Value, so every case that uses
        /// one gets the same instance.
        /// </summary>
        private static OSA VirtualOsa200()
        {
            return s_virtualOsa200.Value;
        }

        /// <summary>
        /// The controls of the assistant window that the controller works on, handed to it as the
        /// window does when it loads, on a shown form.
        /// </summary>
        private sealed class AssistantControls : IDisposable
        {
            public readonly Form Form = new Form();
            public readonly ComboBox Channels = new ComboBox();
            public readonly DataGridView Table = new DataGridView { Name = "dataGridViewFull", AllowUserToAddRows = false };
            public readonly NumericUpDown PowerOffset = new NumericUpDown();
            /// <summary>
            /// Both wavelength boxes accept 10 to 25000, which covers every wavelength in the files
            /// above.
            /// </summary>
            public readonly NumericUpDown MinWavelength = new NumericUpDown { Minimum = 10, Maximum = 25000 };
            public readonly NumericUpDown MaxWavelength = new NumericUpDown { Minimum = 10, Maximum = 25000 };
            public readonly TextBox OpticalDensity = new TextBox();
            public readonly GroupBox Graph = new GroupBox();
            public readonly DataGridView AttenuatedTable = new DataGridView { Name = "dataGridViewAttenuator", AllowUserToAddRows = false };
            public readonly GroupBox AttenuatedGraph = new GroupBox();

            public AssistantControls(CalibrationAssistantController controller)
            {
                Form.Controls.AddRange(new Control[] { Channels, Table, PowerOffset, MinWavelength, MaxWavelength, OpticalDensity, Graph, AttenuatedTable, AttenuatedGraph });
                Form.Show();
                // The form is shown before the controller is given the controls, matching the
                // order the window uses when it loads.
                controller.SetupGraphAtStartup(new[] { Graph, AttenuatedGraph });
                controller.SetupDataGridView(0, Table);
                // The attenuated table is connected only when the instrument reports an
                // attenuator, so index 1 is never set up without one.
                if (controller.HasAttenuator)
                    controller.SetupDataGridView(1, AttenuatedTable);
                controller.SetupChannelComboBox(Channels);
                controller.SetupChannelOpticalDensity(OpticalDensity);
                controller.SetupPowerOffsetController(PowerOffset);
                controller.SetupWavelengthRangeControllers(MinWavelength, MaxWavelength);
            }

            public void Dispose()
            {
                // Disposing the form also disposes every control added to it.
                Form.Dispose();
            }
        }

        [Fact]
        public void CalibrationTableWrittenToFileIsReadBackThroughTheController()
        {
            OSA osa = VirtualOsa200();
            // The controller takes the instrument, an experience level and the calibration service
            // that matches the instrument.
            var controller = new CalibrationAssistantController(osa, UserExperienceLevel.Advanced, PowerCalibrationService.GetService(osa));
            string original = Path.GetTempFileName();
            string written = Path.GetTempFileName();
            try
            {
                File.WriteAllText(original, Osa200CalibrationFile);
                using (var controls = new AssistantControls(controller))
                using (var messages = new MessageBoxWatcher())
                {
                    // Reading the file fills the offset box and the table, so both can be checked
                    // straight after.
                    controller.ReadDataFromFile(original);

                    Assert.Equal(4000m, controls.PowerOffset.Value);
                    // The second column of each row holds the wavelength, shown in file order.
                    Assert.Equal(new[] { "1000", "1300", "1550", "1700" },
                        controls.Table.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[1].FormattedValue.ToString()));

                    controller.WriteNewCalibrationDataToFile(written);

                    // Writing shows a single message box whose caption is Success.
                    Assert.Equal("Success", messages.Shown.Single().Item1);
                }
                // The files are compared line by line after the controls are disposed, so the
                // written file must reproduce the original exactly.
                Assert.Equal(File.ReadAllLines(original), File.ReadAllLines(written));
            }
            finally
            {
                File.Delete(original);
                File.Delete(written);
            }
        }

        [Fact]
        public void Osa300TableOfTwoDetectorsReadFromFileIsSavedWithBoth()
        {
            OSA osa = s_virtualOsa300.Value;
            var controller = new CalibrationAssistantController(osa, UserExperienceLevel.Advanced, PowerCalibrationService.GetService(osa));
            string original = Path.GetTempFileName();
            string written = Path.GetTempFileName();
            try
            {
                File.WriteAllText(original, Osa300CalibrationFile);
                using (var controls = new AssistantControls(controller))
                using (new MessageBoxWatcher())
                {
                    controller.ReadDataFromFile(original);
                    controller.WriteNewCalibrationDataToFile(written);
                    // The written file is read back, and its two detectors must still produce two
                    // channel entries.
                    controller.ReadDataFromFile(written);

                    Assert.Equal(2, controls.Channels.Items.Count);
                }
                // The detector 2 section, which has only an unattenuated table, must come back out
                // without an attenuated section being added.
                Assert.Equal(File.ReadAllLines(original), File.ReadAllLines(written));
            }
            finally
            {
                File.Delete(original);
                File.Delete(written);
            }
        }

        [Fact]
        public void WorkSetPointsReadFromFileAreJoinedByTheirInterpolation()
        {
            OSA osa = VirtualOsa200();
            var controller = new CalibrationAssistantController(osa, UserExperienceLevel.Advanced, PowerCalibrationService.GetService(osa));
            string original = Path.GetTempFileName();
            try
            {
                File.WriteAllText(original, Osa200CalibrationFile);
                using (new AssistantControls(controller))
                {
                    controller.ReadDataFromFile(original);
                }
            }
            finally
            {
                File.Delete(original);
            }
            // The work set is read after the controls are disposed, because the controller keeps
            // its data set on its own.
            WorkSet workSet = controller.CurrentDataSet.WorksetFull;

            Assert.Equal(1.25, workSet.m_interpolation.GetValueAt(1000), 5);
            Assert.Equal(0.95, workSet.m_interpolation.GetValueAt(1550), 5);
            // 1425 lies between the points at 1300 (1.10) and 1550 (0.95), so the curve must stay
            // within those two values there.
            double between = workSet.m_interpolation.GetValueAt(1425);
            Assert.InRange(between, 0.95, 1.10);
            // The derivative curve spans the work set, falling from 1000 nm and rising towards 1700 nm.
            Assert.Equal(1000, workSet.m_derivativeX.Length);
            Assert.Equal(1000f, workSet.m_derivativeX.First());
            Assert.Equal(1700f, workSet.m_derivativeX.Last(), 3);
            // The values fall from 1.25 to 1.10 after 1000 nm and rise from 0.95 to 1.02 before
            // 1700 nm, which fixes the sign of the slope at each end.
            Assert.True(workSet.m_derivativeY.First() < 0);
            Assert.True(workSet.m_derivativeY.Last() > 0);

            // A point moved as the graph moves it is followed by the curve.
            workSet[2].Y = 1.0;
            // Index 2 is the 1550 nm point. The curve only follows the changed value once
            // UpdateInterpolation has run.
            workSet.UpdateInterpolation();
            Assert.Equal(1.0, workSet.m_interpolation.GetValueAt(1550), 5);
        }

        [Fact]
        public void AssistantOpenedForAVirtualInstrumentShowsThatItCannotReadTheCalibration()
        {
            OSA osa = VirtualOsa200();
            using (var messages = new MessageBoxWatcher())
            using (var assistant = new CalibrationAssistant(osa, UserExperienceLevel.Advanced))
            {
                assistant.Show();
                // DoEvents lets the window's load work run, and that is when it tries and fails to
                // read the calibration from the virtual instrument.
                Application.DoEvents();

                // Exactly one message box is shown, with its caption first and its text second.
                Tuple<string, string> refusal = messages.Shown.Single();
                Assert.Equal("Communication failure", refusal.Item1);
                Assert.StartsWith("Failed to read power calibration: ", refusal.Item2);
                // The window stays open with nothing to write back to the instrument.
                Assert.True(assistant.Visible);
                // The Write to Instrument item is looked up by its text under the Data menu of the
                // window's menu strip.
                ToolStripMenuItem data = assistant.Controls.OfType<MenuStrip>().Single().Items.OfType<ToolStripMenuItem>().Single(item => item.Text == "Data");
                Assert.False(data.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == "Write to Instrument").Enabled);
            }
        }
    }
}
