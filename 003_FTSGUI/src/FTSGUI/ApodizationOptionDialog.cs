namespace FTSGUI
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using FTSGUIController;
    using RalleLin;

    /// <summary>
    /// Form holding the apodization options; all computation is delegated to the registered
    /// controller.
    /// </summary>
    internal class ApodizationOptionDialog : Form
    {
        protected ApodizationOptionDialogController m_controller;

        private GroupBox groupBox_Source;
        private GroupBox groupBox_output;
        private Label label1;
        private GroupBox groupBox1;
        private ComboBox cbApodizationType;
        private GroupBox gb_Preview;
        private Button btnCancel;
        private Button btnOk;
        private Container components = null;

        public ApodizationOptionDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Must be called before the form is shown, because the Load handler uses m_controller.
        /// </summary>
        public void RegisterController(ApodizationOptionDialogController c)
        {
            m_controller = c;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbApodizationType = new System.Windows.Forms.ComboBox();
            this.gb_Preview = new System.Windows.Forms.GroupBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox_output = new System.Windows.Forms.GroupBox();
            this.groupBox_Source = new System.Windows.Forms.GroupBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(84, 287);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 15;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 28);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Window";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cbApodizationType);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(12, 92);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(229, 90);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options";
            // 
            // cbApodizationType
            // 
            this.cbApodizationType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbApodizationType.FormattingEnabled = true;
            this.cbApodizationType.Location = new System.Drawing.Point(80, 25);
            this.cbApodizationType.Name = "cbApodizationType";
            this.cbApodizationType.Size = new System.Drawing.Size(143, 21);
            this.cbApodizationType.TabIndex = 3;
            // 
            // gb_Preview
            // 
            this.gb_Preview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_Preview.Location = new System.Drawing.Point(247, 12);
            this.gb_Preview.Name = "gb_Preview";
            this.gb_Preview.Size = new System.Drawing.Size(619, 406);
            this.gb_Preview.TabIndex = 17;
            this.gb_Preview.TabStop = false;
            this.gb_Preview.Text = "Preview";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(166, 287);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // groupBox_output
            // 
            this.groupBox_output.Location = new System.Drawing.Point(12, 188);
            this.groupBox_output.Name = "groupBox_output";
            this.groupBox_output.Size = new System.Drawing.Size(229, 93);
            this.groupBox_output.TabIndex = 18;
            this.groupBox_output.TabStop = false;
            this.groupBox_output.Text = "Output";
            // 
            // groupBox_Source
            // 
            this.groupBox_Source.Location = new System.Drawing.Point(12, 12);
            this.groupBox_Source.Name = "groupBox_Source";
            this.groupBox_Source.Size = new System.Drawing.Size(229, 74);
            this.groupBox_Source.TabIndex = 19;
            this.groupBox_Source.TabStop = false;
            this.groupBox_Source.Text = "Input";
            // 
            // ApodizationOptionDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(880, 430);
            this.Controls.Add(this.groupBox_Source);
            this.Controls.Add(this.groupBox_output);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.gb_Preview);
            this.Controls.Add(this.btnCancel);
            this.MinimumSize = new System.Drawing.Size(623, 391);
            this.Name = "ApodizationOptionDialog";
            this.Text = "Apodize";
            this.Load += new System.EventHandler(this.ApodizationOptionDialog_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The window list follows ApodizationType.ListAll, whose order is the numeric order the
        /// controller casts the combo index to. SetupOptionControls comes last because it draws
        /// the first preview, which needs the preview and the input selector.
        /// </summary>
        private void ApodizationOptionDialog_Load(object sender, EventArgs e)
        {
            foreach (ApodizationType type in ApodizationType.ListAll())
            {
                cbApodizationType.Items.Add(type.ToString());
            }
            m_controller.SetupPreview(gb_Preview);
            m_controller.SetupInputSelector(groupBox_Source);
            m_controller.SetupOutputSelector(groupBox_output);
            m_controller.SetupOptionControls(cbApodizationType);
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // The dialog only closes when Apply reports success.
                if (m_controller.Apply())
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Failed to apodize the trace. Error given was: " + er.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
