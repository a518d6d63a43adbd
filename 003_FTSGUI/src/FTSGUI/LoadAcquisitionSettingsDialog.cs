/*
 * Dialog that lists the saved acquisition settings and hands the selected row index, as a uint, to
 * m_logic to show details, load, rename or delete. SetAcquisitionLibrary must run before
 * SetGUIController and before the dialog is shown, because those calls and the Load handler all
 * use the logic it creates. Every rename, delete or successful import rebuilds the list through
 * UpdateSettingsList, which also re-enables or disables the row buttons. Loading closes the dialog
 * with OK, while Close and Escape return Cancel.
 */
using System;
using System.Windows.Forms;
using FTSGUIController;
using RalleLin.Settings;

namespace FTSGUI
{
    /// <summary>
    /// Lists the saved acquisition settings with their details and loads, renames, deletes or
    /// imports them; the work is done by LoadAcquisitionSettingsDialog_Logic.
    /// </summary>
    internal class LoadAcquisitionSettingsDialog : Form
    {
        /// <summary>
        /// Stays null until SetAcquisitionLibrary is called.
        /// </summary>
        private LoadAcquisitionSettingsDialog_Logic m_logic = null;

        private GroupBox groupBox_Settings;
        private ListView lvSettings;
        private GroupBox groupBox_Details;
        private TreeView tvDetails;
        private CheckBox cbShowNotConnected;
        private Button btnLoad;
        private Button btnRename;
        private Button btnDelete;
        private Button btnImport;
        private Button btnClose;
        private System.ComponentModel.Container components = null;

        public LoadAcquisitionSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must come before SetGUIController, which hands the controller on to the logic made
        /// here.
        /// </summary>
        public void SetAcquisitionLibrary(AcquisitionSettingsLibrary library)
        {
            m_logic = new LoadAcquisitionSettingsDialog_Logic(library);
        }

