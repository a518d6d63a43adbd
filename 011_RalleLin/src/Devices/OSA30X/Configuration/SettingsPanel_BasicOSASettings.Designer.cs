namespace RalleLin.Devices.OSA30X.Configuration
{
	partial class SettingsPanel_BasicOSASettings
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.gbResolution_SpectrumPage = new System.Windows.Forms.GroupBox();
			this.tb_Resolution = new System.Windows.Forms.TrackBar();
			this.lblLowRes = new System.Windows.Forms.Label();
			this.lblLowUpdate = new System.Windows.Forms.Label();
			this.lblHighRes = new System.Windows.Forms.Label();
			this.lblHighUpdate = new System.Windows.Forms.Label();
			this.gbSourceType_SpectrumPage = new System.Windows.Forms.GroupBox();
			this.combo_SourceType = new System.Windows.Forms.ComboBox();
			this.label_43 = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.gbResolution_SpectrumPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tb_Resolution)).BeginInit();
			this.gbSourceType_SpectrumPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbResolution_SpectrumPage
			// 
			this.gbResolution_SpectrumPage.Controls.Add(this.tb_Resolution);
			this.gbResolution_SpectrumPage.Controls.Add(this.lblLowRes);
			this.gbResolution_SpectrumPage.Controls.Add(this.lblLowUpdate);
			this.gbResolution_SpectrumPage.Controls.Add(this.lblHighRes);
			this.gbResolution_SpectrumPage.Controls.Add(this.lblHighUpdate);
			this.gbResolution_SpectrumPage.Location = new System.Drawing.Point(29, 146);
			this.gbResolution_SpectrumPage.Name = "gbResolution_SpectrumPage";
			this.gbResolution_SpectrumPage.Size = new System.Drawing.Size(399, 110);
			this.gbResolution_SpectrumPage.TabIndex = 9;
			this.gbResolution_SpectrumPage.TabStop = false;
			this.gbResolution_SpectrumPage.Text = Resources.OSA200_BasicConfiguration_ResolutionVsUpdateFrequency;
			// 
			// tb_Resolution
			// 
			this.tb_Resolution.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.tb_Resolution.LargeChange = 1;
			this.tb_Resolution.Location = new System.Drawing.Point(72, 19);
			this.tb_Resolution.Maximum = 1;
			this.tb_Resolution.Name = "tb_Resolution";
			this.tb_Resolution.Size = new System.Drawing.Size(220, 45);
			this.tb_Resolution.TabIndex = 2;
			this.tb_Resolution.TickStyle = System.Windows.Forms.TickStyle.None;
			this.tb_Resolution.Value = 1;
			// 
			// lblLowRes
			// 
			this.lblLowRes.AutoSize = true;
			this.lblLowRes.Location = new System.Drawing.Point(36, 67);
			this.lblLowRes.Name = "lblLowRes";
			this.lblLowRes.Size = new System.Drawing.Size(122, 13);
			this.lblLowRes.TabIndex = 4;
			this.lblLowRes.Text = Resources.OSA200_BasicConfiguration_LowResolution;
			// 
			// lblLowUpdate
			// 
			this.lblLowUpdate.AutoSize = true;
			this.lblLowUpdate.Location = new System.Drawing.Point(234, 84);
			this.lblLowUpdate.Name = "lblLowUpdate";
			this.lblLowUpdate.Size = new System.Drawing.Size(118, 13);
			this.lblLowUpdate.TabIndex = 7;
			this.lblLowUpdate.Text = Resources.OSA200_BasicConfiguration_LowUpdateFrequency;
			// 
			// lblHighRes
			// 
			this.lblHighRes.AutoSize = true;
			this.lblHighRes.Location = new System.Drawing.Point(234, 67);
			this.lblHighRes.Name = "lblHighRes";
			this.lblHighRes.Size = new System.Drawing.Size(124, 13);
			this.lblHighRes.TabIndex = 5;
			this.lblHighRes.Text = Resources.OSA200_BasicConfiguration_HighResolution;
			// 
			// lblHighUpdate
			// 
			this.lblHighUpdate.AutoSize = true;
			this.lblHighUpdate.Location = new System.Drawing.Point(36, 84);
			this.lblHighUpdate.Name = "lblHighUpdate";
			this.lblHighUpdate.Size = new System.Drawing.Size(120, 13);
			this.lblHighUpdate.TabIndex = 6;
			this.lblHighUpdate.Text = Resources.OSA200_BasicConfiguration_HighUpdateFrequency;
			// 
			// gbSourceType_SpectrumPage
			// 
			this.gbSourceType_SpectrumPage.Controls.Add(this.combo_SourceType);
			this.gbSourceType_SpectrumPage.Location = new System.Drawing.Point(29, 77);
			this.gbSourceType_SpectrumPage.Name = "gbSourceType_SpectrumPage";
			this.gbSourceType_SpectrumPage.Size = new System.Drawing.Size(399, 59);
			this.gbSourceType_SpectrumPage.TabIndex = 8;
			this.gbSourceType_SpectrumPage.TabStop = false;
			this.gbSourceType_SpectrumPage.Text = Resources.OSA200_BasicConfiguration_UseSettingsFor;
			// 
			// combo_SourceType
			// 
			this.combo_SourceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.combo_SourceType.FormattingEnabled = true;
			this.combo_SourceType.Items.AddRange(new object[] {
			"Unknown source/Custom settings",
			"Narrowband Source",
			"Broadband Source"});
			this.combo_SourceType.Location = new System.Drawing.Point(72, 19);
			this.combo_SourceType.Name = "combo_SourceType";
			this.combo_SourceType.Size = new System.Drawing.Size(208, 21);
			this.combo_SourceType.TabIndex = 1;
			// 
			// label_43
			// 
			this.label_43.AutoSize = true;
			this.label_43.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_43.Location = new System.Drawing.Point(50, 50);
			this.label_43.Name = "label_43";
			this.label_43.Size = new System.Drawing.Size(164, 130);
			this.label_43.TabIndex = 25;
			this.label_43.Text = "Work with";
			// 
			// toolTip
			// 
			this.toolTip.AutomaticDelay = 100;
			// 
			// SettingsPanel_BasicOSASettings
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gbResolution_SpectrumPage);
			this.Controls.Add(this.gbSourceType_SpectrumPage);
			this.Name = "SettingsPanel_BasicOSASettings";
			this.Size = new System.Drawing.Size(507, 283);
			this.gbResolution_SpectrumPage.ResumeLayout(false);
			this.gbResolution_SpectrumPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.tb_Resolution)).EndInit();
			this.gbSourceType_SpectrumPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.GroupBox gbResolution_SpectrumPage;
		private System.Windows.Forms.GroupBox gbSourceType_SpectrumPage;
		private System.Windows.Forms.Label label_43;
		private System.Windows.Forms.TrackBar tb_Resolution;
		private System.Windows.Forms.Label lblLowUpdate;
		private System.Windows.Forms.Label lblHighUpdate;
		private System.Windows.Forms.Label lblHighRes;
		private System.Windows.Forms.Label lblLowRes;
		private System.Windows.Forms.ComboBox combo_SourceType;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
