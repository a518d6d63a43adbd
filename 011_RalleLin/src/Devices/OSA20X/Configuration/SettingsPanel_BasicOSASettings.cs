/*
 * A user control with a drop-down for the source type and a track bar for the resolution step.
 * Callers fill both through the two Setup methods, then read or write the chosen positions as
 * plain indices through the Selected...Value properties. An index outside the filled range is
 * rejected by the ComboBox or TrackBar setter, so callers must pass one that fits the supplied
 * list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RalleLin.Devices.OSA20X.Configuration
{
	public class SettingsPanel_BasicOSASettings : UserControl, Devices.Configuration.IBasicOSASettingsSetupPanel
	{
		public Devices.Configuration.ISettingsPanelController Controller;

		private GroupBox gbResolution_SpectrumPage;
		private GroupBox gbSourceType_SpectrumPage;
		private Label label_43;
		private TrackBar tb_Resolution;
		private Label label_48;
		private Label label_47;
		private Label label_46;
		private Label label_45;
		private ComboBox combo_SourceType;
		private ToolTip toolTip;

		private IContainer components;

		#region "Constructors"
		public SettingsPanel_BasicOSASettings()
		{
			InitializeComponent();
		}
		#endregion

		#region "IBasicOSASettingsSetupPanel"
		public void SetupSourceTypeSelector(string[] availableTypes, int selectedType)
		{
			// Clearing first replaces the three items the designer preloads, so only the caller's
			// list remains.
			combo_SourceType.Items.Clear();
			combo_SourceType.Items.AddRange(availableTypes);
			combo_SourceType.SelectedIndex = selectedType;
		}
		public int SelectedSourceTypeValue
		{
			get { return combo_SourceType.SelectedIndex; }
			set { combo_SourceType.SelectedIndex = value; }
		}

		public void SetupResolutionSelector(string[] availableTypes, int selectedType)
		{
			tb_Resolution.Minimum = 0;
			// Only the count of entries is used: the track bar gets one position per entry, so
			// three entries give positions 0, 1 and 2. The strings themselves are not shown.
			tb_Resolution.Maximum = availableTypes.Length-1;
			tb_Resolution.Value = selectedType;
		}
		public int SelectedResolutionValue
		{
			get { return tb_Resolution.Value; }
			set { tb_Resolution.Value = value; }
		}
		#endregion

		#region "Component Designer generated code"

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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
			this.components = new System.ComponentModel.Container();
			this.gbResolution_SpectrumPage = new System.Windows.Forms.GroupBox();
			this.tb_Resolution = new System.Windows.Forms.TrackBar();
			this.label_45 = new System.Windows.Forms.Label();
			this.label_48 = new System.Windows.Forms.Label();
			this.label_46 = new System.Windows.Forms.Label();
			this.label_47 = new System.Windows.Forms.Label();
			this.gbSourceType_SpectrumPage = new System.Windows.Forms.GroupBox();
			this.label_43 = new System.Windows.Forms.Label();
			this.combo_SourceType = new System.Windows.Forms.ComboBox();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.gbResolution_SpectrumPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tb_Resolution)).BeginInit();
			this.gbSourceType_SpectrumPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbResolution_SpectrumPage
			// 
			this.gbResolution_SpectrumPage.Controls.Add(this.tb_Resolution);
			this.gbResolution_SpectrumPage.Controls.Add(this.label_45);
			this.gbResolution_SpectrumPage.Controls.Add(this.label_48);
			this.gbResolution_SpectrumPage.Controls.Add(this.label_46);
			this.gbResolution_SpectrumPage.Controls.Add(this.label_47);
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
			// label_45
			// 
			this.label_45.AutoSize = true;
			this.label_45.Location = new System.Drawing.Point(36, 67);
			this.label_45.Name = "label_45";
			this.label_45.Size = new System.Drawing.Size(115, 13);
			this.label_45.TabIndex = 4;
			this.label_45.Text = Resources.OSA200_BasicConfiguration_LowResolution;
			// 
			// label_48
			// 
			this.label_48.AutoSize = true;
			this.label_48.Location = new System.Drawing.Point(234, 84);
			this.label_48.Name = "label_48";
			this.label_48.Size = new System.Drawing.Size(113, 13);
			this.label_48.TabIndex = 7;
			this.label_48.Text = Resources.OSA200_BasicConfiguration_LowUpdateFrequency;
			// 
			// label_46
			// 
			this.label_46.AutoSize = true;
			this.label_46.Location = new System.Drawing.Point(234, 67);
			this.label_46.Name = "label_46";
			this.label_46.Size = new System.Drawing.Size(117, 13);
			this.label_46.TabIndex = 5;
			this.label_46.Text = Resources.OSA200_BasicConfiguration_HighResolution;
			// 
			// label_47
			// 
			this.label_47.AutoSize = true;
			this.label_47.Location = new System.Drawing.Point(36, 84);
			this.label_47.Name = "label_47";
			this.label_47.Size = new System.Drawing.Size(115, 13);
			this.label_47.TabIndex = 6;
			this.label_47.Text = Resources.OSA200_BasicConfiguration_HighUpdateFrequency;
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
			// label_43
			// 
			this.label_43.AutoSize = true;
			this.label_43.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label_43.Location = new System.Drawing.Point(153, 19);
			this.label_43.Name = "label_43";
			this.label_43.Size = new System.Drawing.Size(64, 13);
			this.label_43.TabIndex = 25;
			this.label_43.Text = Resources.OSA200_BasicConfiguration_WorkWith;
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
			this.combo_SourceType.Size = new System.Drawing.Size(168, 21);
			this.combo_SourceType.TabIndex = 1;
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
	}
}
