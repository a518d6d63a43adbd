using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Thorlabs.ManagedClient.CompactSpectrograph.WinForms.Controls
{
    partial class EthernetConnectivityControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        #region Components

        private TabControl settingsTabControl;
        private TabPage tabPageDiscovery;
        private TableLayoutPanel tableLayoutCompactAcquire;
        private DataGridView dataGridViewAddressIP;
        private Button buttonDeactivate;
        private Label labelActivity;
        private Label labelEditing;
        private GroupBox groupBoxEntry;
        private TableLayoutPanel tableLayoutPanel1;
        private Button buttonAddEdit;
        private Button buttonDelete;
        private MaskedTextBox maskedTextBoxIP;
        private Label labelAddressIP;
        private Label labelDeactivate;
        private DataGridViewTextBoxColumn AddressIP;
        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.settingsTabControl = new System.Windows.Forms.TabControl();
            this.tabPageDiscovery = new System.Windows.Forms.TabPage();
            this.tableLayoutCompactAcquire = new System.Windows.Forms.TableLayoutPanel();
            this.labelDeactivate = new System.Windows.Forms.Label();
            this.dataGridViewAddressIP = new System.Windows.Forms.DataGridView();
            this.AddressIP = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.labelActivity = new System.Windows.Forms.Label();
            this.labelEditing = new System.Windows.Forms.Label();
            this.groupBoxEntry = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonAddEdit = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.maskedTextBoxIP = new System.Windows.Forms.MaskedTextBox();
            this.labelAddressIP = new System.Windows.Forms.Label();
            this.buttonDeactivate = new System.Windows.Forms.Button();
            this.settingsTabControl.SuspendLayout();
            this.tabPageDiscovery.SuspendLayout();
            this.tableLayoutCompactAcquire.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAddressIP)).BeginInit();
            this.groupBoxEntry.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // settingsTabControl
            // 
            this.settingsTabControl.Controls.Add(this.tabPageDiscovery);
            this.settingsTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.settingsTabControl.ItemSize = new System.Drawing.Size(70, 50);
            this.settingsTabControl.Location = new System.Drawing.Point(0, 0);
            this.settingsTabControl.Multiline = true;
            this.settingsTabControl.Name = "settingsTabControl";
            this.settingsTabControl.SelectedIndex = 0;
            this.settingsTabControl.Size = new System.Drawing.Size(661, 402);
            this.settingsTabControl.TabIndex = 0;
            // 
            // tabPageDiscovery
            // 
            this.tabPageDiscovery.Controls.Add(this.tableLayoutCompactAcquire);
            this.tabPageDiscovery.Location = new System.Drawing.Point(4, 54);
            this.tabPageDiscovery.Name = "tabPageDiscovery";
            this.tabPageDiscovery.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageDiscovery.Size = new System.Drawing.Size(653, 344);
            this.tabPageDiscovery.TabIndex = 4;
            this.tabPageDiscovery.Text = "Discovery CCT Spectrometers in Ethernet";
            this.tabPageDiscovery.UseVisualStyleBackColor = true;
            // 
            // tableLayoutCompactAcquire
            // 
            this.tableLayoutCompactAcquire.ColumnCount = 3;
            this.tableLayoutCompactAcquire.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutCompactAcquire.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutCompactAcquire.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutCompactAcquire.Controls.Add(this.dataGridViewAddressIP, 0, 0);
            this.tableLayoutCompactAcquire.Controls.Add(this.labelEditing, 2, 0);
            this.tableLayoutCompactAcquire.Controls.Add(this.groupBoxEntry, 1, 0);
            this.tableLayoutCompactAcquire.Controls.Add(this.buttonDeactivate, 1, 1);
            this.tableLayoutCompactAcquire.Controls.Add(this.labelActivity, 0, 1);
            this.tableLayoutCompactAcquire.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutCompactAcquire.Name = "tableLayoutCompactAcquire";
            this.tableLayoutCompactAcquire.Padding = new System.Windows.Forms.Padding(10);
            this.tableLayoutCompactAcquire.RowCount = 2;
            this.tableLayoutCompactAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 66.66666F));
            this.tableLayoutCompactAcquire.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutCompactAcquire.Size = new System.Drawing.Size(653, 344);
            this.tableLayoutCompactAcquire.TabIndex = 0;
            // 
            // labelDeactivate
            // 
            this.labelDeactivate.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.labelDeactivate, 3);
            this.labelDeactivate.Location = new System.Drawing.Point(3, 68);
            this.labelDeactivate.Margin = new System.Windows.Forms.Padding(3, 10, 5, 5);
            this.labelDeactivate.Name = "labelDeactivate";
            this.labelDeactivate.Size = new System.Drawing.Size(177, 26);
            this.labelDeactivate.TabIndex = 6;
            this.labelDeactivate.Text = "Press Button \"Connect Devices\" to refresh interface.";
            // 
            // dataGridViewAddressIP
            // 
            this.dataGridViewAddressIP.AllowUserToAddRows = false;
            this.dataGridViewAddressIP.AllowUserToDeleteRows = false;
            this.dataGridViewAddressIP.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewAddressIP.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewAddressIP.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAddressIP.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.AddressIP});
            this.dataGridViewAddressIP.Location = new System.Drawing.Point(13, 13);
            this.dataGridViewAddressIP.Name = "dataGridViewAddressIP";
            this.dataGridViewAddressIP.ReadOnly = true;
            this.dataGridViewAddressIP.Size = new System.Drawing.Size(205, 210);
            this.dataGridViewAddressIP.TabIndex = 0;
            this.dataGridViewAddressIP.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewAddressIP_CellMouseClick);
            // 
            // AddressIP
            // 
            this.AddressIP.DataPropertyName = "Address";
            this.AddressIP.HeaderText = "List of IP Address to search for CCT Spectrometers";
            this.AddressIP.Name = "AddressIP";
            this.AddressIP.ReadOnly = true;
            this.AddressIP.ToolTipText = "Known IP Addresses of connected CCT Spectrometers";
            // 
            // labelActivity
            // 
            this.labelActivity.AutoSize = true;
            this.labelActivity.Location = new System.Drawing.Point(15, 231);
            this.labelActivity.Margin = new System.Windows.Forms.Padding(5);
            this.labelActivity.Name = "labelActivity";
            this.labelActivity.Size = new System.Drawing.Size(201, 52);
            this.labelActivity.TabIndex = 3;
            this.labelActivity.Text = "This virtual device for Ethernet Discovery provides the only functionality for edi" +
    "ting list of IP Addresses. It does not act as a measurement instrument.";
            // 
            // labelEditing
            // 
            this.labelEditing.AutoSize = true;
            this.labelEditing.Location = new System.Drawing.Point(437, 15);
            this.labelEditing.Margin = new System.Windows.Forms.Padding(5);
            this.labelEditing.Name = "labelEditing";
            this.labelEditing.Size = new System.Drawing.Size(178, 39);
            this.labelEditing.TabIndex = 4;
            this.labelEditing.Text = "Edit List of IP Addresses, where the Software should look for connected Thorlabs " +
    "Compact Spectrometers.";
            // 
            // groupBoxEntry
            // 
            this.groupBoxEntry.AutoSize = true;
            this.groupBoxEntry.Controls.Add(this.tableLayoutPanel1);
            this.groupBoxEntry.Location = new System.Drawing.Point(226, 15);
            this.groupBoxEntry.Margin = new System.Windows.Forms.Padding(5);
            this.groupBoxEntry.Name = "groupBoxEntry";
            this.groupBoxEntry.Size = new System.Drawing.Size(200, 146);
            this.groupBoxEntry.TabIndex = 5;
            this.groupBoxEntry.TabStop = false;
            this.groupBoxEntry.Text = "Edit IP Address";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Controls.Add(this.labelDeactivate, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonAddEdit, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonDelete, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.maskedTextBoxIP, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelAddressIP, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(6, 19);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(188, 108);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // buttonAddEdit
            // 
            this.buttonAddEdit.Location = new System.Drawing.Point(3, 31);
            this.buttonAddEdit.Name = "buttonAddEdit";
            this.buttonAddEdit.Size = new System.Drawing.Size(56, 23);
            this.buttonAddEdit.TabIndex = 0;
            this.buttonAddEdit.Text = "Add";
            this.buttonAddEdit.UseVisualStyleBackColor = true;
            this.buttonAddEdit.Click += new System.EventHandler(this.buttonAddEdit_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Location = new System.Drawing.Point(127, 31);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(58, 23);
            this.buttonDelete.TabIndex = 1;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // maskedTextBoxIP
            // 
            this.maskedTextBoxIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maskedTextBoxIP.AsciiOnly = true;
            this.tableLayoutPanel1.SetColumnSpan(this.maskedTextBoxIP, 2);
            this.maskedTextBoxIP.Culture = new System.Globalization.CultureInfo("");
            this.maskedTextBoxIP.Location = new System.Drawing.Point(95, 3);
            this.maskedTextBoxIP.Mask = "000.000.000.000";
            this.maskedTextBoxIP.Name = "maskedTextBoxIP";
            this.maskedTextBoxIP.Size = new System.Drawing.Size(90, 20);
            this.maskedTextBoxIP.TabIndex = 55;
            // 
            // labelAddressIP
            // 
            this.labelAddressIP.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelAddressIP.AutoSize = true;
            this.labelAddressIP.Location = new System.Drawing.Point(1, 5);
            this.labelAddressIP.Margin = new System.Windows.Forms.Padding(0, 5, 0, 3);
            this.labelAddressIP.Name = "labelAddressIP";
            this.labelAddressIP.Size = new System.Drawing.Size(61, 13);
            this.labelAddressIP.TabIndex = 56;
            this.labelAddressIP.Text = "IP Address:";
            // 
            // buttonDeactivate
            // 
            this.buttonDeactivate.AutoSize = true;
            this.buttonDeactivate.Location = new System.Drawing.Point(224, 229);
            this.buttonDeactivate.Name = "buttonDeactivate";
            this.buttonDeactivate.Padding = new System.Windows.Forms.Padding(10);
            this.buttonDeactivate.Size = new System.Drawing.Size(205, 55);
            this.buttonDeactivate.TabIndex = 1;
            this.buttonDeactivate.Text = "Hide Ethernet Discovery settings from interface";
            this.buttonDeactivate.UseVisualStyleBackColor = true;
            this.buttonDeactivate.Click += new System.EventHandler(this.buttonDeactivate_Click);
            // 
            // EthernetConnectivityControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.settingsTabControl);
            this.Name = "EthernetConnectivityControl";
            this.Size = new System.Drawing.Size(661, 402);
            this.settingsTabControl.ResumeLayout(false);
            this.tabPageDiscovery.ResumeLayout(false);
            this.tableLayoutCompactAcquire.ResumeLayout(false);
            this.tableLayoutCompactAcquire.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAddressIP)).EndInit();
            this.groupBoxEntry.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
