/*
 * A panel for interferogram processing options: apodization choice, an optional symmetric cut of
 * the interferogram at ±max OPD, and a smoothing type with two parameters. SetupPossibleCropRange
 * sets the OPD limits and stores the spectral unit and wavelength bounds that every later
 * resolution text uses. Changes to the cut checkbox or the OPD spinner recompute three labels from
 * the current state: min OPD, resolution and an explanatory note.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleLin.UserInterface;

namespace RalleLin.Devices.OSA20X.Configuration
{
	public class SettingsPanel_InterferogramProcessing : UserControl, Devices.Configuration.IOSAInterferogramProcessingSetupPanel
	{
		public Devices.Configuration.ISettingsPanelController Controller;

		private Label label52;
		private NumericUpDown nudMaxOPD;
		private Label lbl_MinOPD_result;
		private CheckBox cbCutInterferogram;
		private Label lbl_MaxOPD_unit;
		private Label lbl_MaxOPD;
		private Label lbl_MinOPD;
		private Label lbl_IParam2;
		private Label lbl_IParam1;
		private NumericUpDown nudISmoothParam2;
		private ComboBox cbISmoothType;
		private NumericUpDown nudISmoothParam1;
		private ComboBox cbApodization;
		private Label label31;
		private Label label11;

		/// <summary>
		/// Stored by SetupPossibleCropRange and passed on each time the resolution label is
		/// rebuilt.
		/// </summary>
		private Unit _spectralUnit;
		private double _minWavelength, _maxWavelength;

		private IContainer components;
		private Label lbl_resolution;
		private Label lbl_resolution_result;
		private Label lbl_CutIgram_info;

		#region "Constructors"
		public SettingsPanel_InterferogramProcessing()
		{
			InitializeComponent();
		}
		#endregion

		#region "IOSAInterferogramProcessingSetupPanel"
		public void SetupApodization(string[] availableTypes, int initialValue)
		{
			cbApodization.Items.Clear();
			cbApodization.Items.AddRange(availableTypes);
			cbApodization.SelectedIndex = initialValue;
		}
		public int SelectedApodizationType
		{
			get { return cbApodization.SelectedIndex; }
			set { cbApodization.SelectedIndex = value; }
		}

		public void SetupPossibleCropRange(XAxisRange currentCropRange, XAxisRange fullMeasurableXAxisRange, Unit spectralUnit, double minWavelength, double maxWavelength)
		{
			_spectralUnit = spectralUnit;
			_minWavelength = minWavelength;
			_maxWavelength = maxWavelength;

			// The spinner runs from 0.1 cm to the top of the full measurable range.
			nudMaxOPD.Minimum = (decimal)0.1;
			nudMaxOPD.Maximum = (decimal)fullMeasurableXAxisRange.High;

			lbl_MinOPD_result.Text = FormatMinOPD(nudMaxOPD.Maximum);
			
			WinFormUtil.SetValueOfNud(nudMaxOPD, (decimal)currentCropRange.High);
			// Called directly because ValueChanged does not fire when the value is unchanged, and
			// the labels still need their first text.
			nudMaxOPD_ValueChanged(nudMaxOPD, EventArgs.Empty);
		}

		public XAxisRange InterferogramCutRange
		{
			get
			{
				// The range is symmetric about zero in centimeters: a spinner value of 2.5 gives
				// -2.5 to +2.5.
				double minOPD_cm = -(double) nudMaxOPD.Value;
				double maxOPD_cm = (double) nudMaxOPD.Value;
				return new XAxisRange(maxOPD_cm, minOPD_cm, new Centimeter());
			}
		}

		public bool EnableCuttingTheInterferogram
		{
			get { return cbCutInterferogram.Checked; }
			set { cbCutInterferogram.Checked = value; }
		}

		public SmoothType InterferogramSmooth
		{
			get
			{
				// The spinner values are truncated to int when the SmoothType is built.
				return new SmoothType(cbISmoothType.SelectedIndex, (int)nudISmoothParam1.Value, (int)nudISmoothParam2.Value);
			}
			set
			{
				cbISmoothType.SelectedIndex = value.Value;
				WinFormUtil.SetValueOfNud(nudISmoothParam1, value.Parameter(0));
				WinFormUtil.SetValueOfNud(nudISmoothParam2, value.Parameter(1));
			}
		}
		#endregion

		#region GUI_eventhandlers

		private void cbCutInterferogram_CheckedChanged(object sender, EventArgs e)
		{
			// The resolution depends on whether cutting is on, so both labels are refreshed along
			// with the spinner's enabled state.
			nudMaxOPD.Enabled = cbCutInterferogram.Checked;
			lbl_resolution_result.Text = GetResolutionText();
			lbl_CutIgram_info.Text = GetResolutionInformativeText();
		}

		
		private void cbISmoothType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// With nothing selected (-1) or None, the parameter controls are disabled and keep
			// their previous limits.
			if (cbISmoothType.SelectedIndex == -1 || cbISmoothType.SelectedIndex == (int)SmoothType.None)
			{
				nudISmoothParam1.Enabled = false;
				nudISmoothParam2.Enabled = false;
				lbl_IParam1.Enabled = false;
				lbl_IParam2.Enabled = false;
				return;
			}

			nudISmoothParam1.Enabled = true;
			nudISmoothParam2.Enabled = true;
			lbl_IParam1.Enabled = true;
			lbl_IParam2.Enabled = true;

			// A throwaway SmoothType with zero parameters, used only to look up each parameter's
			// description, limits, step and default.
			SmoothType currentSelection = new SmoothType(cbISmoothType.SelectedIndex, 0, 0);

			lbl_IParam1.Text = currentSelection.GetParameterDescription(0);
			lbl_IParam2.Text = currentSelection.GetParameterDescription(1);

			nudISmoothParam1.Minimum = (decimal)currentSelection.GetParameterMinimumValue(0);
			nudISmoothParam1.Increment = (decimal)currentSelection.GetParameterValueIncrement(0);
			nudISmoothParam1.Maximum = (decimal)currentSelection.GetParameterMaximumValue(0);
			// The default is assigned after the new limits, because NumericUpDown rejects a Value
			// outside Minimum..Maximum.
			nudISmoothParam1.Value = (decimal)currentSelection.GetParameterDefaultValue(0);

			nudISmoothParam2.Minimum = (decimal)currentSelection.GetParameterMinimumValue(1);
			nudISmoothParam2.Increment = (decimal)currentSelection.GetParameterValueIncrement(1);
			nudISmoothParam2.Maximum = (decimal)currentSelection.GetParameterMaximumValue(1);
			nudISmoothParam2.Value = (decimal)currentSelection.GetParameterDefaultValue(1);
		}

		private void nudMaxOPD_ValueChanged(object sender, EventArgs e)
		{
			lbl_MinOPD_result.Text = FormatMinOPD(nudMaxOPD.Value);
			lbl_resolution_result.Text = GetResolutionText();
			lbl_CutIgram_info.Text = GetResolutionInformativeText();
		}
		#endregion

		#region "Formatting"
		/// <summary>
		/// Shows the mirrored lower bound with three decimals: 2.5 gives "-2.500 cm".
		/// </summary>
		private string FormatMinOPD(decimal maxOPD_cm)
		{
			string minOPDText = (-maxOPD_cm).ToString("0.000") + " cm";
			return minOPDText;
		}
		private string GetResolutionText()
		{
			double maxAbsoluteOPD;
			if (cbCutInterferogram.Checked)
			{
				maxAbsoluteOPD = (double)nudMaxOPD.Value;
			}
			else
			{
				double hiResThreshold = 4.0;
				maxAbsoluteOPD = hiResThreshold;
			}
			// Resolution is 1/(2·OPD) in reciprocal centimeters. A cut at 2.5 cm gives 0.2, and
			// the uncut case assumes 4.0 cm, giving 0.125.
			double resolutionValue = 1.0 / (2.0 * maxAbsoluteOPD);

			// The 0.0 instance is only a vehicle for FormatResolution, which receives the unit and
			// wavelength bounds stored at setup.
			SpectralResolution res = new SpectralResolution(0.0);
			return res.FormatResolution(resolutionValue, _spectralUnit, _minWavelength, _maxWavelength);
		}

		private string GetResolutionInformativeText()
		{
			double lowResThreshold = 1.0;
			double hiResThreshold = 4.0;

			string maximumOPDValueText = nudMaxOPD.Value.ToString("0.000");

			// Unchecked gives the fixed 4.000 cm note. When checked, a value up to 1.0 is valid
			// for all settings, a value up to 4.0 names the chosen OPD (2.5 gives "+2.500 cm"),
			// and anything above gives an empty note.
			if (!cbCutInterferogram.Checked)
				return "Resolution valid for High Resolution setting which is when +" + hiResThreshold.ToString("0.000") + " cm OPD is available.";
			if ((double)(nudMaxOPD.Value) <= lowResThreshold)
				return "Resolution valid for all Resolution settings";
			if ((double)(nudMaxOPD.Value) <= hiResThreshold)
				return "Resolution valid for High Resolution setting which is when +" + maximumOPDValueText + " cm OPD is available.";
			return "";
		}
		#endregion

		#region Component Designer generated code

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
			this.label52 = new System.Windows.Forms.Label();
			this.cbCutInterferogram = new System.Windows.Forms.CheckBox();
			this.lbl_MaxOPD_unit = new System.Windows.Forms.Label();
			this.lbl_MaxOPD = new System.Windows.Forms.Label();
			this.lbl_MinOPD = new System.Windows.Forms.Label();
			this.nudMaxOPD = new System.Windows.Forms.NumericUpDown();
			this.lbl_MinOPD_result = new System.Windows.Forms.Label();
			this.lbl_IParam2 = new System.Windows.Forms.Label();
			this.lbl_IParam1 = new System.Windows.Forms.Label();
			this.nudISmoothParam2 = new System.Windows.Forms.NumericUpDown();
			this.cbISmoothType = new System.Windows.Forms.ComboBox();
			this.nudISmoothParam1 = new System.Windows.Forms.NumericUpDown();
			this.label31 = new System.Windows.Forms.Label();
			this.cbApodization = new System.Windows.Forms.ComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.lbl_resolution = new System.Windows.Forms.Label();
			this.lbl_resolution_result = new System.Windows.Forms.Label();
			this.lbl_CutIgram_info = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.nudMaxOPD)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam1)).BeginInit();
			this.SuspendLayout();
			// 
			// label52
			// 
			this.label52.AutoSize = true;
			this.label52.Location = new System.Drawing.Point(187, 95);
			this.label52.Name = "label52";
			this.label52.Size = new System.Drawing.Size(134, 13);
			this.label52.TabIndex = 40;
			this.label52.Text = "Desired Double-sided OPD";
			// 
			// cbCutInterferogram
			// 
			this.cbCutInterferogram.AutoSize = true;
			this.cbCutInterferogram.Location = new System.Drawing.Point(43, 91);
			this.cbCutInterferogram.Name = "cbCutInterferogram";
			this.cbCutInterferogram.Size = new System.Drawing.Size(106, 17);
			this.cbCutInterferogram.TabIndex = 38;
			this.cbCutInterferogram.Text = Resources.OSA200_Configuration_CutInterferogram;
			this.cbCutInterferogram.UseVisualStyleBackColor = true;
			this.cbCutInterferogram.CheckedChanged += new System.EventHandler(this.cbCutInterferogram_CheckedChanged);
			// 
			// lbl_MaxOPD_unit
			// 
			this.lbl_MaxOPD_unit.AutoSize = true;
			this.lbl_MaxOPD_unit.Location = new System.Drawing.Point(349, 150);
			this.lbl_MaxOPD_unit.Name = "lbl_MaxOPD_unit";
			this.lbl_MaxOPD_unit.Size = new System.Drawing.Size(21, 13);
			this.lbl_MaxOPD_unit.TabIndex = 37;
			this.lbl_MaxOPD_unit.Text = "cm";
			// 
			// lbl_MaxOPD
			// 
			this.lbl_MaxOPD.AutoSize = true;
			this.lbl_MaxOPD.Location = new System.Drawing.Point(197, 150);
			this.lbl_MaxOPD.Name = "lbl_MaxOPD";
			this.lbl_MaxOPD.Size = new System.Drawing.Size(53, 13);
			this.lbl_MaxOPD.TabIndex = 34;
			this.lbl_MaxOPD.Text = "Max OPD";
			// 
			// lbl_MinOPD
			// 
			this.lbl_MinOPD.AutoSize = true;
			this.lbl_MinOPD.Location = new System.Drawing.Point(197, 124);
			this.lbl_MinOPD.Name = "lbl_MinOPD";
			this.lbl_MinOPD.Size = new System.Drawing.Size(50, 13);
			this.lbl_MinOPD.TabIndex = 33;
			this.lbl_MinOPD.Text = "Min OPD";
			// 
			// nudMaxOPD
			// 
			this.nudMaxOPD.DecimalPlaces = 3;
			this.nudMaxOPD.Enabled = false;
			this.nudMaxOPD.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
			this.nudMaxOPD.Location = new System.Drawing.Point(264, 146);
			this.nudMaxOPD.Name = "nudMaxOPD";
			this.nudMaxOPD.Size = new System.Drawing.Size(79, 20);
			this.nudMaxOPD.TabIndex = 32;
			this.nudMaxOPD.ValueChanged += new System.EventHandler(this.nudMaxOPD_ValueChanged);
			// 
			// lbl_MinOPD_result
			// 
			this.lbl_MinOPD_result.Location = new System.Drawing.Point(264, 120);
			this.lbl_MinOPD_result.Name = "lbl_MinOPD_result";
			this.lbl_MinOPD_result.Size = new System.Drawing.Size(79, 20);
			this.lbl_MinOPD_result.TabIndex = 31;
			this.lbl_MinOPD_result.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbl_IParam2
			// 
			this.lbl_IParam2.AutoSize = true;
			this.lbl_IParam2.Location = new System.Drawing.Point(187, 336);
			this.lbl_IParam2.Name = "lbl_IParam2";
			this.lbl_IParam2.Size = new System.Drawing.Size(0, 13);
			this.lbl_IParam2.TabIndex = 30;
			this.lbl_IParam2.Visible = false;
			// 
			// lbl_IParam1
			// 
			this.lbl_IParam1.AutoSize = true;
			this.lbl_IParam1.Location = new System.Drawing.Point(187, 306);
			this.lbl_IParam1.Name = "lbl_IParam1";
			this.lbl_IParam1.Size = new System.Drawing.Size(0, 13);
			this.lbl_IParam1.TabIndex = 29;
			this.lbl_IParam1.Visible = false;
			// 
			// nudISmoothParam2
			// 
			this.nudISmoothParam2.Enabled = false;
			this.nudISmoothParam2.Location = new System.Drawing.Point(317, 332);
			this.nudISmoothParam2.Name = "nudISmoothParam2";
			this.nudISmoothParam2.Size = new System.Drawing.Size(79, 20);
			this.nudISmoothParam2.TabIndex = 28;
			this.nudISmoothParam2.Visible = false;
			// 
			// cbISmoothType
			// 
			this.cbISmoothType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbISmoothType.Enabled = false;
			this.cbISmoothType.FormattingEnabled = true;
			this.cbISmoothType.Items.AddRange(new object[] {
            "None",
            "Binomial",
            "Savitsky-Golay",
            "Fourier",
            "Moving Average",
            "Gaussian"});
			this.cbISmoothType.Location = new System.Drawing.Point(190, 275);
			this.cbISmoothType.Name = "cbISmoothType";
			this.cbISmoothType.Size = new System.Drawing.Size(143, 21);
			this.cbISmoothType.TabIndex = 27;
			this.cbISmoothType.Visible = false;
			// 
			// nudISmoothParam1
			// 
			this.nudISmoothParam1.Enabled = false;
			this.nudISmoothParam1.Location = new System.Drawing.Point(317, 302);
			this.nudISmoothParam1.Name = "nudISmoothParam1";
			this.nudISmoothParam1.Size = new System.Drawing.Size(79, 20);
			this.nudISmoothParam1.TabIndex = 26;
			this.nudISmoothParam1.Visible = false;
			// 
			// label31
			// 
			this.label31.AutoSize = true;
			this.label31.Location = new System.Drawing.Point(45, 279);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(122, 13);
			this.label31.TabIndex = 25;
			this.label31.Text = "Interferogram Smoothing";
			this.label31.Visible = false;
			// 
			// cbApodization
			// 
			this.cbApodization.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbApodization.FormattingEnabled = true;
			this.cbApodization.Location = new System.Drawing.Point(187, 33);
			this.cbApodization.Name = "cbApodization";
			this.cbApodization.Size = new System.Drawing.Size(143, 21);
			this.cbApodization.TabIndex = 6;
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(45, 37);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(62, 13);
			this.label11.TabIndex = 5;
			this.label11.Text = "Apodization";
			// 
			// lbl_resolution
			// 
			this.lbl_resolution.AutoSize = true;
			this.lbl_resolution.Location = new System.Drawing.Point(197, 181);
			this.lbl_resolution.Name = "lbl_resolution";
			this.lbl_resolution.Size = new System.Drawing.Size(57, 13);
			this.lbl_resolution.TabIndex = 43;
			this.lbl_resolution.Text = "Resolution";
			// 
			// lbl_resolution_result
			// 
			this.lbl_resolution_result.Location = new System.Drawing.Point(264, 177);
			this.lbl_resolution_result.Name = "lbl_resolution_result";
			this.lbl_resolution_result.Size = new System.Drawing.Size(144, 20);
			this.lbl_resolution_result.TabIndex = 42;
			this.lbl_resolution_result.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lbl_CutIgram_info
			// 
			this.lbl_CutIgram_info.Location = new System.Drawing.Point(197, 209);
			this.lbl_CutIgram_info.Name = "lbl_CutIgram_info";
			this.lbl_CutIgram_info.Size = new System.Drawing.Size(291, 40);
			this.lbl_CutIgram_info.TabIndex = 44;
			// 
			// SettingsPanel_InterferogramProcessing
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.lbl_CutIgram_info);
			this.Controls.Add(this.lbl_resolution);
			this.Controls.Add(this.lbl_resolution_result);
			this.Controls.Add(this.label52);
			this.Controls.Add(this.cbCutInterferogram);
			this.Controls.Add(this.lbl_MaxOPD_unit);
			this.Controls.Add(this.lbl_MaxOPD);
			this.Controls.Add(this.lbl_MinOPD);
			this.Controls.Add(this.nudMaxOPD);
			this.Controls.Add(this.lbl_MinOPD_result);
			this.Controls.Add(this.lbl_IParam2);
			this.Controls.Add(this.lbl_IParam1);
			this.Controls.Add(this.nudISmoothParam2);
			this.Controls.Add(this.cbISmoothType);
			this.Controls.Add(this.nudISmoothParam1);
			this.Controls.Add(this.label31);
			this.Controls.Add(this.cbApodization);
			this.Controls.Add(this.label11);
			this.Name = "SettingsPanel_InterferogramProcessing";
			this.Size = new System.Drawing.Size(507, 384);
			((System.ComponentModel.ISupportInitialize)(this.nudMaxOPD)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nudISmoothParam1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
