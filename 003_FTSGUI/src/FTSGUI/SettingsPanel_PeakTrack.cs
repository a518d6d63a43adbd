/*
 * Edits the peak search settings: the power threshold, the minimum peak height in dB, the maximum
 * number of peaks and the x-axis interval the search covers. The public fields hold the values.
 * StoreValuesInDialog copies them into the controls and runs when the panel loads, and
 * ReadValuesFromDialog copies the edited values back. For mW and mWNorm the threshold is kept in
 * mW but shown scaled, with a pW/nW/µW/mW selector. InitControls sets each control's limits for
 * the current units before any value is written, and the x interval goes through a
 * TraceXRangeController bound to the two x boxes and the unit combo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;

using RalleLin;
using RalleLin.UserInterface;
using FTSGUIController;


namespace FTSGUI
{
    /// <summary>
    /// Settings panel for the parameters of the peak search.
    /// </summary>
    public class SettingsPanel_PeakTrack : UserControl
    {
        #region Members

        /// <summary>
        /// Threshold in the y-axis unit; for mW and mWNorm it is held in mW whatever prefix the
        /// selector shows.
        /// </summary>
        public double Value_threshold;
        /// <summary>
        /// Peak-to-baseline ratio in dB; the control accepts 0.01 to 1000.
        /// </summary>
        public double Value_minPeakHeight_dB;
        /// <summary>
        /// The control limits this to 1 through 2048.
        /// </summary>
        public int MaxPeakNum;
        /// <summary>
        /// Interval the search is limited to, in the unit chosen in combo_xAxisUnit after a read.
        /// </summary>
        public XAxisRange xAxisRange;
        /// <summary>
        /// Outer bounds that the x boxes are limited to.
        /// </summary>
        public XAxisRange LimitRange;
        public Unit Unit_yAxis;
        public Unit Unit_xAxis;
        /// <summary>
        /// Drives nud_xMin, nud_xMax and combo_xAxisUnit for the x interval.
        /// </summary>
        protected TraceXRangeController m_xRangeController;
        #endregion

        #region Constructors

        public SettingsPanel_PeakTrack(RalleLin.ITraceCollection traceCollection)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because the controller is handed the controls it
            // creates.
            m_xRangeController = new TraceXRangeController(nud_xMin, nud_xMax, combo_xAxisUnit, traceCollection);

            Unit_yAxis = new RalleLin.MilliWatt();
            Unit_xAxis = new RalleLin.Wavenumbers();

            // Both ranges start at the full 10000 to 27770 wavenumber span.
            LimitRange = new XAxisRange(10000, 27770, new RalleLin.Wavenumbers());
            xAxisRange = LimitRange;

            // With mW as the y unit, 1e-3 mW is shown as 1 µW by StoreValuesInDialog.
            Value_threshold = 1e-3;
            Value_minPeakHeight_dB = 3.0;
            MaxPeakNum = 2048;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the settings of the controls and stores them
        /// in the members of the class.
        /// </summary>
        public void ReadValuesFromDialog()
        {
            decimal value;

            // threshold 
            value = nud_threshold.Value;
            // At this point the value is still in the unit shown by the selector.
            Value_threshold = (double)value;

            // update threshold if it is power
            if (Unit_yAxis == RalleLin.Unit.mWNorm || Unit_yAxis == RalleLin.Unit.mW)
            {
                // Indices follow the combo items pW, nW, µW, mW; for example 5 with index 1 (nW)
                // becomes 5e-6 mW. Index 3 (mW) or no selection leaves the value unscaled.
                switch (cb_thresholdUnit.SelectedIndex)
                {
                    case 0:
                        Value_threshold *= 1e-9;
                        break;
                    case 1:
                        Value_threshold *= 1e-6;
                        break;
                    case 2:
                        Value_threshold *= 1e-3;
                        break;
                }
            }

            // peak level in dB
            value = nud_minPeakHeight.Value;
            Value_minPeakHeight_dB = (double)value;

            // maximum number of peaks
            value = nud_MaxPeakNum.Value;
            // The cast drops any fraction, but the control shows no decimal places.
            MaxPeakNum = (int) value;

            // wavelength interval
            decimal xmax = nud_xMax.Value;
            decimal xmin = nud_xMin.Value;
            ComboBox unitBox = combo_xAxisUnit;
            // The interval is built from the boxes as displayed, in the unit that is currently
            // selected.
            xAxisRange = new XAxisRange((double)xmin, (double)xmax, unitBox.SelectedItem as Unit);
        }

        /// <summary>
        /// Sets the controls according to the settings stored in
        /// the members of the class.
        /// </summary>
        public void StoreValuesInDialog()
        {
            // Get power limits (and unit) according to the unit; they can change
            InitControls();

            // avoid values with NaN
            if (Double.IsNaN(Value_threshold) || Double.IsInfinity(Value_threshold))
            {
                // Replaced with 0 so the decimal conversions below receive a finite number.
                Value_threshold = 0;
            }

            // threshold 
            try
            {
                if (Unit_yAxis == RalleLin.Unit.mWNorm || Unit_yAxis == RalleLin.Unit.mW)
                {
                    // Picks the prefix that keeps the shown number under 1000; for example 2.5e-5
                    // mW is < 1e-3, so it is shown as 25 nW.
                    if (Value_threshold < 1e-6)
                    {
                        this.cb_thresholdUnit.SelectedIndex = 0;
                        RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_threshold, (decimal)(Value_threshold*1e+9));
                    }
                    else if (Value_threshold < 1e-3)
                    {
                        this.cb_thresholdUnit.SelectedIndex = 1;
                        RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_threshold, (decimal)(Value_threshold * 1e+6));
                    }
                    else if (Value_threshold < 1)
                    {
                        this.cb_thresholdUnit.SelectedIndex = 2;
                        RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_threshold, (decimal)(Value_threshold * 1e+3));
                    }
                    else
                    {
                        this.cb_thresholdUnit.SelectedIndex = 3;
                        RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_threshold, (decimal)Value_threshold);
                    }
                }
                else
                {
                    RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_threshold, (decimal)Value_threshold);
                }
            }
            catch (OverflowException)
            {
                RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_threshold, (decimal)0);
            }

            // minimum peak height [dB]
            try
            {
                RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_minPeakHeight, (decimal)Value_minPeakHeight_dB);
            }
            catch (OverflowException)
            {
                RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_minPeakHeight, (decimal)0);
            }

            // Wavelength interval
            this.m_xRangeController.SetRange(LimitRange, xAxisRange);
            this.m_xRangeController.InitUnitSelector(Unit_xAxis, GlobalData.UserSettings().DisplayView);

            // maximum number of peaks
            try
            {
                RalleLin.UserInterface.WinFormUtil.SetValueOfNud(this.nud_MaxPeakNum, (decimal)MaxPeakNum);
            }
            catch (OverflowException)
            {
                // Clamps to whichever control bound the count lies beyond.
                if ((decimal)MaxPeakNum < this.nud_MaxPeakNum.Minimum)
                {
                    this.nud_MaxPeakNum.Value = this.nud_MaxPeakNum.Minimum;
                }
                else
                {
                    this.nud_MaxPeakNum.Value = this.nud_MaxPeakNum.Maximum;
                }
            }

        }

        /// <summary>
        /// Refills the x unit list from Unit_xAxis and the current display view without touching
        /// any stored value.
        /// </summary>
        public void ReloadUnitSelector()
        {
            m_xRangeController.InitUnitSelector(Unit_xAxis, GlobalData.UserSettings().DisplayView);
        }

        /// <summary>
        /// Sets the limits and unit labels of the controls according to the units.
        /// </summary>
        private void InitControls()
        {
            // For dBm units the threshold is a level from -150 to 100, and a fixed label takes the
            // place of the prefix selector.
            if (Unit_yAxis == RalleLin.Unit.dBmNorm || Unit_yAxis == RalleLin.Unit.dBm)
            {
                this.nud_threshold.Minimum = -150m;
                this.nud_threshold.Maximum = 100m;
                this.lbl_thresholdUnit.Visible = true;
                this.lbl_thresholdUnit.Text = "dBm";
                this.cb_thresholdUnit.Visible = false;
            }
            else if (Unit_yAxis == RalleLin.Unit.mWNorm || Unit_yAxis == RalleLin.Unit.mW)
            {
                this.nud_threshold.Minimum = 0.00001m;
                this.nud_threshold.Maximum = 1000000000m;
                this.lbl_thresholdUnit.Visible = false;
                this.cb_thresholdUnit.Visible = true;
                // Moves the selector to the label's X position so it sits where the hidden label
                // would be.
                this.cb_thresholdUnit.Location = new Point(this.lbl_thresholdUnit.Location.X, this.cb_thresholdUnit.Location.Y);
            }
            else
            {
                // Other logarithmic units get the dBm limits. Linear units other than the two
                // intensity units get ±1e9, and those two get 0 to 1.
                if (!Unit_yAxis.IsLinear())
                {
                    this.nud_threshold.Minimum = -150m;
                    this.nud_threshold.Maximum = 100m;
                }
                else if (!Unit_yAxis.Equals(new RalleLin.CalibratedIntensityUnit()) && !Unit_yAxis.Equals(new RalleLin.IntensityUnit()))
                {
                    this.nud_threshold.Minimum = -1000000000m;
                    this.nud_threshold.Maximum = 1000000000m;
                }
                else
                {
                    this.nud_threshold.Minimum = 0m;
                    this.nud_threshold.Maximum = 1m;
                }
                this.lbl_thresholdUnit.Visible = true;
                this.lbl_thresholdUnit.Text = Unit_yAxis.ToString();
                this.cb_thresholdUnit.Visible = false;
            }

            // Wavelength interval
            this.m_xRangeController.SetRange(LimitRange);
            this.lbl_xAxisRange.Text = Unit_xAxis.Description() + " Range";

            // minimum peak height [dB]
            this.nud_minPeakHeight.Minimum = 0.01m;
            this.nud_minPeakHeight.Maximum = 1000m;
        }

        /// <summary>
        /// Values go into the controls first so that the limits and units are correct when the
        /// panel first shows.
        /// </summary>
        private void SettingsPanel_PeakTrack_Load(object sender, EventArgs e)
        {
            StoreValuesInDialog();

            this.toolTipCtrl.SetToolTip(this.nud_threshold, "Only peaks with an peak level higher than the threshold will be returned by the peak search.");
            this.toolTipCtrl.SetToolTip(this.nud_minPeakHeight, "Only peaks with an peak-to-baseline ratio higher than the 'Minimum Peak Height' will be returned by the peak search.");
            this.toolTipCtrl.SetToolTip(this.nud_xMin, "Only peaks to the right of this value will be returned by the peak search.");
            this.toolTipCtrl.SetToolTip(this.nud_xMax, "Only peaks to the left of this value will be returned by the peak search.");
        }

        /// <summary>
        /// Wired to both Leave and LostFocus. It reads the inner edit box (Controls[1]) so the raw
        /// typed text is checked against the limits.
        /// </summary>
        private void nud_threshold_Leave(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)this.nud_threshold.Controls[1];
            try
            {
                decimal value = decimal.Parse(textBox.Text);
                // Limits are rounded to the box's decimal places so the message matches what the
                // control can show.
                decimal min = Math.Round(this.nud_threshold.Minimum, this.nud_threshold.DecimalPlaces);
                decimal max = Math.Round(this.nud_threshold.Maximum, this.nud_threshold.DecimalPlaces);
                if (value > max || value < min)
                {
                    // Text outside the limits is selected and a balloon shows for 5000 ms; text
                    // that does not parse is ignored by the empty catch.
                    textBox.Select(0, textBox.Text.Length);
                    string message = String.Format("Threshold must be between {0:F} and {1:F} {2:S}", min, max, Unit_yAxis.ToString());
                    this.ballon_inputError.Show(message, this.nud_threshold, 5000);
                }
            }
            catch (FormatException)
            {
            }
        }

        /// <summary>
        /// Applies the same check to the peak height box, whose limits are 0.01 to 1000 rounded to
        /// two decimal places.
        /// </summary>
        private void nud_minPeakHeight_Leave(object sender, EventArgs e)
        {
            TextBox textBox = (TextBox)this.nud_minPeakHeight.Controls[1];
            try
            {
                decimal value = decimal.Parse(this.nud_minPeakHeight.Text);
                decimal min = Math.Round(this.nud_minPeakHeight.Minimum, this.nud_minPeakHeight.DecimalPlaces);
                decimal max = Math.Round(this.nud_minPeakHeight.Maximum, this.nud_minPeakHeight.DecimalPlaces);
                if (value > max || value < min)
                {
                    textBox.Select(0, textBox.Text.Length);
                    string message = String.Format("Minimum peak height must be between {0:F} and {1:F} dB", min, max);
                    this.ballon_inputError.Show(message, this.nud_minPeakHeight, 5000);
                }
            }
            catch (FormatException)
            {
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(Boolean bDisposing)
        {
            // components owns both ToolTips created in InitializeComponent.
            if (bDisposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(bDisposing);
        }

        /// <summary>
        /// Designer layout. The starting peak-count value of 1 is overwritten when Load calls
        /// StoreValuesInDialog.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbl_Threshold = new System.Windows.Forms.Label();
            this.lbl_MinPeakHeight = new System.Windows.Forms.Label();
            this.lbl_xAxisRange = new System.Windows.Forms.Label();
            this.lbl_thresholdUnit = new System.Windows.Forms.Label();
            this.nud_threshold = new System.Windows.Forms.NumericUpDown();
            this.nud_minPeakHeight = new System.Windows.Forms.NumericUpDown();
            this.lbl_minPeakHeightUnit = new System.Windows.Forms.Label();
            this.nud_xMin = new System.Windows.Forms.NumericUpDown();
            this.nud_xMax = new System.Windows.Forms.NumericUpDown();
            this.cb_thresholdUnit = new System.Windows.Forms.ComboBox();
            this.lbl_to = new System.Windows.Forms.Label();
            this.ballon_inputError = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipCtrl = new System.Windows.Forms.ToolTip(this.components);
            this.combo_xAxisUnit = new System.Windows.Forms.ComboBox();
            this.lbl_MaxNumber = new System.Windows.Forms.Label();
            this.nud_MaxPeakNum = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this.nud_threshold)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_minPeakHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_xMin)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_xMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MaxPeakNum)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_Threshold
            // 
            this.lbl_Threshold.AutoSize = true;
            this.lbl_Threshold.Location = new System.Drawing.Point(73, 69);
            this.lbl_Threshold.Name = "lbl_Threshold";
            this.lbl_Threshold.Size = new System.Drawing.Size(54, 13);
            this.lbl_Threshold.TabIndex = 0;
            this.lbl_Threshold.Text = "Threshold";
            // 
            // lbl_MinPeakHeight
            // 
            this.lbl_MinPeakHeight.AutoSize = true;
            this.lbl_MinPeakHeight.Location = new System.Drawing.Point(73, 104);
            this.lbl_MinPeakHeight.Name = "lbl_MinPeakHeight";
            this.lbl_MinPeakHeight.Size = new System.Drawing.Size(110, 13);
            this.lbl_MinPeakHeight.TabIndex = 1;
            this.lbl_MinPeakHeight.Text = "Minimum Peak Height";
            // 
            // lbl_xAxisRange
            // 
            this.lbl_xAxisRange.AutoSize = true;
            this.lbl_xAxisRange.Location = new System.Drawing.Point(73, 139);
            this.lbl_xAxisRange.Name = "lbl_xAxisRange";
            this.lbl_xAxisRange.Size = new System.Drawing.Size(100, 13);
            this.lbl_xAxisRange.TabIndex = 2;
            this.lbl_xAxisRange.Text = "Wavelength Range";
            // 
            // lbl_thresholdUnit
            // 
            this.lbl_thresholdUnit.AutoSize = true;
            this.lbl_thresholdUnit.Location = new System.Drawing.Point(299, 69);
            this.lbl_thresholdUnit.Name = "lbl_thresholdUnit";
            this.lbl_thresholdUnit.Size = new System.Drawing.Size(35, 13);
            this.lbl_thresholdUnit.TabIndex = 3;
            this.lbl_thresholdUnit.Text = "label1";
            // 
            // nud_threshold
            // 
            this.nud_threshold.DecimalPlaces = 5;
            this.nud_threshold.Location = new System.Drawing.Point(201, 67);
            this.nud_threshold.Name = "nud_threshold";
            this.nud_threshold.Size = new System.Drawing.Size(92, 20);
            this.nud_threshold.TabIndex = 4;
            this.nud_threshold.Leave += new System.EventHandler(this.nud_threshold_Leave);
            this.nud_threshold.LostFocus += new System.EventHandler(this.nud_threshold_Leave);
            // 
            // nud_minPeakHeight
            // 
            this.nud_minPeakHeight.DecimalPlaces = 2;
            this.nud_minPeakHeight.Location = new System.Drawing.Point(201, 102);
            this.nud_minPeakHeight.Name = "nud_minPeakHeight";
            this.nud_minPeakHeight.Size = new System.Drawing.Size(92, 20);
            this.nud_minPeakHeight.TabIndex = 5;
            this.nud_minPeakHeight.Leave += new System.EventHandler(this.nud_minPeakHeight_Leave);
            this.nud_minPeakHeight.LostFocus += new System.EventHandler(this.nud_minPeakHeight_Leave);
            // 
            // lbl_minPeakHeightUnit
            // 
            this.lbl_minPeakHeightUnit.AutoSize = true;
            this.lbl_minPeakHeightUnit.Location = new System.Drawing.Point(299, 104);
            this.lbl_minPeakHeightUnit.Name = "lbl_minPeakHeightUnit";
            this.lbl_minPeakHeightUnit.Size = new System.Drawing.Size(20, 13);
            this.lbl_minPeakHeightUnit.TabIndex = 6;
            this.lbl_minPeakHeightUnit.Text = "dB";
            // 
            // nud_xMin
            // 
            this.nud_xMin.DecimalPlaces = 3;
            this.nud_xMin.Location = new System.Drawing.Point(201, 137);
            this.nud_xMin.Name = "nud_xMin";
            this.nud_xMin.Size = new System.Drawing.Size(92, 20);
            this.nud_xMin.TabIndex = 7;
            // 
            // nud_xMax
            // 
            this.nud_xMax.DecimalPlaces = 3;
            this.nud_xMax.Location = new System.Drawing.Point(320, 137);
            this.nud_xMax.Name = "nud_xMax";
            this.nud_xMax.Size = new System.Drawing.Size(92, 20);
            this.nud_xMax.TabIndex = 8;
            // 
            // cb_thresholdUnit
            // 
            this.cb_thresholdUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_thresholdUnit.FormattingEnabled = true;
            this.cb_thresholdUnit.Items.AddRange(new object[] {
            "pW",
            "nW",
            "µW",
            "mW"});
            this.cb_thresholdUnit.Location = new System.Drawing.Point(360, 67);
            this.cb_thresholdUnit.Name = "cb_thresholdUnit";
            this.cb_thresholdUnit.Size = new System.Drawing.Size(60, 21);
            this.cb_thresholdUnit.TabIndex = 10;
            // 
            // lbl_to
            // 
            this.lbl_to.AutoSize = true;
            this.lbl_to.Location = new System.Drawing.Point(299, 139);
            this.lbl_to.Name = "lbl_to";
            this.lbl_to.Size = new System.Drawing.Size(18, 13);
            this.lbl_to.TabIndex = 11;
            this.lbl_to.Text = "→";
            // 
            // ballon_inputError
            // 
            this.ballon_inputError.IsBalloon = true;
            this.ballon_inputError.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Error;
            this.ballon_inputError.ToolTipTitle = "Error in Input";
            // 
            // combo_xAxisUnit
            // 
            this.combo_xAxisUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.combo_xAxisUnit.DropDownWidth = 130;
            this.combo_xAxisUnit.FormattingEnabled = true;
            this.combo_xAxisUnit.Location = new System.Drawing.Point(428, 137);
            this.combo_xAxisUnit.Name = "combo_xAxisUnit";
            this.combo_xAxisUnit.Size = new System.Drawing.Size(120, 21);
            this.combo_xAxisUnit.TabIndex = 12;
            // 
            // lbl_MaxNumber
            // 
            this.lbl_MaxNumber.AutoSize = true;
            this.lbl_MaxNumber.Location = new System.Drawing.Point(73, 174);
            this.lbl_MaxNumber.Name = "lbl_MaxNumber";
            this.lbl_MaxNumber.Size = new System.Drawing.Size(115, 13);
            this.lbl_MaxNumber.TabIndex = 13;
            this.lbl_MaxNumber.Text = "Max. Number of Peaks";
            // 
            // nud_MaxPeakNum
            // 
            this.nud_MaxPeakNum.Location = new System.Drawing.Point(201, 172);
            this.nud_MaxPeakNum.Maximum = new decimal(new int[] {
            2048,
            0,
            0,
            0});
            this.nud_MaxPeakNum.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nud_MaxPeakNum.Name = "nud_MaxPeakNum";
            this.nud_MaxPeakNum.Size = new System.Drawing.Size(92, 20);
            this.nud_MaxPeakNum.TabIndex = 14;
            this.nud_MaxPeakNum.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // SettingsPanel_PeakTrack
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nud_MaxPeakNum);
            this.Controls.Add(this.lbl_MaxNumber);
            this.Controls.Add(this.combo_xAxisUnit);
            this.Controls.Add(this.lbl_to);
            this.Controls.Add(this.cb_thresholdUnit);
            this.Controls.Add(this.nud_xMax);
            this.Controls.Add(this.nud_xMin);
            this.Controls.Add(this.lbl_minPeakHeightUnit);
            this.Controls.Add(this.nud_minPeakHeight);
            this.Controls.Add(this.nud_threshold);
            this.Controls.Add(this.lbl_thresholdUnit);
            this.Controls.Add(this.lbl_xAxisRange);
            this.Controls.Add(this.lbl_MinPeakHeight);
            this.Controls.Add(this.lbl_Threshold);
            this.Name = "SettingsPanel_PeakTrack";
            this.Size = new System.Drawing.Size(587, 244);
            this.Load += new System.EventHandler(this.SettingsPanel_PeakTrack_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nud_threshold)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_minPeakHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_xMin)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_xMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_MaxPeakNum)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox combo_xAxisUnit;
        /// <summary>
        /// ballon_inputError shows the range errors from the Leave handlers, and toolTipCtrl holds
        /// the hover help set in the Load handler.
        /// </summary>
        private ToolTip ballon_inputError;
        private ToolTip toolTipCtrl;


        #endregion
        private Label lbl_Threshold;
        private Label lbl_MinPeakHeight;
        private Label lbl_xAxisRange;
        private Label lbl_thresholdUnit;
        private NumericUpDown nud_threshold;
        private NumericUpDown nud_minPeakHeight;
        private Label lbl_minPeakHeightUnit;
        private NumericUpDown nud_xMin;
        private NumericUpDown nud_xMax;
        private Label lbl_MaxNumber;
        private NumericUpDown nud_MaxPeakNum;
        /// <summary>
        /// The item order pW, nW, µW, mW is what the SelectedIndex cases in both transfer methods
        /// rely on.
        /// </summary>
        private ComboBox cb_thresholdUnit;
        private Label lbl_to;

    }
}
