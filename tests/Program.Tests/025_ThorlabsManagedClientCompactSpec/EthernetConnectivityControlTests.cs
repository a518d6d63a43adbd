using System.Linq;
using System.Windows.Forms;
using Program.Tests.Stack;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Xunit;

namespace Program.Tests.WinFormsControlsTests
{
    /// <summary>
    /// The search list of the Ethernet-discovery device on a form under Xvfb, bound to its model as
    /// the plug-in does. (Mono lacks Control.DeviceDpi: it reports that when the control is created
    /// and goes on without the DPI shaping.)
    /// </summary>
    [Collection(StackCollection.Name)]
    public class EthernetConnectivityControlTests
    {
        /// <summary>
        /// Shows the search list bound to the model on a form, as the plug-in does, and hands it
        /// to the user's action.
        /// </summary>
        private static void OnControl(EthernetConnectivity model, System.Action<EthernetConnectivityControl> user)
        {
            FTSGUITests.StaThread.Run(() =>
            {
                using (var form = new Form { Width = 700, Height = 300 })
                {
                    var control = new EthernetConnectivityControl { Dock = DockStyle.Fill };
                    form.Controls.Add(control);
                    form.Show();
                    control.RegisterCoreDevice(model);
                    user(control);
                }
            });
        }

        [Fact]
        public void AddressTypedIntoTheMaskedBoxJoinsTheDiscoveryList()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var model = new EthernetConnectivity("CCT Search-List", "Ethernet Discovery Settings", helper))
            {
                string[] listed = null;
                OnControl(model, control =>
                {
                    // The mask 000.000.000.000 takes the digits as typed, with leading zeros.
                    ((MaskedTextBox)control.Controls.Find("maskedTextBoxIP", true).Single()).Text = "010000000007";
                    ((Button)control.Controls.Find("buttonAddEdit", true).Single()).PerformClick();
                    ((Button)control.Controls.Find("buttonAddEdit", true).Single()).PerformClick();
                    listed = ((DataGridView)control.Controls.Find("dataGridViewAddressIP", true).Single())
                        .Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value?.ToString()).ToArray();
                });

                Assert.Contains("10.0.0.7", helper.EthernetDiscoveryIpAddresses);
                // The second press replaces the entry instead of adding it twice.
                Assert.Single(listed);
            }
        }

        [Fact]
        public void AddressDeletedFromTheListIsNoLongerSearched()
        {
            using (var helper = new StartupHelperCompactSpectrometer())
            using (var model = new EthernetConnectivity("CCT Search-List", "Ethernet Discovery Settings", helper))
            {
                OnControl(model, control =>
                {
                    var box = (MaskedTextBox)control.Controls.Find("maskedTextBoxIP", true).Single();
                    var add = (Button)control.Controls.Find("buttonAddEdit", true).Single();
                    box.Text = "127000000002";
                    add.PerformClick();
                    box.Text = "127000000003";
                    add.PerformClick();
                    var grid = (DataGridView)control.Controls.Find("dataGridViewAddressIP", true).Single();
                    grid.ClearSelection();
                    grid.Rows[0].Selected = true;
                    ((Button)control.Controls.Find("buttonDelete", true).Single()).PerformClick();
                    control.ApplySettings();
                });

                Assert.Equal(new[] { "127.0.0.3" }, helper.EthernetDiscoveryIpAddresses);
            }
        }
    }
}
