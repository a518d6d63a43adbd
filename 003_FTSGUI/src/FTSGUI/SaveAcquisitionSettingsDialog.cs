/*
 * Dialog that stores the settings handed to RegisterUserSettings as a new library entry. Load
 * fills the tree with those settings; Save writes them with the typed description to a new file in
 * the application data folder and closes with OK.
 */
using System;
using System.Windows.Forms;
using FTSGUIController;
using RalleLin;
using RalleLin.Settings;

namespace FTSGUI
{
    /// <summary>
    /// Saves the registered settings with a description as a new entry of the acquisition
    /// settings library; the details of what is saved are shown beside it.
    /// </summary>
    internal class SaveAcquisitionSettingsDialog : Form
    {
        /// <summary>
        /// Stays null until RegisterUserSettings is called, which must happen before the dialog is
        /// shown, because both Load and Save use it.
        /// </summary>
        private SoftwareSettings m_settings = null;

        private Label label_Description;
        private TextBox tbDescription;
        private GroupBox groupBox_Details;
        private TreeView tvDetails;
        private Button btnSave;
        private Button btnCancel;
        private System.ComponentModel.Container components = null;

        public SaveAcquisitionSettingsDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The settings are saved as they are when Save is clicked, so the caller hands in its own
        /// copy.
        /// </summary>
        public void RegisterUserSettings(SoftwareSettings settings)
        {
            m_settings = settings;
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
        /// Lays out the controls; Cancel closes through its DialogResult, and Enter triggers Save.
        /// </summary>
        private void InitializeComponent()
        {
            this.label_Description = new System.Windows.Forms.Label();
            this.tbDescription = new System.Windows.Forms.TextBox();
            this.groupBox_Details = new System.Windows.Forms.GroupBox();
            this.tvDetails = new System.Windows.Forms.TreeView();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox_Details.SuspendLayout();
            this.SuspendLayout();
            // 
            // label_Description
            // 
            this.label_Description.AutoSize = true;
            this.label_Description.Location = new System.Drawing.Point(12, 15);
            this.label_Description.Name = "label_Description";
            this.label_Description.Size = new System.Drawing.Size(60, 13);
            this.label_Description.TabIndex = 0;
            this.label_Description.Text = "Description";
            // 
            // tbDescription
            // 
            this.tbDescription.Location = new System.Drawing.Point(90, 12);
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.Size = new System.Drawing.Size(322, 20);
            this.tbDescription.TabIndex = 1;
            // 
            // groupBox_Details
            // 
            this.groupBox_Details.Controls.Add(this.tvDetails);
            this.groupBox_Details.Location = new System.Drawing.Point(12, 42);
            this.groupBox_Details.Name = "groupBox_Details";
            this.groupBox_Details.Size = new System.Drawing.Size(400, 320);
            this.groupBox_Details.TabIndex = 2;
            this.groupBox_Details.TabStop = false;
            this.groupBox_Details.Text = "Settings to Save";
            // 
            // tvDetails
            // 
            this.tvDetails.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvDetails.Location = new System.Drawing.Point(3, 16);
            this.tvDetails.Name = "tvDetails";
            this.tvDetails.Size = new System.Drawing.Size(394, 301);
            this.tvDetails.TabIndex = 0;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(256, 372);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(337, 372);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // SaveAcquisitionSettingsDialog
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(424, 407);
            this.Controls.Add(this.label_Description);
            this.Controls.Add(this.tbDescription);
            this.Controls.Add(this.groupBox_Details);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveAcquisitionSettingsDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save Settings";
            this.Load += new System.EventHandler(this.SaveAcquisitionSettingsDialog_Load);
            this.groupBox_Details.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void SaveAcquisitionSettingsDialog_Load(object sender, EventArgs e)
        {
            AcquisitionSettingsHelper.SetupTreeView(tvDetails, m_settings, false, null);
        }

        /// <summary>
        /// The library file is named after the time of saving, the time the library shows for it.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            // The folder path and the generated name are joined as plain strings.
            string fileName = ApplicationData.GetApplicationDataFolder() + AcquisitionSettingsHelper.GenerateSmlFilename(DateTime.Now);
            try
            {
                AcquisitionSettingsLibraryItem item = new AcquisitionSettingsLibraryItem(fileName, m_settings);
                item.SetDescription(tbDescription.Text);
                item.ReSave();
            }
            catch (Exception ex)
            {
                // On failure the dialog stays open with no DialogResult set, so the user can edit
                // the description and try again or cancel.
                MessageBox.Show(this, "Failed to save the settings. Error given was: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Set only after ReSave succeeds, so OK tells the caller that the file was written.
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