        public void SetGUIController(MainViewController controller)
        {
            m_logic.SetGUIController(controller);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A double-click on a row shares the Load button's handler, and Enter triggers Load
        /// through AcceptButton. Toggling the checkbox reuses the selection handler, so the details
        /// are redrawn with the new checkbox state.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox_Settings = new System.Windows.Forms.GroupBox();
            this.lvSettings = new System.Windows.Forms.ListView();
            this.groupBox_Details = new System.Windows.Forms.GroupBox();
            this.tvDetails = new System.Windows.Forms.TreeView();
            this.cbShowNotConnected = new System.Windows.Forms.CheckBox();
            this.btnLoad = new System.Windows.Forms.Button();
            this.btnRename = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBox_Settings.SuspendLayout();
            this.groupBox_Details.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_Settings
            // 
            this.groupBox_Settings.Controls.Add(this.lvSettings);
            this.groupBox_Settings.Location = new System.Drawing.Point(12, 12);
            this.groupBox_Settings.Name = "groupBox_Settings";
            this.groupBox_Settings.Size = new System.Drawing.Size(304, 364);
            this.groupBox_Settings.TabIndex = 0;
            this.groupBox_Settings.TabStop = false;
            this.groupBox_Settings.Text = "Saved Settings";
            // 
            // lvSettings
            // 
            this.lvSettings.HideSelection = false;
            this.lvSettings.Location = new System.Drawing.Point(3, 16);
            this.lvSettings.Name = "lvSettings";
            this.lvSettings.Size = new System.Drawing.Size(298, 345);
            this.lvSettings.TabIndex = 0;
            this.lvSettings.SelectedIndexChanged += new System.EventHandler(this.lvSettings_SelectedIndexChanged);
            this.lvSettings.DoubleClick += new System.EventHandler(this.btnLoad_Click);
            // 
            // groupBox_Details
            // 
            this.groupBox_Details.Controls.Add(this.tvDetails);
            this.groupBox_Details.Location = new System.Drawing.Point(322, 12);
            this.groupBox_Details.Name = "groupBox_Details";
            this.groupBox_Details.Size = new System.Drawing.Size(390, 364);
            this.groupBox_Details.TabIndex = 1;
            this.groupBox_Details.TabStop = false;
            this.groupBox_Details.Text = "Details";
            // 
            // tvDetails
            // 
            this.tvDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvDetails.Location = new System.Drawing.Point(3, 16);
            this.tvDetails.Name = "tvDetails";
            this.tvDetails.Size = new System.Drawing.Size(384, 345);
            this.tvDetails.TabIndex = 0;
            // 
            // cbShowNotConnected
            // 
            this.cbShowNotConnected.AutoSize = true;
            this.cbShowNotConnected.Location = new System.Drawing.Point(325, 384);
            this.cbShowNotConnected.Name = "cbShowNotConnected";
            this.cbShowNotConnected.Size = new System.Drawing.Size(194, 17);
            this.cbShowNotConnected.TabIndex = 2;
            this.cbShowNotConnected.Text = "Show Instruments not Connected";
            this.cbShowNotConnected.UseVisualStyleBackColor = true;
            this.cbShowNotConnected.CheckedChanged += new System.EventHandler(this.lvSettings_SelectedIndexChanged);
            // 
            // btnLoad
            // 
            this.btnLoad.Location = new System.Drawing.Point(12, 412);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(75, 23);
            this.btnLoad.TabIndex = 3;
            this.btnLoad.Text = "Load";
            this.btnLoad.UseVisualStyleBackColor = true;
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // btnRename
            // 
            this.btnRename.Location = new System.Drawing.Point(93, 412);
            this.btnRename.Name = "btnRename";
            this.btnRename.Size = new System.Drawing.Size(75, 23);
            this.btnRename.TabIndex = 4;
            this.btnRename.Text = "Rename";
            this.btnRename.UseVisualStyleBackColor = true;
            this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.Location = new System.Drawing.Point(174, 412);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(75, 23);
            this.btnDelete.TabIndex = 5;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = true;
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnImport
            // 
            this.btnImport.Location = new System.Drawing.Point(255, 412);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(75, 23);
            this.btnImport.TabIndex = 6;
            this.btnImport.Text = "Import...";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(637, 412);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 7;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // LoadAcquisitionSettingsDialog
            // 
            this.AcceptButton = this.btnLoad;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(724, 447);
            this.Controls.Add(this.groupBox_Settings);
            this.Controls.Add(this.groupBox_Details);
            this.Controls.Add(this.cbShowNotConnected);
            this.Controls.Add(this.btnLoad);
            this.Controls.Add(this.btnRename);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoadAcquisitionSettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Load Settings";
            this.Load += new System.EventHandler(this.LoadAcquisitionSettingsDialog_Load);
            this.groupBox_Settings.ResumeLayout(false);
            this.groupBox_Details.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void LoadAcquisitionSettingsDialog_Load(object sender, EventArgs e)
        {
            UpdateSettingsList();
        }

        /// <summary>
        /// Rows follow the library order, so the selected row is the library index. The logic
        /// selects the first row of a non-empty library, which fills the details.
        /// </summary>
        private void UpdateSettingsList()
        {
            // Details are cleared first, so an empty library leaves no stale tree behind.
            tvDetails.Nodes.Clear();
            m_logic.SetupParameterList(lvSettings);
            // Load, Rename and Delete need a row and are disabled for an empty list; Import stays
            // available.
            bool any = lvSettings.Items.Count > 0;
            btnLoad.Enabled = any;
            btnRename.Enabled = any;
            btnDelete.Enabled = any;
        }

        private void lvSettings_SelectedIndexChanged(object sender, EventArgs e)
        {
            // ListView also raises this event when a row loses its selection, and the selected
            // list is then empty.
            if (0 == lvSettings.SelectedIndices.Count)
                return;
            m_logic.SetupTreeView((uint)lvSettings.SelectedIndices[0], tvDetails, cbShowNotConnected.Checked);
        }

        private void btnLoad_Click(object sender, EventArgs e)
        {
            if (0 == lvSettings.SelectedIndices.Count)
                return;
            // The row index doubles as the library index because rows follow the library order.
            m_logic.LoadSettings((uint)lvSettings.SelectedIndices[0]);
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnRename_Click(object sender, EventArgs e)
        {
            if (0 == lvSettings.SelectedIndices.Count)
                return;
            int index = lvSettings.SelectedIndices[0];
            // The query dialog opens with the current name filled in.
            QuerySelectionDialog dlg = new QuerySelectionDialog();
            dlg.Text = "Rename Settings";
            dlg.SelectedString = lvSettings.Items[index].Text;
            dlg.View = 3;
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                // The rename happens only on OK, and the rebuilt list then shows the new name.
                m_logic.RenameSettings((uint)index, dlg.SelectedString);
                UpdateSettingsList();
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (0 == lvSettings.SelectedIndices.Count)
                return;
            int index = lvSettings.SelectedIndices[0];
            string question = string.Format("Delete the settings '{0}'?", lvSettings.Items[index].Text);
            // The delete happens only after the user answers Yes.
            if (DialogResult.Yes == MessageBox.Show(this, question, "Delete Settings", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                m_logic.DeleteSettings((uint)index);
                UpdateSettingsList();
            }
        }

        /// <summary>
        /// Copies a settings file from elsewhere into the library; a file that cannot be read as
        /// settings is reported and not copied.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "Settings Files|*" + AcquisitionSettingsLibraryItem.LibraryItemFileEnding;
                if (DialogResult.OK != dlg.ShowDialog(this))
                    return;
                try
                {
                    // Any exception from the copy is reported in a message box and returns early,
                    // so the list is left as it was.
                    m_logic.CopySettingsFileToLocalAppdataFolder(dlg.FileName);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Failed to import the settings. Error given was: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The list is rebuilt only after a successful copy, so the imported settings
                // appear.
                UpdateSettingsList();
            }
        }
    }
}
