using System;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using FTSGUI;
using FTSGUIController;
using RalleLin;
using RalleLin.Devices;
using Xunit;

namespace Program.Tests.FTSGUITests
{
    /// <summary>
    /// Instrument ▸ Devices ▸ Virtual, then the device list of the Devices dialog: the virtual
    /// instrument is added as its dialog adds it and listed under its device type, marked and
    /// selected as the active device.
    /// </summary>
    [Collection("RalleLin")]
    public class DeviceListTests
    {
        [Fact]
        public void VirtualInstrumentIsListedUnderItsTypeAndMarkedActive()
        {
            bool firstInstance = GlobalData.UserSettings().FirstInstance;
            GlobalData.UserSettings().FirstInstance = true;
            var manager = new DeviceManager(true);
            try
            {
                var virtualDevices = new VirtualDeviceDialog_Logic(manager, GlobalData.UserSettings());
                using (var models = new ListView())
                using (var sources = new ListView())
                {
                    virtualDevices.PopulateDeviceList(models);
                    virtualDevices.PopulateSourceList(sources);
                    ListViewItem source = sources.Items[0];
                    Assert.True(virtualDevices.AddVirtualOSA(models.Items[0].Text, source.Text, source.SubItems[1].Text));
                }

                var logic = new DeviceDialog_Logic(GlobalData.UserSettings(), manager);
                using (var tree = new TreeView { ImageList = new ImageList() })
                {
                    // The images of the dialog's tree: the default device icon and the check mark.
                    var resources = new ResourceManager("FTSGUI.DeviceDialog", typeof(GlobalData).Assembly);
                    tree.ImageList.ImageStream = (ImageListStreamer)resources.GetObject("deviceListImages.ImageStream");
                    Assert.Equal(2, tree.ImageList.Images.Count);

                    logic.PopulateDeviceList(tree);
                    logic.MarkActiveDeviceInTree(tree);
                    logic.SelectActiveDeviceInTree(tree);

                    ISpectrumDevice active = manager.GetActive<ISpectrumDevice>();
                    TreeNode selected = tree.SelectedNode;
                    Assert.Equal(active.GetDeviceModel() + "(" + active.GetSerial() + ")", selected.Text);
                    Assert.Equal("OSA", selected.Parent.Text);
                    Assert.Equal(1, selected.ImageIndex);
                    Assert.Same(active, logic.GetSelectedSpectrumDevice(tree).device);
                    // A type node with a single device stands for that device.
                    tree.SelectedNode = selected.Parent;
                    Assert.True(logic.CanSelectDeviceSelectedInTree(tree));
                }
            }
            finally
            {
                manager.CleanupAllDevices();
                GlobalData.UserSettings().FirstInstance = firstInstance;
            }
        }

        private class Detector : IInterferogramAcquisitionChannel
        {
            public Detector(ushort index) { ChannelIndex = index; }
            public ushort ChannelIndex { get; }
            public ISpectrum LastInterferogram => null;
            public DateTime GetCalibrationDate() => DateTime.MinValue;
            public bool IsReferenceChannel() => false;
            public string GetSerial() => string.Empty;
            public string GetWavelengthRange() => string.Empty;
        }

        private sealed class AttenuatedDetector : Detector, IChannelWithAttenuator
        {
            public AttenuatedDetector(ushort index) : base(index) { }
            public bool IsAttenuatorAvailable => true;
            public bool IsAttenuatorOn { get; set; }
            public bool IsAttenuatorAutomatic { get; set; }
        }

        /// <summary>
        /// Attenuator settings of an instrument whose first detector has no attenuator: the one
        /// button shows the second detector's state and a left click with OK switches that
        /// attenuator on.
        /// </summary>
        [Fact]
        public void AttenuatorButtonAfterADetectorWithoutAttenuatorActsOnItsOwnChannel()
        {
            var attenuated = new AttenuatedDetector(1);
            IInterferogramAcquisitionChannel[] channels = { new Detector(0), attenuated };
            var device = CallRecorder.Create<IMultipleChannelInterferogramAcquiringDevice>(out _, call =>
                call.MethodName == "get_InterferogramAcquisitionChannels" ? channels
                : call.MethodName == "GetChannelIdentifier" ? (object)("Ch " + call.Args[0]) : null);
            var settings = new ControllerAttenuatorSettings(device);
            string shown = null;
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms.OfType<DialogAttenuatorSettings>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    timer.Stop();
                    Button button = ((SplitContainer)dialog.Controls.Find("optionsPanel", true).Single()).Panel2.Controls.OfType<Button>().Single();
                    shown = button.Text;
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                    dialog.DialogResult = DialogResult.OK;
                };
                timer.Start();
                Assert.Equal(DialogResult.OK, settings.ShowDialog());
            }
            Assert.Equal("Off", shown);
            Assert.True(settings.UpdateDevice());
            Assert.True(attenuated.IsAttenuatorOn);
        }
    }
}
