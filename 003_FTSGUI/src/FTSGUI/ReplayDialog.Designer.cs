namespace FTSGUI
{
    partial class ReplayDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplayDialog));
            this.btn_BrowseDirectory = new System.Windows.Forms.Button();
            this.btn_playPause = new System.Windows.Forms.Button();
            this.btn_Next = new System.Windows.Forms.Button();
            this.btn_Previous = new System.Windows.Forms.Button();
            this.btn_Stop = new System.Windows.Forms.Button();
            this.lbl_Filesfound = new System.Windows.Forms.Label();
            this.lbl_Progress = new System.Windows.Forms.Label();
            this.cb_Traces = new System.Windows.Forms.ComboBox();
            this.Btn_Pause = new System.Windows.Forms.Button();
            this.playTimer = new System.Windows.Forms.Timer(this.components);
            this.checkBox_CalculateTraces = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tb_prefixInput = new System.Windows.Forms.TextBox();
            this.tb_suffixInput = new System.Windows.Forms.TextBox();
            this.tb_pathInput = new System.Windows.Forms.TextBox();
            this.trackBar_Speed = new System.Windows.Forms.TrackBar();
            this.label_prefix = new System.Windows.Forms.Label();
            this.label_suffix = new System.Windows.Forms.Label();
            this.label_path = new System.Windows.Forms.Label();
            this.label_speed = new System.Windows.Forms.Label();
            this.chk_Loop = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Speed)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_BrowseDirectory
            // 
            this.btn_BrowseDirectory.Location = new System.Drawing.Point(52, 12);
            this.btn_BrowseDirectory.Name = "btn_BrowseDirectory";
            this.btn_BrowseDirectory.Size = new System.Drawing.Size(115, 45);
            this.btn_BrowseDirectory.TabIndex = 0;
            this.btn_BrowseDirectory.Text = "Select Directory";
            this.toolTip.SetToolTip(this.btn_BrowseDirectory, "Select the Directory where the Spectra/Interferograms have been Saved");
            this.btn_BrowseDirectory.UseVisualStyleBackColor = true;
            this.btn_BrowseDirectory.Click += new System.EventHandler(this.btn_BrowseDirectory_Click);
            // 
            // btn_playPause
            // 
            this.btn_playPause.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_playPause.Image = ((System.Drawing.Image)(resources.GetObject("btn_playPause.Image")));
            this.btn_playPause.Location = new System.Drawing.Point(114, 251);
            this.btn_playPause.Name = "btn_playPause";
            this.btn_playPause.Size = new System.Drawing.Size(45, 45);
            this.btn_playPause.TabIndex = 1;
            this.toolTip.SetToolTip(this.btn_playPause, "Start automatic loading of data");
            this.btn_playPause.UseVisualStyleBackColor = true;
            this.btn_playPause.Click += new System.EventHandler(this.btn_playPause_Click);
            // 
            // btn_Next
            // 
            this.btn_Next.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Next.Image = ((System.Drawing.Image)(resources.GetObject("btn_Next.Image")));
            this.btn_Next.Location = new System.Drawing.Point(165, 251);
            this.btn_Next.Name = "btn_Next";
            this.btn_Next.Size = new System.Drawing.Size(45, 45);
            this.btn_Next.TabIndex = 2;
            this.toolTip.SetToolTip(this.btn_Next, "Load the next file");
            this.btn_Next.UseVisualStyleBackColor = true;
            this.btn_Next.Click += new System.EventHandler(this.btn_Next_Click);
            // 
            // btn_Previous
            // 
            this.btn_Previous.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Previous.Image = ((System.Drawing.Image)(resources.GetObject("btn_Previous.Image")));
            this.btn_Previous.Location = new System.Drawing.Point(12, 251);
            this.btn_Previous.Name = "btn_Previous";
            this.btn_Previous.Size = new System.Drawing.Size(45, 45);
            this.btn_Previous.TabIndex = 3;
            this.toolTip.SetToolTip(this.btn_Previous, "Load the previous file");
            this.btn_Previous.UseVisualStyleBackColor = true;
            this.btn_Previous.Click += new System.EventHandler(this.btn_Previous_Click);
            // 
            // btn_Stop
            // 
            this.btn_Stop.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btn_Stop.Image = ((System.Drawing.Image)(resources.GetObject("btn_Stop.Image")));
            this.btn_Stop.Location = new System.Drawing.Point(63, 251);
            this.btn_Stop.Name = "btn_Stop";
            this.btn_Stop.Size = new System.Drawing.Size(45, 45);
            this.btn_Stop.TabIndex = 4;
            this.btn_Stop.UseVisualStyleBackColor = true;
            this.btn_Stop.Click += new System.EventHandler(this.btn_Stop_Click);
            // 
            // lbl_Filesfound
            // 
            this.lbl_Filesfound.AutoSize = true;
            this.lbl_Filesfound.Location = new System.Drawing.Point(79, 60);
            this.lbl_Filesfound.Name = "lbl_Filesfound";
            this.lbl_Filesfound.Size = new System.Drawing.Size(65, 13);
            this.lbl_Filesfound.TabIndex = 6;
            this.lbl_Filesfound.Text = "# files found";
            this.lbl_Filesfound.Visible = false;
            // 
            // lbl_Progress
            // 
            this.lbl_Progress.AutoSize = true;
            this.lbl_Progress.Location = new System.Drawing.Point(49, 235);
            this.lbl_Progress.Name = "lbl_Progress";
            this.lbl_Progress.Size = new System.Drawing.Size(139, 13);
            this.lbl_Progress.TabIndex = 8;
            this.lbl_Progress.Text = "Loaded spectrum # out of #";
            this.lbl_Progress.Visible = false;
            // 
            // cb_Traces
            // 
            this.cb_Traces.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Traces.FormattingEnabled = true;
            this.cb_Traces.Location = new System.Drawing.Point(52, 154);
            this.cb_Traces.Name = "cb_Traces";
            this.cb_Traces.Size = new System.Drawing.Size(115, 21);
            this.cb_Traces.TabIndex = 9;
            this.toolTip.SetToolTip(this.cb_Traces, "Select the trace to receive the loaded data");
            this.cb_Traces.SelectedIndexChanged += new System.EventHandler(this.cb_Traces_SelectedIndexChanged);
            // 
            // Btn_Pause
            // 
            this.Btn_Pause.Image = ((System.Drawing.Image)(resources.GetObject("Btn_Pause.Image")));
            this.Btn_Pause.Location = new System.Drawing.Point(8, 302);
            this.Btn_Pause.Name = "Btn_Pause";
            this.Btn_Pause.Size = new System.Drawing.Size(49, 31);
            this.Btn_Pause.TabIndex = 9;
            this.Btn_Pause.Text = "button_Pause";
            this.Btn_Pause.UseVisualStyleBackColor = true;
            this.Btn_Pause.Visible = false;
            // 
            // playTimer
            // 
            this.playTimer.Tick += new System.EventHandler(this.playTimer_Tick);
            // 
            // checkBox_CalculateTraces
            // 
            this.checkBox_CalculateTraces.AutoSize = true;
            this.checkBox_CalculateTraces.Location = new System.Drawing.Point(52, 181);
            this.checkBox_CalculateTraces.Name = "checkBox_CalculateTraces";
            this.checkBox_CalculateTraces.Size = new System.Drawing.Size(150, 17);
            this.checkBox_CalculateTraces.TabIndex = 14;
            this.checkBox_CalculateTraces.Text = "Update Calculated Traces";
            this.toolTip.SetToolTip(this.checkBox_CalculateTraces, "Check to update traces calculated from this trace");
            this.checkBox_CalculateTraces.UseVisualStyleBackColor = true;
            // 
            // tb_prefixInput
            // 
            this.tb_prefixInput.Location = new System.Drawing.Point(52, 75);
            this.tb_prefixInput.Name = "tb_prefixInput";
            this.tb_prefixInput.Size = new System.Drawing.Size(115, 20);
            this.tb_prefixInput.TabIndex = 0;
            this.toolTip.SetToolTip(this.tb_prefixInput, "Enter Prefix to read files with a Prefix, or leave empty if files are missing Pre" +
        "fix");
            this.tb_prefixInput.Click += new System.EventHandler(this.tb_prefixInput_Click);
            // 
            // tb_suffixInput
            // 
            this.tb_suffixInput.Location = new System.Drawing.Point(52, 100);
            this.tb_suffixInput.Name = "tb_suffixInput";
            this.tb_suffixInput.Size = new System.Drawing.Size(115, 20);
            this.tb_suffixInput.TabIndex = 0;
            this.toolTip.SetToolTip(this.tb_suffixInput, "Enter Suffix to read files with a Suffix, or leave empty if files are missing Suf" +
        "fix");
            this.tb_suffixInput.Click += new System.EventHandler(this.tb_suffixInput_Click);
            // 
            // tb_pathInput
            // 
            this.tb_pathInput.Location = new System.Drawing.Point(52, 125);
            this.tb_pathInput.Name = "tb_pathInput";
            this.tb_pathInput.Size = new System.Drawing.Size(115, 20);
            this.tb_pathInput.TabIndex = 0;
            this.toolTip.SetToolTip(this.tb_pathInput, "Enter path to read files from, or leave empty to use directory explorer to choose" +
        ".");
            this.tb_pathInput.TextChanged += new System.EventHandler(this.tb_pathInput_TextChanged);
            // 
            // trackBar_Speed
            // 
            this.trackBar_Speed.LargeChange = 2;
            this.trackBar_Speed.Location = new System.Drawing.Point(114, 302);
            this.trackBar_Speed.Maximum = 5;
            this.trackBar_Speed.Name = "trackBar_Speed";
            this.trackBar_Speed.Size = new System.Drawing.Size(95, 45);
            this.trackBar_Speed.TabIndex = 15;
            this.trackBar_Speed.TickStyle = System.Windows.Forms.TickStyle.Both;
            this.toolTip.SetToolTip(this.trackBar_Speed, "Set Playback Speed");
            this.trackBar_Speed.Value = 3;
            this.trackBar_Speed.Scroll += new System.EventHandler(this.trackBar_Speed_Scroll);
            // 
            // label_prefix
            // 
            this.label_prefix.Location = new System.Drawing.Point(12, 80);
            this.label_prefix.Name = "label_prefix";
            this.label_prefix.Size = new System.Drawing.Size(70, 15);
            this.label_prefix.TabIndex = 0;
            this.label_prefix.Text = "Prefix:";
            // 
            // label_suffix
            // 
            this.label_suffix.Location = new System.Drawing.Point(12, 105);
            this.label_suffix.Name = "label_suffix";
            this.label_suffix.Size = new System.Drawing.Size(70, 15);
            this.label_suffix.TabIndex = 0;
            this.label_suffix.Text = "Suffix:";
            // 
            // label_path
            // 
            this.label_path.Location = new System.Drawing.Point(12, 130);
            this.label_path.Name = "label_path";
            this.label_path.Size = new System.Drawing.Size(70, 15);
            this.label_path.TabIndex = 0;
            this.label_path.Text = "Path:";
            // 
            // label_speed
            // 
            this.label_speed.AutoSize = true;
            this.label_speed.Location = new System.Drawing.Point(32, 315);
            this.label_speed.Name = "label_speed";
            this.label_speed.Size = new System.Drawing.Size(83, 13);
            this.label_speed.TabIndex = 16;
            this.label_speed.Text = "Playback speed";
            // 
            // chk_Loop
            // 
            this.chk_Loop.AutoSize = true;
            this.chk_Loop.Location = new System.Drawing.Point(52, 205);
            this.chk_Loop.Name = "chk_Loop";
            this.chk_Loop.Size = new System.Drawing.Size(113, 17);
            this.chk_Loop.TabIndex = 17;
            this.chk_Loop.Text = "Loop Continuously";
            this.toolTip.SetToolTip(this.chk_Loop, "Check this to start over when the last file has been loaded");
            this.chk_Loop.UseVisualStyleBackColor = true;
            // 
            // ReplayDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(221, 350);
            this.Controls.Add(this.chk_Loop);
            this.Controls.Add(this.label_speed);
            this.Controls.Add(this.trackBar_Speed);
            this.Controls.Add(this.checkBox_CalculateTraces);
            this.Controls.Add(this.Btn_Pause);
            this.Controls.Add(this.cb_Traces);
            this.Controls.Add(this.btn_playPause);
            this.Controls.Add(this.btn_Next);
            this.Controls.Add(this.btn_Previous);
            this.Controls.Add(this.lbl_Progress);
            this.Controls.Add(this.lbl_Filesfound);
            this.Controls.Add(this.btn_Stop);
            this.Controls.Add(this.btn_BrowseDirectory);
            this.Controls.Add(this.tb_prefixInput);
            this.Controls.Add(this.label_prefix);
            this.Controls.Add(this.tb_suffixInput);
            this.Controls.Add(this.label_suffix);
            this.Controls.Add(this.tb_pathInput);
            this.Controls.Add(this.label_path);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReplayDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Replay Autosaved Data";
            this.Load += new System.EventHandler(this.ReplayDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.trackBar_Speed)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btn_BrowseDirectory;
        private System.Windows.Forms.Button Btn_Pause;
        private System.Windows.Forms.Button btn_playPause;
        private System.Windows.Forms.Button btn_Next;
        private System.Windows.Forms.Button btn_Previous;
        private System.Windows.Forms.Button btn_Stop;
        private System.Windows.Forms.Label lbl_Filesfound;
        private System.Windows.Forms.Label lbl_Progress;
        private System.Windows.Forms.ComboBox cb_Traces;
        public RalleLin.ITraceCollection m_traces;
        public RalleLin.IUserInteractionInterface m_gui;
        private string initiallySelectedDirectory;
        private RalleLin.FileIO.IAutoFileLoader fileLoader;
        private uint totalFileNum;
        private System.Windows.Forms.CheckBox checkBox_CalculateTraces;
        private bool isPaused;
        private System.Windows.Forms.Timer playTimer;
        private System.Windows.Forms.TrackBar trackBar_Speed;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.FolderBrowserDialog m_folderBrowserDlg;
        private System.Windows.Forms.TextBox tb_prefixInput;
        private System.Windows.Forms.Label label_prefix;
        private System.Windows.Forms.TextBox tb_suffixInput;
        private System.Windows.Forms.Label label_suffix;
        private System.Windows.Forms.TextBox tb_pathInput;
        private System.Windows.Forms.Label label_path;
        private System.Windows.Forms.Label label_speed;
        private System.Windows.Forms.CheckBox chk_Loop;
    }
}
