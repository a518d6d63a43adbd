/*
 * Lets the user edit the IP address list of an EthernetConnectivity model through a grid bound to
 * a BindingList, a masked text box and Add and Delete buttons. RegisterDeviceInSubControls
 * attaches the model, and UpdateData then refills the local list from it. Each Add pushes the
 * whole list to the model at once, each Delete removes one address from the model, and
 * ApplySettings transfers the list and, on success, deactivates the model. Button and grid events
 * run their work through CarefulDispatcherInvoke. The _skipUpdate flag stops UpdateData from
 * reloading while ApplySettings is transferring.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedClient.CompactSpectrograph.Device;
using DataGridView = System.Windows.Forms.DataGridView;
using DataGridViewAutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode;
using DataGridViewCellMouseEventArgs = System.Windows.Forms.DataGridViewCellMouseEventArgs;
using Button = System.Windows.Forms.Button;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    public partial class EthernetConnectivityControl : SpectrometerCommonControl
    {
        #region Fields
        /// <summary>
        /// Cap on the list size; CheckAddUpdateButtonStatus disables Add for a new address once the
        /// list holds this many entries.
        /// </summary>
        private const int MaximumNumberOfAddresses = 256;
        private EthernetConnectivity _model;
        private bool _skipUpdate = false;

        /// <summary>
        /// Bound to the grid as its DataSource, so adding, replacing or removing items here updates
        /// the visible rows.
        /// </summary>
        private BindingList<AddressIpData> _addresses;
        #endregion

        #region Public members
        public override void UpdateData()
        {
            // ApplySettings sets this flag, so any refresh during its transfer is ignored until
            // its finally block clears the flag and reloads.
            if (_skipUpdate)
            {
                return;
            }
            base.UpdateData();
            if (_model == null)
            {
                return;
            }
            // Without a model, the base update still runs but the local list is left untouched.
            ReloadAddresses();
        }

        public override void ApplySettings()
        {
            if (_model == null)
            { 
                return;
            }
            _skipUpdate = true;
            CarefulDispatcherInvoke(() =>
                {
                    try
                    {
                        var result = _model.TransferListAddresses(_addresses);
                        if (result)
                        {
                            // The model is deactivated only when the transfer reports success.
                            _model.Activate(false);
                        }
                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        // Cleared before UpdateData is called, otherwise that reload would be
                        // skipped too.
                        _skipUpdate = false;
                        UpdateData();
                    }
                },
                false
                , true);
        }
        #endregion

        #region Protected/private members
        protected override void RegisterDeviceInSubControls(EthernetConnectivity device)
        {
            // A null device is ignored, so any model attached earlier stays in use.
            if (device != null)
            {
                _model = device;

                UpdateData();
            }
        }

        #region Constructor

        public EthernetConnectivityControl()
        {
            try
            {
                InitializeComponent();

                Initialize_View_STA();

                buttonDeactivate.Visible = false;
            }
            catch (Exception e)
            {
                // The exception is stored rather than thrown, so a layout failure does not abort
                // construction of the control.
                _postponedException = e;
            }
        }

        private void Initialize_View_STA()
        {
            // Turned off so the grid shows only the designer column bound to the Address property.
            dataGridViewAddressIP.AutoGenerateColumns = false;

            _addresses = new BindingList<AddressIpData>();
            dataGridViewAddressIP.DataSource = _addresses;

            buttonDelete.Enabled = false;
            labelDeactivate.Visible = false;

            // The list is still empty here, so Add starts enabled and Delete disabled.
            CheckAddUpdateButtonStatus();
        }
        #endregion

        private bool ReloadAddresses()
        {
            if (_model == null)
            {
                return false;
            }
            IEnumerable<string> addresses = _model.GetListAddresses();
            bool hasAddresses = addresses != null && addresses.Any();
            // A null or empty result leaves the current list unchanged and returns false, so a
            // model with no addresses never clears what the user has entered.
            if (hasAddresses)
            {
                _addresses.Clear();
                foreach (var address in addresses)
                {
                    _addresses.Add(new AddressIpData(address));
                }
            }
            return hasAddresses;
        }

        private void Load_Button_Handler()
        {
            bool retrieveValueSuccess = ReloadAddresses();
            // Button states are refreshed only when the reload actually found addresses.
            if (!retrieveValueSuccess)
            {
                return;
            }
            CheckAddUpdateButtonStatus();
            CheckRemoveButtonStatus();
        }

        private int FindAddressInList(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return -1;
            }
            for (int i = 0; i < _addresses.Count; i++)
            {
                string itemAddress = _addresses[i]?.Address?.ToString();
                if (!string.IsNullOrEmpty(itemAddress) &&
                    address.Equals(itemAddress))
                {
                    return i;
                }
            }
            return -1;
        }

        public void CheckAddUpdateButtonStatus()
        {
            try
            {
                string text = maskedTextBoxIP.Text;

                // An address already in the list stays addable because it replaces its own row and
                // does not grow the list; only a new address is blocked at the 256-entry cap.
                if (FindAddressInList(text) >= 0)
                {
                    buttonAddEdit.Text = "Add";
                    buttonAddEdit.Enabled = true;
                }
                else
                {
                    buttonAddEdit.Text = "Add";
                    if (_addresses.Count >= MaximumNumberOfAddresses)
                    {
                        buttonAddEdit.Enabled = false;
                    }
                    else
                    {
                        buttonAddEdit.Enabled = true;
                    }
                }
            }
            catch
            { }
        }

        public void CheckRemoveButtonStatus()
        {
            if (_addresses.Count > 0)
            {
                buttonDelete.Enabled = true;
            }
            else
            {
                buttonDelete.Enabled = false;
            }
        }

        private void Add_Update_Button_Handler()
        {
            string text = maskedTextBoxIP.Text;
            AddressIpData item = new AddressIpData(text);

            int index = FindAddressInList(text);
            // A matching address replaces its own row in place, so the count and the button states
            // do not change.
            if (index >= 0)
            {
                _addresses[index] = item;
            }
            else
            {
                _addresses.Add(item);
                CheckAddUpdateButtonStatus();
                CheckRemoveButtonStatus();
            }

            // The whole list is sent to the model after every add, not only on ApplySettings.
            _model?.TransferListAddresses((IEnumerable<AddressIpData>)_addresses);
        }

        private void Remove_Button_Handler()
        {
            if ((dataGridViewAddressIP.SelectedRows.Count <= 0))
            {
                return;
            }

            // Only the first selected row is removed, even if more are selected.
            int selectedRowIndex = dataGridViewAddressIP.SelectedRows[0].Index;

            // The address leaves discovery too, so Apply does not bring it back.
            _model?.RemoveAddress(_addresses[selectedRowIndex]?.Address?.ToString());
            _addresses.RemoveAt(selectedRowIndex);

            int rows = dataGridViewAddressIP.Rows.Count;
            // When the removed row was the last one, its index now equals the row count; the new
            // last row is selected. Example: with 3 rows, removing index 2 leaves 2 rows, so row 1
            // is selected.
            if(selectedRowIndex == rows && selectedRowIndex > 0)
            {
                dataGridViewAddressIP.Rows[rows - 1].Selected = true;
            }

            CheckAddUpdateButtonStatus();
            CheckRemoveButtonStatus();
        }

        private void CellClick()
        {
            if (dataGridViewAddressIP.SelectedRows.Count <= 0)
            {
                return;
            }

            int selectedRowIndex = dataGridViewAddressIP.SelectedRows[0].Index;
            string selectedRowAddress = _addresses[selectedRowIndex]?.Address?.ToString();

            // Copying the address into the text box makes a following Add replace that same row.
            maskedTextBoxIP.Text = selectedRowAddress;

            CheckAddUpdateButtonStatus();
        }

        private void buttonAddEdit_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(() => { Add_Update_Button_Handler(); }, false, true);
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(Remove_Button_Handler, false, true);
        }

        private void dataGridViewAddressIP_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            CarefulDispatcherInvoke(() => { CellClick(); }, false, true);
        }

        private void buttonDeactivate_Click(object sender, EventArgs e)
        {
            CarefulDispatcherInvoke(DeactivateModel, false, true);
        }

        private void DeactivateModel()
        {
            if (_model == null)
            {
                return;
            }

            _model.Activate(false);

            // Shows the prompt telling the user to press Connect Devices to refresh the interface.
            labelDeactivate.Visible = true;
        }
        #endregion
    }
}
