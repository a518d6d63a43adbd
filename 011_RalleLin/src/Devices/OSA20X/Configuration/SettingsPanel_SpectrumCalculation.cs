/*
 * A Windows Forms panel that shows spectrum calculation settings and exposes each one as a
 * property read from or written to its control: zero filling, crop range, smoothing, phase
 * correction, apodization, noise floor file and acquisition mode. The host fills the choice lists
 * through the Setup methods and calls SetupPossibleCropRange before reading SpectrumCropRange,
 * because that property takes its unit from the range stored there. Event handlers check typed
 * text when a box loses focus and show an error balloon, refresh the zero fill explanation, and
 * set up the smoothing parameter boxes for the chosen type. Changing the phase correction hides
 * and clears the two check boxes that CalculatePhaseSpectrum and NoiseFloorFile depend on.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using RalleLin.Data;
using RalleLin.Devices.Configuration;
using RalleLin.FileIO;
using RalleLin.UserInterface;

namespace RalleLin.Devices.OSA20X.Configuration
{
    /// <summary>
    /// The settings panel for spectrum calculations.
    /// </summary>
    public partial class SettingsPanel_SpectrumCalculation : UserControl, IOSASpectrumCalculationSetupPanel
    {
        #region Public and Private fields

        /// <summary>
        /// The controller instance.
        /// </summary>
        public ISettingsPanelController Controller;

        #endregion Public and Private fields

        #region Constructors
        /// <summary>
        /// SettingsPanel_SpectrumCalculation constructor.
        /// </summary>
        public SettingsPanel_SpectrumCalculation()
        {
            // Creates and wires all child controls, so it has to run before any of them is touched
            // below.
            InitializeComponent();
            // Without a selection SelectedIndex is -1, which the AcquisitionMode getter would cast
            // to ushort 65535; index 0 is the first designer entry.
            comboBox_AcquisitionMode.SelectedIndex = 0;
            // The mode controls are hidden, but AcquisitionMode can still be read and written.
            comboBox_AcquisitionMode.Visible = false;
            label_AcquisitionMode.Visible = false;
            // The 0 to 2 range matches the three explanation texts chosen in
            // nud_zeroFill_ValueChanged.
            nud_zeroFill.Minimum = 0;
            nud_zeroFill.Maximum = 2;
            // Hides both the apodization label and its combo box through the property setter.
            EnabledApodization = false;
        }
        #endregion Constructors

        #region Public Properties
        /// <summary>
        /// Gets or sets the value for zero filling factor, which ranges from 0 to 2.
        /// </summary>
        public int ZeroFillFactor
        {
            get
            {
                return (int)nud_zeroFill.Value;
            }
            set
            {
                WinFormUtil.SetValueOfNud(nud_zeroFill, value);
            }
        }

        /// <summary>
        /// Setup the controls in the parent service settings panel.
        /// </summary>
        /// <param name="availableTypes">The phase correction types.</param>
        /// <param name="initialValue">The initial value.</param>
        public void SetupPhaseCorrection(string[] availableTypes, int initialValue)
        {
            // Clearing and refilling changes SelectedIndex, which raises
            // PhaseCorrectionTypeChange; every call here therefore unchecks and hides the phase
            // spectrum and noise floor check boxes.
            cb_phaseCorrections.Items.Clear();
            cb_phaseCorrections.Items.AddRange(availableTypes);
            // initialValue must be a valid index into availableTypes, or ComboBox throws
            // ArgumentOutOfRangeException.
            cb_phaseCorrections.SelectedIndex = initialValue;
        }

        /// <summary>
        /// Setup spectrum smoothing.
        /// </summary>
        /// <param name="availableTypes">The available spectrum smoothing types.</param>
        /// <param name="initialValue">The initial value.</param>
        public void SetupSpectrumSmoothing(string[] availableTypes, int initialValue)
        {
            cb_smoothTypes.Items.Clear();
            cb_smoothTypes.Items.AddRange(availableTypes);
            // Setting the index raises cb_smoothTypes_SelectedIndexChanged, which sets the
            // parameter boxes' bounds, defaults and labels for this type.
            cb_smoothTypes.SelectedIndex = initialValue;
            // The user cannot change the type after this; it changes only through this method or
            // the SpectrumSmooth setter.
            cb_smoothTypes.Enabled = false;
        }

        /// <summary>
        /// Gets or sets the selected phase correction type.
        /// </summary>
        public int SelectedPhaseCorrectionType
        {
            get
            {
                return cb_phaseCorrections.SelectedIndex;
            }

            set
            {
                cb_phaseCorrections.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the phase spectrum will be calculated.
        /// </summary>
        public bool CalculatePhaseSpectrum
        {
            get
            {
                // Control.Visible also reads false while any parent is hidden, so this returns
                // false until the panel is shown, and always while PhaseCorrectionTypeChange keeps
                // the box hidden.
                return (checkBox_CalculatePhaseSpectrum.Visible && checkBox_CalculatePhaseSpectrum.Checked);
            }
            set
            {
                // Visibility is left alone, so setting true on a hidden box still makes the getter
                // return false.
                checkBox_CalculatePhaseSpectrum.Checked = value;
            }
        }

        /// <summary>
        /// The noise floor file path.
        /// </summary>
        public string NoiseFloorFile 
        {
            get
            {
                // The stored path is returned only while the box is shown and checked; in every
                // other case the result is an empty string.
                if (checkBox_UseNoiseFloor.Visible && checkBox_UseNoiseFloor.Checked && !string.IsNullOrWhiteSpace(m_noiseFloorFile))
                    return m_noiseFloorFile;
                else
                    return string.Empty;
            }
            set
            {
                // Null, empty or whitespace input clears both the path and the check box.
                if (string.IsNullOrWhiteSpace(value))
                {
                    m_noiseFloorFile = string.Empty;
                    checkBox_UseNoiseFloor.Checked = false;
                }
                else
                {
                    m_noiseFloorFile = value;
                    // The box is ticked only when it is visible, but the path is stored either way
                    // and comes back once the box is shown and checked.
                    checkBox_UseNoiseFloor.Checked = checkBox_UseNoiseFloor.Visible;
                }
            }
        }

        /// <summary>
        /// Gets or sets the acquisition mode.
        /// </summary>
        public ushort AcquisitionMode
        {
            get
            {
                return (ushort)comboBox_AcquisitionMode.SelectedIndex;
            }
            set
            {
                // The designer list has two entries, so only 0 and 1 are valid here.
                comboBox_AcquisitionMode.SelectedIndex = (int)value;
            }
        }
        /// <summary>
        /// Setup the apodization combo box.
        /// </summary>
        /// <param name="availableTypes">The available apodization types.</param>
        /// <param name="initialValue">The initial apodization index.</param>
        public void SetupApodization(string[] availableTypes, int initialValue)
        {
            comboBox_Apodization.Items.Clear();
            comboBox_Apodization.Items.AddRange(availableTypes);
            comboBox_Apodization.SelectedIndex = initialValue;
        }

        /// <summary>
        /// Gets or sets whether the apodization is enabled.
        /// </summary>
        public bool EnabledApodization
        {
            get
            {
                // The label and the combo box are always toggled together, so the label's
                // visibility stands for both.
                return label_Apodization.Visible;
            }

            set
            {
                label_Apodization.Visible = value;
                comboBox_Apodization.Visible = value;
            }
        }

        /// <summary>
        /// Gets or sets the selected apodization type.
        /// </summary>
        public int SelectedApodization
        {
            get
            {
                return comboBox_Apodization.SelectedIndex;
            }
            set
            {
                comboBox_Apodization.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Setup the cutting range of the values regrading to the given parameters.
        /// </summary>
        /// <param name="currentCropRange">The current crop range.</param>
        /// <param name="fullMeasurableXAxisRange">The full measurable x axis range.</param>
        /// <param name="calibratedXAxisRange">The calibrated x axis range.</param>
        public void SetupPossibleCropRange(XAxisRange currentCropRange, XAxisRange fullMeasurableXAxisRange, XAxisRange calibratedXAxisRange)
        {
            // Kept for the SpectrumCropRange unit and for the crop error message.
            FullMeasurableXAxisRange = fullMeasurableXAxisRange;

            // Bounds are set before the values so the current crop values land inside the new
            // range; both boxes share the same full range.
            nud_cropFrom.Minimum = (decimal)fullMeasurableXAxisRange.Low;
            nud_cropFrom.Maximum = (decimal)fullMeasurableXAxisRange.High;
            nud_cropTo.Minimum = (decimal)fullMeasurableXAxisRange.Low;
            nud_cropTo.Maximum = (decimal)fullMeasurableXAxisRange.High;

            WinFormUtil.SetValueOfNud(nud_cropFrom, (decimal)currentCropRange.Low);
            WinFormUtil.SetValueOfNud(nud_cropTo, (decimal)currentCropRange.High);
            lbl_xAxisUnit.Text = fullMeasurableXAxisRange.Unit.ToString();

            // Example: calibrated 400 to 800 and measurable 350 to 1000 gives Low 400 > 350, so
            // both ranges are shown on two lines. Equal ranges show only the possible range.
            if (calibratedXAxisRange.Low > fullMeasurableXAxisRange.Low ||
                calibratedXAxisRange.High < fullMeasurableXAxisRange.High)
            {
                lbl_RangeInfo.Text = Resources.OSA200_Configuration_DeviceIsCalibratedOver + calibratedXAxisRange.ToString() +
                    FileSystem.NewLineWindows + Resources.OSA200_Configuration_PossibleRangeIs + fullMeasurableXAxisRange.ToString();
            }
            else
            {
                lbl_RangeInfo.Text = Resources.OSA200_Configuration_PossibleRangeIs + fullMeasurableXAxisRange.ToString();
            }
        }

        /// <summary>
        /// Gets an <see cref="XAxisRange"/> represents the spectrum's cropping range.
        /// </summary>
        public XAxisRange SpectrumCropRange
        {
            get
            {
                // The two boxes are independent, so From may come out greater than To.
                return new XAxisRange((double)nud_cropFrom.Value, (double)nud_cropTo.Value, FullMeasurableXAxisRange.Unit);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SmoothType"/> representing spectrum smoothing type.
        /// </summary>
        public SmoothType SpectrumSmooth
        {
            get
            {
                // The selected index is used as the smoothing type value, and both parameters are
                // truncated to int.
                return new SmoothType(cb_smoothTypes.SelectedIndex, (int)nud_smoothParam1.Value, (int)nud_smoothParam2.Value);
            }
            set
            {
                // The index has to be set first, because its change handler resets both parameter
                // boxes to the type's defaults; the lines below then overwrite those defaults.
                cb_smoothTypes.SelectedIndex = value.Value;
                WinFormUtil.SetValueOfNud(nud_smoothParam1, (decimal)value.Parameter(0));
                WinFormUtil.SetValueOfNud(nud_smoothParam2, (decimal)value.Parameter(1));
            }
        }
        #endregion Public Properties

        #region Private and protected methods

        #region general control event handler
        private void cb_smoothTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both no selection (-1) and the None type disable the parameter boxes.
            if (cb_smoothTypes.SelectedIndex == -1 || cb_smoothTypes.SelectedIndex == (int)SmoothType.None)
            {
                nud_smoothParam1.Enabled = false;
                nud_smoothParam2.Enabled = false;
                // ResetText blanks the shown text, while Value keeps its last number.
                nud_smoothParam1.ResetText();
                nud_smoothParam2.ResetText();
                lbl_smoothParam1_description.Enabled = false;
                lbl_smoothParam2_description.Enabled = false;
                lbl_smoothParam1_description.Text = "Smoothing parameter 1";
                lbl_smoothParam2_description.Text = "Smoothing parameter 2";
            }
            else
            {
                nud_smoothParam1.Enabled = true;
                nud_smoothParam2.Enabled = true;
                lbl_smoothParam1_description.Enabled = true;
                lbl_smoothParam2_description.Enabled = true;

                // A throwaway instance with zero parameters, used only to query the per-type
                // descriptions, bounds, steps and defaults.
                SmoothType selectedSmooth = new SmoothType(cb_smoothTypes.SelectedIndex, 0, 0);
                lbl_smoothParam1_description.Text = selectedSmooth.GetParameterDescription(0);
                lbl_smoothParam2_description.Text = selectedSmooth.GetParameterDescription(1);

                // Minimum and Maximum are set before Value, because NumericUpDown throws if Value
                // lies outside the current bounds.
                nud_smoothParam1.Minimum = (decimal)selectedSmooth.GetParameterMinimumValue(0);
                nud_smoothParam1.Maximum = (decimal)selectedSmooth.GetParameterMaximumValue(0);
                nud_smoothParam1.Increment = (decimal)selectedSmooth.GetParameterValueIncrement(0);
                nud_smoothParam1.Value = (decimal)selectedSmooth.GetParameterDefaultValue(0);
                // Writes the text back, since ResetText may have blanked it on an earlier switch
                // to None.
                nud_smoothParam1.Text = nud_smoothParam1.Value.ToString();

                nud_smoothParam2.Minimum = (decimal)selectedSmooth.GetParameterMinimumValue(1);
                nud_smoothParam2.Maximum = (decimal)selectedSmooth.GetParameterMaximumValue(1);
                nud_smoothParam2.Increment = (decimal)selectedSmooth.GetParameterValueIncrement(1);
                nud_smoothParam2.Value = (decimal)selectedSmooth.GetParameterDefaultValue(1);
                nud_smoothParam2.Text = nud_smoothParam2.Value.ToString();
            }
        }

        /// <summary>
        /// Runs on the Load event and attaches tooltips to the zero fill and crop controls and to
        /// the smoothing list.
        /// </summary>
        private void SettingsPanel_SpectrumCalculation_Load(object sender, EventArgs e)
        {
            toolTipCtrl.SetToolTip(nud_zeroFill, Resources.OSA200_Configuration_ZeroFillToolTip);
            toolTipCtrl.SetToolTip(lbl_zerofill, Resources.OSA200_Configuration_ZeroFillToolTip);
            toolTipCtrl.SetToolTip(lbl_cropSpectrum, Resources.OSA200_Configuration_SpectrumCropTooltip);
            toolTipCtrl.SetToolTip(nud_cropFrom, Resources.OSA200_Configuration_SpectrumCropTooltip);
            toolTipCtrl.SetToolTip(nud_cropTo, Resources.OSA200_Configuration_SpectrumCropTooltip);
            toolTipCtrl.SetToolTip(cb_smoothTypes, Resources.OSA200_Configuration_SpectrumSmoothTooltip);
        }
        #endregion general control event handler

        private void InitControls()
        {
            nud_zeroFill.Minimum = 0;
            nud_zeroFill.Maximum = 2;
            nud_zeroFill.DecimalPlaces = 0;
        }

        /// <summary>
        /// Wired to both Leave and LostFocus, so it can run twice when focus leaves.
        /// </summary>
        private void nud_zeroFill_LooseFocus(object sender, EventArgs e)
        {
            // Controls[1] is the NumericUpDown's inner text box, whose raw typed text is checked
            // before the control clamps it.
            TextBox textbox = (TextBox)nud_zeroFill.Controls[1];
            try
            {
                decimal value = decimal.Parse(textbox.Text);
                // Example: typing 3 gives 3 > Maximum 2, so the text is selected and an error
                // balloon shows for 5000 ms. Non-numeric text raises FormatException, which is
                // swallowed with no message.
                if (value > nud_zeroFill.Maximum || value < nud_zeroFill.Minimum)
                {
                    textbox.Select(0, textbox.Text.Length);
                    ballon_inputError.Show(Resources.OSA200_ERROR_ZeroFillCanOnlyBeZeroThroughTwo, nud_zeroFill, 5000);
                }
            }
            catch (FormatException) { }
        }

        private void nud_zeroFill_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                decimal zeroFillingExpansion = nud_zeroFill.Value;
                if (zeroFillingExpansion == 0)
                {
                    lbl_zeroFillExplanation.Text = Resources.OSA200_Configuration_ZeroFillExplanation_0;
                }
                else if (zeroFillingExpansion == 1)
                {
                    lbl_zeroFillExplanation.Text = Resources.OSA200_Configuration_ZeroFillExplanation_1;
                }
                else if (zeroFillingExpansion == 2)
                {
                    lbl_zeroFillExplanation.Text = Resources.OSA200_Configuration_ZeroFillExplanation_2;
                }
            }
            catch (FormatException) { }
        }

        private void nud_cropFrom_LooseFocus(object sender, EventArgs e)
        {
            On_NudCrop_LooseFocus(nud_cropFrom);
        }

        private void nud_cropTo_LooseFocus(object sender, EventArgs e)
        {
            On_NudCrop_LooseFocus(nud_cropTo);
        }

        /// <summary>
        /// Shared by both crop boxes; the message names the full measurable range stored by
        /// SetupPossibleCropRange.
        /// </summary>
        private void On_NudCrop_LooseFocus(NumericUpDown nudControl)
        {
            TextBox textBox = (TextBox)nudControl.Controls[1];
            try
            {
                double value = double.Parse(textBox.Text);
                // 1.0001 and 0.9999 are workaround in case of a 805nm device. The maximum of the nud gives 1809.999
                // as a value. That is because of the decimal conversion (while loading workspace) of the 180.9999
                // which has more than the two decimal places. That makes problems. This workaround removes these errors.
                if (value > (double)nudControl.Maximum * 1.0001 || value < (double)nudControl.Minimum * 0.9999)
                {
                    textBox.Select(0, textBox.Text.Length);
                    string errorMessage = Resources.OSA200_ERROR_SpectrumCanOnlyBeCroppedWithin + FullMeasurableXAxisRange.ToString();
                    ballon_inputError.Show(errorMessage, nudControl, 5000);
                }
            }
            catch (FormatException) { }
        }

        /// <summary>
        /// Raised by any phase correction selection change, including SetupPhaseCorrection and the
        /// SelectedPhaseCorrectionType setter.
        /// </summary>
        private void PhaseCorrectionTypeChange(object sender, EventArgs e)
        {
            // Reset checkBox_calculatePhaseSpectrum and hide it.
            checkBox_CalculatePhaseSpectrum.Checked = false;
            // Once hidden, CalculatePhaseSpectrum returns false and NoiseFloorFile returns empty
            // until the boxes are shown again.
            checkBox_CalculatePhaseSpectrum.Visible = false;
            checkBox_UseNoiseFloor.Checked = false;
            checkBox_UseNoiseFloor.Visible = false;
        }

        private void checkBox_UseNoiseFloor_CheckedChanged(object sender, EventArgs e)
        {

        }
        #endregion
    }
}

#region Designer
namespace RalleLin.Devices.OSA20X.Configuration
{
    partial class SettingsPanel_SpectrumCalculation
    {
        private IContainer components;
        private Label lbl_zerofill;
        private Label lbl_zeroFillExplanation;
        private Label lbl_cropSpectrum;
        private Label lbl_arrow;
        private Label lbl_xAxisUnit;
        private Label lbl_smoothing;
        private Label lbl_smoothParam1_description;
        private Label lbl_smoothParam2_description;
        private Label lbl_phaseCorrections;
        private NumericUpDown nud_zeroFill;
        private NumericUpDown nud_cropFrom;
        private NumericUpDown nud_cropTo;
        private ComboBox cb_smoothTypes;
        private ComboBox cb_phaseCorrections;
        private NumericUpDown nud_smoothParam1;
        private NumericUpDown nud_smoothParam2;
        /// <summary>
        /// Shows input errors as tooltips with an error icon and the title "Error in input".
        /// </summary>
        private ToolTip ballon_inputError;
        private ToolTip toolTipCtrl;
        private Label lbl_RangeInfo;
        private Label label_Apodization;
        private ComboBox comboBox_Apodization;
        /// <summary>
        /// Set by SetupPossibleCropRange and read by SpectrumCropRange and the crop focus handler.
        /// </summary>
        private XAxisRange FullMeasurableXAxisRange;
        private CheckBox checkBox_CalculatePhaseSpectrum;
        private ComboBox comboBox_AcquisitionMode;
        private Label label_AcquisitionMode;
        private CheckBox checkBox_UseNoiseFloor;
        /// <summary>
        /// Backing path for NoiseFloorFile; it is kept even while the noise floor box is unchecked
        /// or hidden.
        /// </summary>
        private string m_noiseFloorFile;

        /// <summary>
        /// Disposing the components container also disposes the two ToolTips created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, lays out and wires the controls; the smoothing and apodization lists start with
        /// designer items that the Setup methods replace.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbl_zerofill = new System.Windows.Forms.Label();
            this.lbl_zeroFillExplanation = new System.Windows.Forms.Label();
            this.lbl_cropSpectrum = new System.Windows.Forms.Label();
            this.lbl_arrow = new System.Windows.Forms.Label();
            this.lbl_xAxisUnit = new System.Windows.Forms.Label();
            this.lbl_smoothing = new System.Windows.Forms.Label();
            this.lbl_smoothParam1_description = new System.Windows.Forms.Label();
            this.lbl_smoothParam2_description = new System.Windows.Forms.Label();
            this.lbl_phaseCorrections = new System.Windows.Forms.Label();
            this.nud_zeroFill = new System.Windows.Forms.NumericUpDown();
            this.nud_cropFrom = new System.Windows.Forms.NumericUpDown();
            this.nud_cropTo = new System.Windows.Forms.NumericUpDown();
            this.cb_smoothTypes = new System.Windows.Forms.ComboBox();
            this.cb_phaseCorrections = new System.Windows.Forms.ComboBox();
            this.nud_smoothParam1 = new System.Windows.Forms.NumericUpDown();
            this.nud_smoothParam2 = new System.Windows.Forms.NumericUpDown();
            this.ballon_inputError = new System.Windows.Forms.ToolTip(this.components);
            this.toolTipCtrl = new System.Windows.Forms.ToolTip(this.components);
            this.lbl_RangeInfo = new System.Windows.Forms.Label();
            this.label_Apodization = new System.Windows.Forms.Label();
            this.comboBox_Apodization = new System.Windows.Forms.ComboBox();
            this.checkBox_CalculatePhaseSpectrum = new System.Windows.Forms.CheckBox();
            this.comboBox_AcquisitionMode = new System.Windows.Forms.ComboBox();
            this.label_AcquisitionMode = new System.Windows.Forms.Label();
            this.checkBox_UseNoiseFloor = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.nud_zeroFill)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_cropFrom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_cropTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_smoothParam1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_smoothParam2)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_zerofill
            // 
            this.lbl_zerofill.AutoSize = true;
            this.lbl_zerofill.Location = new System.Drawing.Point(52, 25);
            this.lbl_zerofill.Name = "lbl_zerofill";
            this.lbl_zerofill.Size = new System.Drawing.Size(77, 13);
            this.lbl_zerofill.TabIndex = 0;
            this.lbl_zerofill.Text = global::RalleLin.Resources.OSA200_Configuration_ZeroFillFactor;
            // 
            // lbl_zeroFillExplanation
            // 
            this.lbl_zeroFillExplanation.AutoSize = true;
            this.lbl_zeroFillExplanation.Location = new System.Drawing.Point(241, 25);
            this.lbl_zeroFillExplanation.MaximumSize = new System.Drawing.Size(250, 30);
            this.lbl_zeroFillExplanation.Name = "lbl_zeroFillExplanation";
            this.lbl_zeroFillExplanation.Size = new System.Drawing.Size(231, 13);
            this.lbl_zeroFillExplanation.TabIndex = 1;
            this.lbl_zeroFillExplanation.Text = global::RalleLin.Resources.OSA200_Configuration_ZeroFillExplanation_0;
            // 
            // lbl_cropSpectrum
            // 
            this.lbl_cropSpectrum.AutoSize = true;
            this.lbl_cropSpectrum.Location = new System.Drawing.Point(42, 70);
            this.lbl_cropSpectrum.Name = "lbl_cropSpectrum";
            this.lbl_cropSpectrum.Size = new System.Drawing.Size(87, 13);
            this.lbl_cropSpectrum.TabIndex = 2;
            this.lbl_cropSpectrum.Text = global::RalleLin.Resources.OSA200_Configuration_CutSpectrumTo;
            // 
            // lbl_arrow
            // 
            this.lbl_arrow.AutoSize = true;
            this.lbl_arrow.Location = new System.Drawing.Point(241, 70);
            this.lbl_arrow.Name = "lbl_arrow";
            this.lbl_arrow.Size = new System.Drawing.Size(16, 13);
            this.lbl_arrow.TabIndex = 3;
            this.lbl_arrow.Text = global::RalleLin.Resources.Arrow;
            // 
            // lbl_xAxisUnit
            // 
            this.lbl_xAxisUnit.AutoSize = true;
            this.lbl_xAxisUnit.Location = new System.Drawing.Point(352, 70);
            this.lbl_xAxisUnit.Name = "lbl_xAxisUnit";
            this.lbl_xAxisUnit.Size = new System.Drawing.Size(35, 13);
            this.lbl_xAxisUnit.TabIndex = 4;
            this.lbl_xAxisUnit.Text = "";
            // 
            // lbl_smoothing
            // 
            this.lbl_smoothing.AutoSize = true;
            this.lbl_smoothing.Location = new System.Drawing.Point(30, 162);
            this.lbl_smoothing.Name = "lbl_smoothing";
            this.lbl_smoothing.Size = new System.Drawing.Size(99, 13);
            this.lbl_smoothing.TabIndex = 5;
            this.lbl_smoothing.Text = global::RalleLin.Resources.OSA200_Configuration_SpectrumSmooth;
            // 
            // lbl_smoothParam1_description
            // 
            this.lbl_smoothParam1_description.Location = new System.Drawing.Point(136, 193);
            this.lbl_smoothParam1_description.Name = "lbl_smoothParam1_description";
            this.lbl_smoothParam1_description.Size = new System.Drawing.Size(123, 23);
            this.lbl_smoothParam1_description.TabIndex = 6;
            this.lbl_smoothParam1_description.Text = "";
            this.lbl_smoothParam1_description.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbl_smoothParam2_description
            // 
            this.lbl_smoothParam2_description.Location = new System.Drawing.Point(136, 225);
            this.lbl_smoothParam2_description.Name = "lbl_smoothParam2_description";
            this.lbl_smoothParam2_description.Size = new System.Drawing.Size(123, 23);
            this.lbl_smoothParam2_description.TabIndex = 7;
            this.lbl_smoothParam2_description.Text = "";
            this.lbl_smoothParam2_description.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbl_phaseCorrections
            // 
            this.lbl_phaseCorrections.AutoSize = true;
            this.lbl_phaseCorrections.Location = new System.Drawing.Point(41, 274);
            this.lbl_phaseCorrections.Name = "lbl_phaseCorrections";
            this.lbl_phaseCorrections.Size = new System.Drawing.Size(88, 13);
            this.lbl_phaseCorrections.TabIndex = 8;
            this.lbl_phaseCorrections.Text = global::RalleLin.Resources.OSA200_Configuration_PhaseCorrection;
            // 
            // nud_zeroFill
            // 
            this.nud_zeroFill.CausesValidation = false;
            this.nud_zeroFill.Location = new System.Drawing.Point(146, 23);
            this.nud_zeroFill.Name = "nud_zeroFill";
            this.nud_zeroFill.Size = new System.Drawing.Size(84, 20);
            this.nud_zeroFill.TabIndex = 9;
            this.nud_zeroFill.Leave += new System.EventHandler(this.nud_zeroFill_LooseFocus);
            this.nud_zeroFill.LostFocus += new System.EventHandler(this.nud_zeroFill_LooseFocus);
            this.nud_zeroFill.ValueChanged += new System.EventHandler(this.nud_zeroFill_ValueChanged);
            // 
            // nud_cropFrom
            // 
            this.nud_cropFrom.DecimalPlaces = 2;
            this.nud_cropFrom.Location = new System.Drawing.Point(146, 68);
            this.nud_cropFrom.Name = "nud_cropFrom";
            this.nud_cropFrom.Size = new System.Drawing.Size(83, 20);
            this.nud_cropFrom.TabIndex = 10;
            this.nud_cropFrom.Leave += new System.EventHandler(this.nud_cropFrom_LooseFocus);
            this.nud_cropFrom.LostFocus += new System.EventHandler(this.nud_cropFrom_LooseFocus);
            // 
            // nud_cropTo
            // 
            this.nud_cropTo.DecimalPlaces = 2;
            this.nud_cropTo.Location = new System.Drawing.Point(263, 68);
            this.nud_cropTo.Name = "nud_cropTo";
            this.nud_cropTo.Size = new System.Drawing.Size(83, 20);
            this.nud_cropTo.TabIndex = 11;
            this.nud_cropTo.Leave += new System.EventHandler(this.nud_cropTo_LooseFocus);
            this.nud_cropTo.LostFocus += new System.EventHandler(this.nud_cropTo_LooseFocus);
            // 
            // cb_smoothTypes
            // 
            this.cb_smoothTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_smoothTypes.FormattingEnabled = true;
            this.cb_smoothTypes.Items.AddRange(new object[] {
            "None",
            "Binomial",
            "Savitsky-Golay",
            "Fourier",
            "Moving Average",
            "Gaussian"});
            this.cb_smoothTypes.Location = new System.Drawing.Point(146, 159);
            this.cb_smoothTypes.Name = "cb_smoothTypes";
            this.cb_smoothTypes.Size = new System.Drawing.Size(121, 21);
            this.cb_smoothTypes.TabIndex = 12;
            this.cb_smoothTypes.SelectedIndexChanged += new System.EventHandler(this.cb_smoothTypes_SelectedIndexChanged);
            // 
            // cb_phaseCorrections
            // 
            this.cb_phaseCorrections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_phaseCorrections.FormattingEnabled = true;
            this.cb_phaseCorrections.Location = new System.Drawing.Point(146, 271);
            this.cb_phaseCorrections.Name = "cb_phaseCorrections";
            this.cb_phaseCorrections.Size = new System.Drawing.Size(121, 21);
            this.cb_phaseCorrections.TabIndex = 13;
            this.cb_phaseCorrections.SelectedIndexChanged += new System.EventHandler(this.PhaseCorrectionTypeChange);
            // 
            // nud_smoothParam1
            // 
            this.nud_smoothParam1.Location = new System.Drawing.Point(265, 195);
            this.nud_smoothParam1.Name = "nud_smoothParam1";
            this.nud_smoothParam1.Size = new System.Drawing.Size(83, 20);
            this.nud_smoothParam1.TabIndex = 14;
            // 
            // nud_smoothParam2
            // 
            this.nud_smoothParam2.Location = new System.Drawing.Point(265, 227);
            this.nud_smoothParam2.Name = "nud_smoothParam2";
            this.nud_smoothParam2.Size = new System.Drawing.Size(83, 20);
            this.nud_smoothParam2.TabIndex = 15;
            // 
            // ballon_inputError
            // 
            this.ballon_inputError.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Error;
            this.ballon_inputError.ToolTipTitle = "Error in input";
            // 
            // lbl_RangeInfo
            // 
            this.lbl_RangeInfo.AutoSize = true;
            this.lbl_RangeInfo.Location = new System.Drawing.Point(146, 90);
            this.lbl_RangeInfo.Name = "lbl_RangeInfo";
            this.lbl_RangeInfo.Size = new System.Drawing.Size(272, 13);
            this.lbl_RangeInfo.TabIndex = 16;
            this.lbl_RangeInfo.Text = "";
            // 
            // label_Apodization
            // 
            this.label_Apodization.AutoSize = true;
            this.label_Apodization.Location = new System.Drawing.Point(67, 123);
            this.label_Apodization.Name = "label_Apodization";
            this.label_Apodization.Size = new System.Drawing.Size(62, 13);
            this.label_Apodization.TabIndex = 17;
            this.label_Apodization.Text = global::RalleLin.Resources.OSA200_Configuration_Apodization;
            // 
            // comboBox_Apodization
            // 
            this.comboBox_Apodization.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_Apodization.FormattingEnabled = true;
            this.comboBox_Apodization.Items.AddRange(new object[] {
            "None",
            "Binomial",
            "Savitsky-Golay",
            "Fourier",
            "Moving Average",
            "Gaussian"});
            this.comboBox_Apodization.Location = new System.Drawing.Point(146, 120);
            this.comboBox_Apodization.Name = "comboBox_Apodization";
            this.comboBox_Apodization.Size = new System.Drawing.Size(121, 21);
            this.comboBox_Apodization.TabIndex = 18;
            // 
            // checkBox_CalculatePhaseSpectrum
            // 
            this.checkBox_CalculatePhaseSpectrum.AutoSize = true;
            this.checkBox_CalculatePhaseSpectrum.Location = new System.Drawing.Point(286, 273);
            this.checkBox_CalculatePhaseSpectrum.Name = "checkBox_CalculatePhaseSpectrum";
            this.checkBox_CalculatePhaseSpectrum.Size = new System.Drawing.Size(151, 17);
            this.checkBox_CalculatePhaseSpectrum.TabIndex = 19;
            this.checkBox_CalculatePhaseSpectrum.Text = global::RalleLin.Resources.OSA200_Configuration_CalculatePhaseSpectrum;
            this.checkBox_CalculatePhaseSpectrum.UseVisualStyleBackColor = true;
            this.checkBox_CalculatePhaseSpectrum.Visible = false;
            // 
            // comboBox_AcquisitionMode
            // 
            this.comboBox_AcquisitionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_AcquisitionMode.FormattingEnabled = true;
            this.comboBox_AcquisitionMode.Items.AddRange(new object[] {
            "Double Sided",
            "Single Sided"});
            this.comboBox_AcquisitionMode.Location = new System.Drawing.Point(146, 312);
            this.comboBox_AcquisitionMode.Name = "comboBox_AcquisitionMode";
            this.comboBox_AcquisitionMode.Size = new System.Drawing.Size(121, 21);
            this.comboBox_AcquisitionMode.TabIndex = 21;
            // 
            // label_AcquisitionMode
            // 
            this.label_AcquisitionMode.AutoSize = true;
            this.label_AcquisitionMode.Location = new System.Drawing.Point(41, 317);
            this.label_AcquisitionMode.Name = "label_AcquisitionMode";
            this.label_AcquisitionMode.Size = new System.Drawing.Size(88, 13);
            this.label_AcquisitionMode.TabIndex = 20;
            this.label_AcquisitionMode.Text = global::RalleLin.Resources.OSA200_Configuration_AcquisitionMode;
            // 
            // checkBox_UseNoiseFloor
            // 
            this.checkBox_UseNoiseFloor.AutoSize = true;
            this.checkBox_UseNoiseFloor.Location = new System.Drawing.Point(286, 296);
            this.checkBox_UseNoiseFloor.Name = "checkBox_UseNoiseFloor";
            this.checkBox_UseNoiseFloor.Size = new System.Drawing.Size(101, 17);
            this.checkBox_UseNoiseFloor.TabIndex = 22;
            this.checkBox_UseNoiseFloor.Text = global::RalleLin.Resources.OSA200_Configuration_UseNoiseFloor;
            this.checkBox_UseNoiseFloor.UseVisualStyleBackColor = true;
            this.checkBox_UseNoiseFloor.CheckedChanged += new System.EventHandler(this.checkBox_UseNoiseFloor_CheckedChanged);
            // 
            // SettingsPanel_SpectrumCalculation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox_UseNoiseFloor);
            this.Controls.Add(this.comboBox_AcquisitionMode);
            this.Controls.Add(this.label_AcquisitionMode);
            this.Controls.Add(this.checkBox_CalculatePhaseSpectrum);
            this.Controls.Add(this.comboBox_Apodization);
            this.Controls.Add(this.label_Apodization);
            this.Controls.Add(this.lbl_RangeInfo);
            this.Controls.Add(this.nud_smoothParam2);
            this.Controls.Add(this.nud_smoothParam1);
            this.Controls.Add(this.cb_phaseCorrections);
            this.Controls.Add(this.cb_smoothTypes);
            this.Controls.Add(this.nud_cropTo);
            this.Controls.Add(this.nud_cropFrom);
            this.Controls.Add(this.nud_zeroFill);
            this.Controls.Add(this.lbl_phaseCorrections);
            this.Controls.Add(this.lbl_smoothParam2_description);
            this.Controls.Add(this.lbl_smoothParam1_description);
            this.Controls.Add(this.lbl_smoothing);
            this.Controls.Add(this.lbl_xAxisUnit);
            this.Controls.Add(this.lbl_arrow);
            this.Controls.Add(this.lbl_cropSpectrum);
            this.Controls.Add(this.lbl_zeroFillExplanation);
            this.Controls.Add(this.lbl_zerofill);
            this.Name = "SettingsPanel_SpectrumCalculation";
            this.Size = new System.Drawing.Size(510, 341);
            this.Load += new System.EventHandler(this.SettingsPanel_SpectrumCalculation_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nud_zeroFill)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_cropFrom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_cropTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_smoothParam1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_smoothParam2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
    #endregion
}
