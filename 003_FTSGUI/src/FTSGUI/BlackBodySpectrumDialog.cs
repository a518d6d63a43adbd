/*
 * Collects the settings for a calculated blackbody spectrum: temperature, x-axis range, output
 * trace and scale-to trace. The caller sets the public fields (temperature limits and start value,
 * trace names, unit text, default range) before showing the form. Load copies those fields into
 * the controls, and OK writes the user's choices back into the same fields and closes with
 * DialogResult.OK. The output-trace list is filled separately through SetupSelector. The scale
 * choice is read afterwards through SelectedScaleTraceIndex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using FTSCalibrationAssistant;
using FTSUserInterface.Dialogs;

namespace FTSGUI
{
    internal class BlackBodySpectrumDialog : Form, IDialogWithOutputTraceSelection
    {
        #region Fields

        /// <summary>
        /// Read in Load as the starting value and overwritten on OK. It must lie between
        /// Minimum_Temperature_K and Maximum_Temperature_K, or setting nud_Temperature.Value in
        /// Load throws ArgumentOutOfRangeException.
        /// </summary>
        public double Temperature_K;
        public XAxisOptionForCalculation XAxisOption;
        /// <summary>
        /// Position in m_tracesWithXAxisData. It is written only when OK is pressed in trace mode.
        /// </summary>
        public uint SelectedXAxisTraceIndex;
        /// <summary>
        /// The custom-range fields are written only in Custom mode; trace mode leaves their earlier
        /// values in place.
        /// </summary>
        public double SelectedXAxis_Min;
        public double SelectedXAxis_Max;
        public uint SelectedXAxis_Length;
        public double Minimum_Temperature_K;
        public double Maximum_Temperature_K;

        /// <summary>
        /// Null or empty disables the "Same as" option, forces Custom mode and leaves the scale
        /// list empty.
        /// </summary>
        public string[] m_tracesWithXAxisData;

        public string m_xAxisUnitText;
        /// <summary>
        /// Both defaults must be zero or more, because Load sets the range boxes' Minimum to zero
        /// before assigning them.
        /// </summary>
        public double m_default_xMin;
        public double m_default_xMax;

        private Panel panel_Temperature;
        private Label label_SaveTo;
        private Panel panel2;
        private Label label1;
        private ComboBox combo_ScaleToTrace;
        private Label label2;
        private ToolTip toolTip;
        private ComboBox combo_OutputTrace;
        private Button btn_Cancel;
        private Button btn_Ok;
        private NumericUpDown nud_Temperature;
        private Label lbl_Kelvin;
        private RadioButton rb_Evenly;
        private RadioButton rb_SameAsTrace;
        private NumericUpDown nud_XMin;
        private NumericUpDown nud_XMax;
        private Label lbl_XAxisUnit;
        private Label lbl_and;
        private ComboBox combo_TraceList;
        private System.ComponentModel.Container components;

        #endregion Fields 

        #region Constructors

        public BlackBodySpectrumDialog()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods

        // Public Methods

        public virtual void SetupSelector(string[] traceItems, int initiallySelectedTraceItem)
        {
            combo_OutputTrace.Items.Clear();
            combo_OutputTrace.Items.AddRange(traceItems);
            // The index must be -1 or within traceItems, or the ComboBox throws.
            combo_OutputTrace.SelectedIndex = initiallySelectedTraceItem;
        }

        public virtual int SelectedTraceItem
        {
            get
            {
                int ret = combo_OutputTrace.SelectedIndex;
                GC.KeepAlive(this);
                return ret;
            }
            set
            {
                combo_OutputTrace.SelectedIndex = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Renaming is not supported, so the name members below are fixed values or do nothing.
        /// </summary>
        public virtual bool UserCanEditName
        {
            get
            {
                return false;
            }
        }

        public virtual void SetUpNameSelector(string[] names, int selectedNameItem)
        {
        }

        public virtual int SelectedNameItem
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public virtual string SelectedName
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Load appends "Don't scale" as the last item, which maps to -1. With 3 traces, index 3
        /// gives -1 and index 1 gives 1. With no traces the list is empty: SelectedIndex is -1 and
        /// Count - 1 is -1, so the result is also -1.
        /// </summary>
        public int SelectedScaleTraceIndex
        {
            get
            {
                var ret = combo_ScaleToTrace.SelectedIndex;
                if (ret == combo_ScaleToTrace.Items.Count - 1) // Last index - "Don't scale"
                {
                    GC.KeepAlive(this);
                    return -1;
                }
                return ret;
            }
        }

        /// <summary>
        /// The finally block lets the base form dispose even if releasing components (which owns
        /// the tooltip) throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    DisposeComponents();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// Designer layout. OK has no DialogResult of its own, so btn_Ok_Click sets it. Both
        /// Activated and Enter are wired to the same focus handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlackBodySpectrumDialog));
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btn_Ok = new System.Windows.Forms.Button();
            this.nud_Temperature = new System.Windows.Forms.NumericUpDown();
            this.lbl_Kelvin = new System.Windows.Forms.Label();
            this.rb_Evenly = new System.Windows.Forms.RadioButton();
            this.rb_SameAsTrace = new System.Windows.Forms.RadioButton();
            this.nud_XMin = new System.Windows.Forms.NumericUpDown();
            this.nud_XMax = new System.Windows.Forms.NumericUpDown();
            this.lbl_XAxisUnit = new System.Windows.Forms.Label();
            this.lbl_and = new System.Windows.Forms.Label();
            this.combo_TraceList = new System.Windows.Forms.ComboBox();
            this.combo_OutputTrace = new System.Windows.Forms.ComboBox();
            this.panel_Temperature = new System.Windows.Forms.Panel();
            this.combo_ScaleToTrace = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label_SaveTo = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.nud_Temperature)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_XMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_XMax)).BeginInit();
            this.panel_Temperature.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_Cancel.Location = new System.Drawing.Point(388, 265);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_Cancel.TabIndex = 0;
            this.btn_Cancel.Text = "Cancel";
            this.btn_Cancel.UseVisualStyleBackColor = true;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // btn_Ok
            // 
            this.btn_Ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_Ok.Location = new System.Drawing.Point(307, 265);
            this.btn_Ok.Name = "btn_Ok";
            this.btn_Ok.Size = new System.Drawing.Size(75, 23);
            this.btn_Ok.TabIndex = 1;
            this.btn_Ok.Text = "OK";
            this.btn_Ok.UseVisualStyleBackColor = true;
            this.btn_Ok.Click += new System.EventHandler(this.btn_Ok_Click);
            // 
            // nud_Temperature
            // 
            this.nud_Temperature.Location = new System.Drawing.Point(168, 15);
            this.nud_Temperature.Name = "nud_Temperature";
            this.nud_Temperature.Size = new System.Drawing.Size(120, 20);
            this.nud_Temperature.TabIndex = 3;
            this.toolTip.SetToolTip(this.nud_Temperature, "The Temperature of the Blackbody");
            // 
            // lbl_Kelvin
            // 
            this.lbl_Kelvin.AutoSize = true;
            this.lbl_Kelvin.Location = new System.Drawing.Point(52, 17);
            this.lbl_Kelvin.Name = "lbl_Kelvin";
            this.lbl_Kelvin.Size = new System.Drawing.Size(110, 13);
            this.lbl_Kelvin.TabIndex = 4;
            this.lbl_Kelvin.Text = "Temperature in Kelvin";
            // 
            // rb_Evenly
            // 
            this.rb_Evenly.AutoSize = true;
            this.rb_Evenly.Location = new System.Drawing.Point(92, 63);
            this.rb_Evenly.Name = "rb_Evenly";
            this.rb_Evenly.Size = new System.Drawing.Size(60, 17);
            this.rb_Evenly.TabIndex = 6;
            this.rb_Evenly.TabStop = true;
            this.rb_Evenly.Text = "Custom";
            this.rb_Evenly.UseVisualStyleBackColor = true;
            this.rb_Evenly.CheckedChanged += new System.EventHandler(this.rb_Evenly_CheckedChanged);
            // 
            // rb_SameAsTrace
            // 
            this.rb_SameAsTrace.AutoSize = true;
            this.rb_SameAsTrace.Location = new System.Drawing.Point(92, 33);
            this.rb_SameAsTrace.Name = "rb_SameAsTrace";
            this.rb_SameAsTrace.Size = new System.Drawing.Size(66, 17);
            this.rb_SameAsTrace.TabIndex = 7;
            this.rb_SameAsTrace.TabStop = true;
            this.rb_SameAsTrace.Text = "Same as";
            this.rb_SameAsTrace.UseVisualStyleBackColor = true;
            this.rb_SameAsTrace.CheckedChanged += new System.EventHandler(this.rb_SameAsTrace_CheckedChanged);
            // 
            // nud_XMin
            // 
            this.nud_XMin.DecimalPlaces = 2;
            this.nud_XMin.Location = new System.Drawing.Point(167, 63);
            this.nud_XMin.Name = "nud_XMin";
            this.nud_XMin.Size = new System.Drawing.Size(84, 20);
            this.nud_XMin.TabIndex = 8;
            this.toolTip.SetToolTip(this.nud_XMin, "Set the Lower Edge of the Calculated Blackbody Spectrum");
            // 
            // nud_XMax
            // 
            this.nud_XMax.DecimalPlaces = 2;
            this.nud_XMax.Location = new System.Drawing.Point(279, 63);
            this.nud_XMax.Name = "nud_XMax";
            this.nud_XMax.Size = new System.Drawing.Size(84, 20);
            this.nud_XMax.TabIndex = 9;
            this.toolTip.SetToolTip(this.nud_XMax, "Set the Upper Edge of the Calculated Blackbody Spectrum");
            // 
            // lbl_XAxisUnit
            // 
            this.lbl_XAxisUnit.AutoSize = true;
            this.lbl_XAxisUnit.Location = new System.Drawing.Point(369, 65);
            this.lbl_XAxisUnit.Name = "lbl_XAxisUnit";
            this.lbl_XAxisUnit.Size = new System.Drawing.Size(58, 13);
            this.lbl_XAxisUnit.TabIndex = 10;
            this.lbl_XAxisUnit.Text = "[XAxisUnit]";
            // 
            // lbl_and
            // 
            this.lbl_and.AutoSize = true;
            this.lbl_and.Location = new System.Drawing.Point(257, 67);
            this.lbl_and.Name = "lbl_and";
            this.lbl_and.Size = new System.Drawing.Size(16, 13);
            this.lbl_and.TabIndex = 11;
            this.lbl_and.Text = "to";
            // 
            // combo_TraceList
            // 
            this.combo_TraceList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_TraceList.FormattingEnabled = true;
            this.combo_TraceList.Location = new System.Drawing.Point(167, 32);
            this.combo_TraceList.Name = "combo_TraceList";
            this.combo_TraceList.Size = new System.Drawing.Size(120, 21);
            this.combo_TraceList.TabIndex = 12;
            this.toolTip.SetToolTip(this.combo_TraceList, "Calculate the Blackbody Spectrum Over the Same x-Axis Range as this Trace");
            // 
            // combo_OutputTrace
            // 
            this.combo_OutputTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_OutputTrace.FormattingEnabled = true;
            this.combo_OutputTrace.Location = new System.Drawing.Point(168, 40);
            this.combo_OutputTrace.Name = "combo_OutputTrace";
            this.combo_OutputTrace.Size = new System.Drawing.Size(120, 21);
            this.combo_OutputTrace.TabIndex = 13;
            this.toolTip.SetToolTip(this.combo_OutputTrace, "The Trace which should Hold the Calculated Result");
            // 
            // panel_Temperature
            // 
            this.panel_Temperature.Controls.Add(this.combo_ScaleToTrace);
            this.panel_Temperature.Controls.Add(this.label2);
            this.panel_Temperature.Controls.Add(this.label_SaveTo);
            this.panel_Temperature.Controls.Add(this.combo_OutputTrace);
            this.panel_Temperature.Controls.Add(this.lbl_Kelvin);
            this.panel_Temperature.Controls.Add(this.nud_Temperature);
            this.panel_Temperature.Location = new System.Drawing.Point(12, 12);
            this.panel_Temperature.Name = "panel_Temperature";
            this.panel_Temperature.Size = new System.Drawing.Size(442, 110);
            this.panel_Temperature.TabIndex = 16;
            // 
            // combo_ScaleToTrace
            // 
            this.combo_ScaleToTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_ScaleToTrace.FormattingEnabled = true;
            this.combo_ScaleToTrace.Location = new System.Drawing.Point(168, 66);
            this.combo_ScaleToTrace.Name = "combo_ScaleToTrace";
            this.combo_ScaleToTrace.Size = new System.Drawing.Size(120, 21);
            this.combo_ScaleToTrace.TabIndex = 15;
            this.toolTip.SetToolTip(this.combo_ScaleToTrace, "If Set, then the Calculated Spectrum will be Scaled to Match the Amplitude of this Trace");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(112, 69);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(50, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "Scale To";
            // 
            // label_SaveTo
            // 
            this.label_SaveTo.AutoSize = true;
            this.label_SaveTo.Location = new System.Drawing.Point(114, 43);
            this.label_SaveTo.Name = "label_SaveTo";
            this.label_SaveTo.Size = new System.Drawing.Size(48, 13);
            this.label_SaveTo.TabIndex = 5;
            this.label_SaveTo.Text = "Save To";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.rb_SameAsTrace);
            this.panel2.Controls.Add(this.combo_TraceList);
            this.panel2.Controls.Add(this.rb_Evenly);
            this.panel2.Controls.Add(this.lbl_XAxisUnit);
            this.panel2.Controls.Add(this.nud_XMax);
            this.panel2.Controls.Add(this.lbl_and);
            this.panel2.Controls.Add(this.nud_XMin);
            this.panel2.Location = new System.Drawing.Point(12, 141);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(442, 105);
            this.panel2.TabIndex = 18;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(69, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(89, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Spectrum Range";
            // 
            // BlackBodySpectrumDialog
            // 
            this.AcceptButton = this.btn_Ok;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btn_Cancel;
            this.ClientSize = new System.Drawing.Size(467, 294);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel_Temperature);
            this.Controls.Add(this.btn_Ok);
            this.Controls.Add(this.btn_Cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BlackBodySpectrumDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Create Blackbody Spectrum";
            this.Activated += new System.EventHandler(this.BlackBodySpectrumDialog_Activated);
            this.Load += new System.EventHandler(this.BlackBodySpectrumDialog_Load);
            this.Enter += new System.EventHandler(this.BlackBodySpectrumDialog_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.nud_Temperature)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_XMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_XMax)).EndInit();
            this.panel_Temperature.ResumeLayout(false);
            this.panel_Temperature.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Methods 

        #region Handlers

        // Private Methods

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            this.Close();
        }
        private void btn_Ok_Click(object sender, EventArgs e)
        {
            try
            {
                decimal customMin;
                decimal customMax;
                decimal temperatureValue = nud_Temperature.Value;

                Temperature_K = (float)temperatureValue;

                // Custom mode takes the range from the two boxes; otherwise the range comes from
                // the chosen trace.
                if (rb_Evenly.Checked)
                {
                    XAxisOption = XAxisOptionForCalculation.Custom;
                    customMin = nud_XMin.Value;
                    SelectedXAxis_Min = (float)customMin;
                    customMax = nud_XMax.Value;
                    SelectedXAxis_Max = (double)customMax;
                    // The length is a fixed value, whatever range is chosen.
                    SelectedXAxis_Length = 516096;
                }
                else
                {
                    XAxisOption = XAxisOptionForCalculation.XAxisTrace;
                    SelectedXAxisTraceIndex = (uint)combo_TraceList.SelectedIndex;
                }

                DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // On failure the dialog stays open, so the user can correct the input.
                MessageBox.Show("Failed to generate black body spectrum. " + ex.Message);
            }
            return;
        }

        /// <summary>
        /// Minimum and Maximum are set before Value, because Value is checked against the current
        /// range. For example, with limits 0–10000, a start of 300 is accepted and 20000 throws.
        /// </summary>
        private void BlackBodySpectrumDialog_Load(object sender, EventArgs e)
        {
            decimal minTemp_K = new decimal(Minimum_Temperature_K);
            nud_Temperature.Minimum = minTemp_K;
            decimal maxTemp_K = new decimal(Maximum_Temperature_K);
            nud_Temperature.Maximum = maxTemp_K;
            decimal startValue = new decimal(Temperature_K);
            nud_Temperature.Value = startValue;

            combo_TraceList.Items.Clear();
            if (m_tracesWithXAxisData != null && m_tracesWithXAxisData.Length >= 1)
            {
                this.combo_TraceList.Items.AddRange(m_tracesWithXAxisData);
                combo_TraceList.SelectedIndex = 0;
            }

            combo_ScaleToTrace.Items.Clear();
            if (m_tracesWithXAxisData != null && m_tracesWithXAxisData.Length >= 1)
            {
                this.combo_ScaleToTrace.Items.AddRange(m_tracesWithXAxisData);
                // The sentinel goes last and is selected by default. SelectedScaleTraceIndex
                // depends on that position.
                string dontScaleItem = "Don't scale";
                combo_ScaleToTrace.Items.Add(dontScaleItem);
                var lastItem = combo_ScaleToTrace.Items.Count - 1;
                combo_ScaleToTrace.SelectedIndex = lastItem; // Don't scale
            }

            lbl_XAxisUnit.Text = m_xAxisUnitText;
            decimal zero = 0;
            nud_XMin.Minimum = zero;
            nud_XMin.Maximum = decimal.MaxValue;
            var initXMin = new decimal(m_default_xMin);
            nud_XMin.Value = initXMin;

            nud_XMax.Minimum = zero;
            nud_XMax.Maximum = decimal.MaxValue;
            var initXMax = new decimal(m_default_xMax);
            nud_XMax.Value = initXMax;

            // Checking rb_SameAsTrace fires only its own handler, because rb_Evenly stays
            // unchecked. The range boxes are therefore disabled here explicitly.
            if (m_tracesWithXAxisData!= null &&  m_tracesWithXAxisData.Length >= 1)
            {
                rb_SameAsTrace.Checked = true;
                nud_XMin.Enabled = false;
                nud_XMax.Enabled = false;
            }
            else
            {
                rb_Evenly.Checked = true;
                rb_SameAsTrace.Enabled = false;
                combo_TraceList.Enabled = false;
            }

            nud_Temperature.Focus();
        }

        /// <summary>
        /// Both radio buttons share panel2, so they switch each other automatically. Each handler
        /// enables only the controls that belong to its option.
        /// </summary>
        private void rb_Evenly_CheckedChanged(object sender, EventArgs e)
        {
            nud_XMin.Enabled = rb_Evenly.Checked;
            nud_XMax.Enabled = rb_Evenly.Checked;
        }

        private void rb_SameAsTrace_CheckedChanged(object sender, EventArgs e)
        {
            combo_TraceList.Enabled = rb_SameAsTrace.Checked;
        }

        private void BlackBodySpectrumDialog_Activated(object sender, EventArgs e)
        {
            nud_Temperature.Focus();
            // Selecting the whole text lets typing replace the temperature instead of adding to
            // it.
            nud_Temperature.Select(0, nud_Temperature.Text.Length);
        }

        #endregion Handlers 
    }
}
