/*
 * A WinForms panel for editing spectrum calculation settings: the zero-fill factor (0 to 2), a
 * crop range, smoothing with two parameters, apodization, and phase and noise-floor options, all
 * read and written through properties. Callers fill the lists with the Setup methods and call
 * SetupPossibleCropRange before reading SpectrumCropRange, because that method stores the full
 * range whose unit and text the panel reuses later. Event handlers keep dependent controls
 * consistent: a smoothing choice reconfigures the parameter boxes, and leaving a numeric box with
 * typed text outside its limits shows an error balloon. Phase correction type and acquisition mode
 * are fixed values that ignore writes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RalleLin.UserInterface;
using RalleLin.FileIO;
using RalleLin.Devices.Configuration;

namespace RalleLin.Devices.OSA30X.Configuration
{
    public class SettingsPanel_SpectrumCalculation : UserControl, IOSASpectrumCalculationSetupPanel
    {
        public ISettingsPanelController Controller = null;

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
        private ToolTip ballon_inputError;
        private ToolTip toolTipCtrl;
        private Label lbl_RangeInfo;
        private Label label_Apodization;
        private ComboBox comboBox_Apodization;
        private CheckBox checkBox_CalculatePhaseSpectrum;
        private ComboBox comboBox_AcquisitionMode;
        private Label label_AcquisitionMode;
        private CheckBox checkBox_UseNoiseFloor;
        private IContainer components = null;

        /// <summary>
        /// Limits for zero-fill are set here after InitializeComponent, replacing the designer
        /// defaults. The acquisition-mode combo gets its only item selected and is then hidden, and
        /// apodization stays hidden until a caller sets EnabledApodization to true.
        /// </summary>
        public SettingsPanel_SpectrumCalculation()
        {
            InitializeComponent();

            comboBox_AcquisitionMode.SelectedIndex = 0;
            comboBox_AcquisitionMode.Enabled = false;
            comboBox_AcquisitionMode.Visible = false;
            label_AcquisitionMode.Visible = false;

            nud_zeroFill.Minimum = 0;
            nud_zeroFill.Maximum = 2;

            EnabledApodization = false;
        }

        /// <summary>
        /// The getter truncates the decimal Value to int; the box has no decimal places, so the
        /// value is already whole.
        /// </summary>
        public int ZeroFillFactor
        {
            get { return (int)nud_zeroFill.Value; }
            set { WinFormUtil.SetValueOfNud(nud_zeroFill, value); }
        }

        /// <summary>
        /// After Clear the index is -1, so selecting initialValue raises PhaseCorrectionTypeChange,
        /// which hides both checkboxes. The combo is then disabled, so the user can see the choice
        /// but not change it.
        /// </summary>
        public void SetupPhaseCorrection(string[] availableTypes, int initialValue)
        {
            cb_phaseCorrections.Items.Clear();
            cb_phaseCorrections.Items.AddRange(availableTypes);
            cb_phaseCorrections.SelectedIndex = initialValue;
            cb_phaseCorrections.Enabled = false;
        }

        /// <summary>
        /// Replaces the designer's list. Selecting initialValue raises
        /// cb_smoothTypes_SelectedIndexChanged, which sets up the parameter boxes for that type.
        /// </summary>
        public void SetupSpectrumSmoothing(string[] availableTypes, int initialValue)
        {
            cb_smoothTypes.Items.Clear();
            cb_smoothTypes.Items.AddRange(availableTypes);
            cb_smoothTypes.SelectedIndex = initialValue;
            cb_smoothTypes.Enabled = true;
        }

        /// <summary>
        /// Returns MertzSelfNoFitting whatever the combo shows, and the setter discards its value.
        /// </summary>
        public int SelectedPhaseCorrectionType
        {
            get { return (int)PhaseCorrectionType.MertzSelfNoFitting; }
            set { ; }//DO NOTHING
        }

        /// <summary>
        /// Counts only while the checkbox is visible, so after any phase correction selection hides
        /// it this reads false even if it was checked before.
        /// </summary>
        public bool CalculatePhaseSpectrum
        {
            get { return checkBox_CalculatePhaseSpectrum.Visible && checkBox_CalculatePhaseSpectrum.Checked; }
            set { checkBox_CalculatePhaseSpectrum.Checked = value; }
        }

        string m_noiseFloorFile;
        /// <summary>
        /// The setter checks the box only when it is visible. For example, after
        /// PhaseCorrectionTypeChange has hidden it, setting "a.dat" stores the path but leaves the
        /// box unchecked, so the getter still returns an empty string. Blank input clears both the
        /// path and the check.
        /// </summary>
        public string NoiseFloorFile
        {
            get
            {
                if (checkBox_UseNoiseFloor.Visible && checkBox_UseNoiseFloor.Checked && !string.IsNullOrWhiteSpace(m_noiseFloorFile))
                    return m_noiseFloorFile;
                else
                    return string.Empty;
            }
            set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    m_noiseFloorFile = string.Empty;
                    checkBox_UseNoiseFloor.Checked = false;
                }
                else
                {
                    m_noiseFloorFile = value;
                    checkBox_UseNoiseFloor.Checked = checkBox_UseNoiseFloor.Visible;
                }
            }
        }

        /// <summary>
        /// Constant 7 regardless of the acquisition-mode combo; writes are ignored.
        /// </summary>
        public ushort AcquisitionMode
        {
            get { return 7; }
            set { ; }//Do NOTHING: Always SingleSided
        }

        public void SetupApodization(string[] availableTypes, int initialValue)
        {
            comboBox_Apodization.Items.Clear();
            comboBox_Apodization.Items.AddRange(availableTypes);
            comboBox_Apodization.SelectedIndex = initialValue;
        }

        /// <summary>
        /// The label and the combo are shown and hidden together. The getter reads the label's
        /// Visible, which WinForms also reports as false while the panel itself is not shown.
        /// </summary>
        public bool EnabledApodization
        {
            get { return label_Apodization.Visible; }
            set
            {
                label_Apodization.Visible = value;
                comboBox_Apodization.Visible = value;
            }
        }

        public int SelectedApodization
        {
            get { return comboBox_Apodization.SelectedIndex; }
            set { comboBox_Apodization.SelectedIndex = value; }
        }

        /// <summary>
        /// Uses the device-wide message variant of the range text.
        /// </summary>
        public void SetupPossibleCropRange(XAxisRange currentCropRange, XAxisRange fullMeasurableXAxisRange, XAxisRange calibratedXAxisRange)
        {
            bool msgUsingDetector = false;
            SetupPossibleCropRange(currentCropRange, fullMeasurableXAxisRange, calibratedXAxisRange, msgUsingDetector);
        }

        /// <summary>
        /// Minimum and Maximum are assigned before the values so the new values are set against the
        /// new limits. Both boxes share the same limits.
        /// </summary>
        public void SetupPossibleCropRange(XAxisRange currentCropRange, XAxisRange fullMeasurableXAxisRange, XAxisRange calibratedXAxisRange, bool msgUsingDetector)
        {
            FullMeasurableXAxisRange = fullMeasurableXAxisRange;

            nud_cropFrom.Minimum = (decimal)fullMeasurableXAxisRange.Low;
            nud_cropFrom.Maximum = (decimal)fullMeasurableXAxisRange.High;

            nud_cropTo.Minimum = (decimal)fullMeasurableXAxisRange.Low;
            nud_cropTo.Maximum = (decimal)fullMeasurableXAxisRange.High;

            WinFormUtil.SetValueOfNud(nud_cropFrom, (decimal)(currentCropRange.Low));
            WinFormUtil.SetValueOfNud(nud_cropTo, (decimal)(currentCropRange.High));

            lbl_xAxisUnit.Text = fullMeasurableXAxisRange.Unit.ToString();

            // A narrower calibrated range on either end adds a calibration line. For example,
            // calibrated 1000–1600 inside full 900–1700 gives two lines; if both ranges are equal,
            // only the possible range is shown.
            if (calibratedXAxisRange.Low > fullMeasurableXAxisRange.Low || calibratedXAxisRange.High < fullMeasurableXAxisRange.High)
            {
                if (msgUsingDetector)
                {
                    lbl_RangeInfo.Text = Resources.OSA300_Configuration_DetectorIsCalibratedOver + calibratedXAxisRange.ToString()
                                       + FileSystem.NewLineWindows
                                       + Resources.OSA200_Configuration_PossibleRangeIs + fullMeasurableXAxisRange.ToString();
                }
                else
                {
                    lbl_RangeInfo.Text = Resources.OSA200_Configuration_DeviceIsCalibratedOver + calibratedXAxisRange.ToString()
                                       + FileSystem.NewLineWindows
                                       + Resources.OSA200_Configuration_PossibleRangeIs + fullMeasurableXAxisRange.ToString();
                }
            }
            else
            {
                lbl_RangeInfo.Text = Resources.OSA200_Configuration_PossibleRangeIs + fullMeasurableXAxisRange.ToString();
            }
        }

        /// <summary>
        /// Takes its unit from the range stored by SetupPossibleCropRange, so that method has to
        /// run first.
        /// </summary>
        public XAxisRange SpectrumCropRange
        {
            get { return new XAxisRange((double)nud_cropFrom.Value, (double)nud_cropTo.Value, FullMeasurableXAxisRange.Unit); }
        }

        /// <summary>
        /// Both parameters are truncated to int when read.
        /// </summary>
        public SmoothType SpectrumSmooth
        {
            get
            {
                return new SmoothType(cb_smoothTypes.SelectedIndex
                                    , (int)nud_smoothParam1.Value
                                    , (int)nud_smoothParam2.Value);
            }
            // Setting the index first can raise the selection handler, which resets both
            // parameters to the type's defaults, so the parameters are assigned afterwards to
            // override them.
            set
            {
                cb_smoothTypes.SelectedIndex = value.Value;
                WinFormUtil.SetValueOfNud(nud_smoothParam1, (decimal)value.Parameter(0));
                WinFormUtil.SetValueOfNud(nud_smoothParam2, (decimal)value.Parameter(1));
            }
        }

        /// <summary>
        /// Stored by SetupPossibleCropRange and reused for the crop unit and the out-of-range error
        /// text.
        /// </summary>
        XAxisRange FullMeasurableXAxisRange;

        /// <summary>
        /// No selection (-1) or the None index disables both parameter rows and blanks the boxes
        /// with ResetText. Any other type gets its labels, limits, increment and default from a
        /// SmoothType built with zero parameters. Limits are set before Value because NumericUpDown
        /// throws when Value lies outside Minimum..Maximum. Text is rewritten so the box shows the
        /// default after an earlier ResetText blanked it.
        /// </summary>
        private void cb_smoothTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cb_smoothTypes.SelectedIndex == -1
             || cb_smoothTypes.SelectedIndex == (int)SmoothType.None)
            {
                nud_smoothParam1.Enabled = false;
                nud_smoothParam2.Enabled = false;
                nud_smoothParam1.ResetText();
                nud_smoothParam2.ResetText();
                lbl_smoothParam1_description.Enabled = false;
                lbl_smoothParam2_description.Enabled = false;
                lbl_smoothParam1_description.Text = "Smoothing parameter 1";
                lbl_smoothParam2_description.Text = "Smoothing parameter 2";
                return;
            }

            nud_smoothParam1.Enabled = true;
            nud_smoothParam2.Enabled = true;
            lbl_smoothParam1_description.Enabled = true;
            lbl_smoothParam2_description.Enabled = true;

            var smoothType = new SmoothType(cb_smoothTypes.SelectedIndex, 0, 0);
            lbl_smoothParam1_description.Text = smoothType.GetParameterDescription(0);
            lbl_smoothParam2_description.Text = smoothType.GetParameterDescription(1);

            nud_smoothParam1.Minimum = (decimal)smoothType.GetParameterMinimumValue(0);
            nud_smoothParam1.Maximum = (decimal)smoothType.GetParameterMaximumValue(0);
            nud_smoothParam1.Increment = (decimal)smoothType.GetParameterValueIncrement(0);
            nud_smoothParam1.Value = (decimal)smoothType.GetParameterDefaultValue(0);
            nud_smoothParam1.Text = nud_smoothParam1.Value.ToString();

            nud_smoothParam2.Minimum = (decimal)smoothType.GetParameterMinimumValue(1);
            nud_smoothParam2.Maximum = (decimal)smoothType.GetParameterMaximumValue(1);
            nud_smoothParam2.Increment = (decimal)smoothType.GetParameterValueIncrement(1);
            nud_smoothParam2.Value = (decimal)smoothType.GetParameterDefaultValue(1);
            nud_smoothParam2.Text = nud_smoothParam2.Value.ToString();
        }

        /// <summary>
        /// Tooltips are attached when the panel loads, and the zero-fill and crop tooltips go on
        /// both label and box.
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

        /// <summary>
        /// Runs on both Leave and LostFocus. It reads the raw typed text from the control's inner
        /// edit box rather than Value, so an entry such as 5 can be reported against the 0–2 range.
        /// Text that does not parse is ignored.
        /// </summary>
        private void nud_zeroFill_LooseFocus(object sender, EventArgs e)
        {
            var txtCtrl = (TextBox)nud_zeroFill.Controls[1];
            try
            {
                decimal inputValue = decimal.Parse(txtCtrl.Text);
                if (inputValue > nud_zeroFill.Maximum || inputValue < nud_zeroFill.Minimum)
                {
                    txtCtrl.Select(0, txtCtrl.Text.Length);
                    ballon_inputError.Show(Resources.OSA200_ERROR_ZeroFillCanOnlyBeZeroThroughTwo, nud_zeroFill, 5000);
                }
            }
            catch (System.FormatException)
            {
                ;
            }
        }

        /// <summary>
        /// Only 0, 1 and 2 change the explanation; the 0–2 limits from the constructor keep Value
        /// inside these cases.
        /// </summary>
        private void nud_zeroFill_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                decimal zeroFill = nud_zeroFill.Value;
                if (zeroFill == 0m)
                {
                    lbl_zeroFillExplanation.Text = Resources.OSA200_Configuration_ZeroFillExplanation_0;
                }
                else if (zeroFill == 1m)
                {
                    lbl_zeroFillExplanation.Text = Resources.OSA200_Configuration_ZeroFillExplanation_1;
                }
                else if (zeroFill == 2m)
                {
                    lbl_zeroFillExplanation.Text = Resources.OSA200_Configuration_ZeroFillExplanation_2;
                }
            }
            catch (System.FormatException)
            {
                ;
            }
        }

        private void nud_cropFrom_LooseFocus(object sender, EventArgs e)
        {
            this.On_NudCrop_LooseFocus(nud_cropFrom);
        }

        private void nud_cropTo_LooseFocus(object sender, EventArgs e)
        {
            this.On_NudCrop_LooseFocus(nud_cropTo);
        }

        /// <summary>
        /// Allows a 0.01% margin beyond the limits, so two-decimal input near an edge is not
        /// flagged. For example, with Maximum 1700, values up to 1700.17 pass and 1700.2 shows the
        /// balloon; with Minimum 900, values down to 899.91 pass.
        /// </summary>
        private void On_NudCrop_LooseFocus(NumericUpDown nudControl)
        {
            var txtCtrl = (TextBox)nudControl.Controls[1];
            try
            {
                double inputValue = double.Parse(txtCtrl.Text);
                if (inputValue > (double)nudControl.Maximum * 1.0001 || inputValue < (double)nudControl.Minimum * 0.9999)
                {
                    txtCtrl.Select(0, txtCtrl.Text.Length);
                    var errorTxt = Resources.OSA200_ERROR_SpectrumCanOnlyBeCroppedWithin + FullMeasurableXAxisRange.ToString();
                    ballon_inputError.Show(errorTxt, nudControl, 5000);
                }
            }
            catch (System.FormatException)
            {
                ;
            }
        }

        /// <summary>
        /// Every selection change unchecks and hides both checkboxes, so CalculatePhaseSpectrum
        /// then reads false and NoiseFloorFile returns an empty string.
        /// </summary>
        private void PhaseCorrectionTypeChange(object sender, EventArgs e)
        {
            checkBox_CalculatePhaseSpectrum.Checked = false;
            checkBox_CalculatePhaseSpectrum.Visible = false;
            checkBox_UseNoiseFloor.Checked = false;
            checkBox_UseNoiseFloor.Visible = false;
        }

        private void checkBox_UseNoiseFloor_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// components owns the two ToolTip instances created in InitializeComponent, so disposing
        /// it releases them.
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
        /// Builds and places the child controls and wires their events. The smoothing and
        /// apodization item lists set here are replaced whenever the Setup methods run. The crop
        /// boxes show two decimal places, and zero-fill has CausesValidation off.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.lbl_zerofill = new Label();
            this.lbl_zeroFillExplanation = new Label();
            this.lbl_cropSpectrum = new Label();
            this.lbl_arrow = new Label();
            this.lbl_xAxisUnit = new Label();
            this.lbl_smoothing = new Label();
            this.lbl_smoothParam1_description = new Label();
            this.lbl_smoothParam2_description = new Label();
            this.lbl_phaseCorrections = new Label();
            this.nud_zeroFill = new NumericUpDown();
            this.nud_cropFrom = new NumericUpDown();
            this.nud_cropTo = new NumericUpDown();
            this.cb_smoothTypes = new ComboBox();
            this.cb_phaseCorrections = new ComboBox();
            this.nud_smoothParam1 = new NumericUpDown();
            this.nud_smoothParam2 = new NumericUpDown();
            this.ballon_inputError = new ToolTip(this.components);
            this.toolTipCtrl = new ToolTip(this.components);
            this.lbl_RangeInfo = new Label();
            this.label_Apodization = new Label();
            this.comboBox_Apodization = new ComboBox();
            this.checkBox_CalculatePhaseSpectrum = new CheckBox();
            this.comboBox_AcquisitionMode = new ComboBox();
            this.label_AcquisitionMode = new Label();
            this.checkBox_UseNoiseFloor = new CheckBox();
            ((ISupportInitialize)(this.nud_zeroFill)).BeginInit();
            ((ISupportInitialize)(this.nud_cropFrom)).BeginInit();
            ((ISupportInitialize)(this.nud_cropTo)).BeginInit();
            ((ISupportInitialize)(this.nud_smoothParam1)).BeginInit();
            ((ISupportInitialize)(this.nud_smoothParam2)).BeginInit();
            this.SuspendLayout();
            // 
            // lbl_zerofill
            // 
            this.lbl_zerofill.AutoSize = true;
            this.lbl_zerofill.Location = new Point(52, 25);
            this.lbl_zerofill.Name = "lbl_zerofill";
            this.lbl_zerofill.Size = new Size(77, 13);
            this.lbl_zerofill.TabIndex = 0;
            this.lbl_zerofill.Text = Resources.OSA200_Configuration_ZeroFillFactor;
            // 
            // lbl_zeroFillExplanation
            // 
            this.lbl_zeroFillExplanation.AutoSize = true;
            this.lbl_zeroFillExplanation.Location = new Point(241, 25);
            this.lbl_zeroFillExplanation.MaximumSize = new Size(250, 30);
            this.lbl_zeroFillExplanation.Name = "lbl_zeroFillExplanation";
            this.lbl_zeroFillExplanation.Size = new Size(231, 13);
            this.lbl_zeroFillExplanation.TabIndex = 1;
            this.lbl_zeroFillExplanation.Text = Resources.OSA200_Configuration_ZeroFillExplanation_0;
            // 
            // lbl_cropSpectrum
            // 
            this.lbl_cropSpectrum.AutoSize = true;
            this.lbl_cropSpectrum.Location = new Point(42, 70);
            this.lbl_cropSpectrum.Name = "lbl_cropSpectrum";
            this.lbl_cropSpectrum.Size = new Size(87, 13);
            this.lbl_cropSpectrum.TabIndex = 2;
            this.lbl_cropSpectrum.Text = Resources.OSA200_Configuration_CutSpectrumTo;
            // 
            // lbl_arrow
            // 
            this.lbl_arrow.AutoSize = true;
            this.lbl_arrow.Location = new Point(241, 70);
            this.lbl_arrow.Name = "lbl_arrow";
            this.lbl_arrow.Size = new Size(18, 13);
            this.lbl_arrow.TabIndex = 3;
            this.lbl_arrow.Text = Resources.Arrow;
            // 
            // lbl_xAxisUnit
            // 
            this.lbl_xAxisUnit.AutoSize = true;
            this.lbl_xAxisUnit.Location = new Point(352, 70);
            this.lbl_xAxisUnit.Name = "lbl_xAxisUnit";
            this.lbl_xAxisUnit.Size = new Size(35, 13);
            this.lbl_xAxisUnit.TabIndex = 4;
            this.lbl_xAxisUnit.Text = string.Empty;
            // 
            // lbl_smoothing
            // 
            this.lbl_smoothing.AutoSize = true;
            this.lbl_smoothing.Location = new Point(30, 162);
            this.lbl_smoothing.Name = "lbl_smoothing";
            this.lbl_smoothing.Size = new Size(99, 13);
            this.lbl_smoothing.TabIndex = 5;
            this.lbl_smoothing.Text = Resources.OSA200_Configuration_SpectrumSmooth;
            // 
            // lbl_smoothParam1_description
            // 
            this.lbl_smoothParam1_description.Location = new Point(136, 193);
            this.lbl_smoothParam1_description.Name = "lbl_smoothParam1_description";
            this.lbl_smoothParam1_description.Size = new Size(123, 23);
            this.lbl_smoothParam1_description.TabIndex = 6;
            this.lbl_smoothParam1_description.Text = string.Empty;
            this.lbl_smoothParam1_description.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbl_smoothParam2_description
            // 
            this.lbl_smoothParam2_description.Location = new Point(136, 225);
            this.lbl_smoothParam2_description.Name = "lbl_smoothParam2_description";
            this.lbl_smoothParam2_description.Size = new Size(123, 23);
            this.lbl_smoothParam2_description.TabIndex = 7;
            this.lbl_smoothParam2_description.Text = string.Empty;
            this.lbl_smoothParam2_description.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbl_phaseCorrections
            // 
            this.lbl_phaseCorrections.AutoSize = true;
            this.lbl_phaseCorrections.Location = new Point(41, 274);
            this.lbl_phaseCorrections.Name = "lbl_phaseCorrections";
            this.lbl_phaseCorrections.Size = new Size(88, 13);
            this.lbl_phaseCorrections.TabIndex = 8;
            this.lbl_phaseCorrections.Text = Resources.OSA200_Configuration_PhaseCorrection;
            // 
            // nud_zeroFill
            // 
            this.nud_zeroFill.CausesValidation = false;
            this.nud_zeroFill.Location = new Point(146, 23);
            this.nud_zeroFill.Name = "nud_zeroFill";
            this.nud_zeroFill.Size = new Size(84, 20);
            this.nud_zeroFill.TabIndex = 9;
            this.nud_zeroFill.Leave += new EventHandler(this.nud_zeroFill_LooseFocus);
            this.nud_zeroFill.LostFocus += new EventHandler(this.nud_zeroFill_LooseFocus);
            this.nud_zeroFill.ValueChanged += new EventHandler(this.nud_zeroFill_ValueChanged);
            // 
            // nud_cropFrom
            // 
            this.nud_cropFrom.DecimalPlaces = 2;
            this.nud_cropFrom.Location = new Point(146, 68);
            this.nud_cropFrom.Name = "nud_cropFrom";
            this.nud_cropFrom.Size = new Size(83, 20);
            this.nud_cropFrom.TabIndex = 10;
            this.nud_cropFrom.Leave += new EventHandler(this.nud_cropFrom_LooseFocus);
            this.nud_cropFrom.LostFocus += new EventHandler(this.nud_cropFrom_LooseFocus);
            // 
            // nud_cropTo
            // 
            this.nud_cropTo.DecimalPlaces = 2;
            this.nud_cropTo.Location = new Point(263, 68);
            this.nud_cropTo.Name = "nud_cropTo";
            this.nud_cropTo.Size = new Size(83, 20);
            this.nud_cropTo.TabIndex = 11;
            this.nud_cropTo.Leave += new EventHandler(this.nud_cropTo_LooseFocus);
            this.nud_cropTo.LostFocus += new EventHandler(this.nud_cropTo_LooseFocus);
            // 
            // cb_smoothTypes
            // 
            this.cb_smoothTypes.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_smoothTypes.FormattingEnabled = true;
            this.cb_smoothTypes.Items.AddRange(new object[] {
            "None",
            "Binomial",
            "Savitsky-Golay",
            "Fourier",
            "Moving Average",
            "Gaussian"});
            this.cb_smoothTypes.Location = new Point(146, 159);
            this.cb_smoothTypes.Name = "cb_smoothTypes";
            this.cb_smoothTypes.Size = new Size(121, 21);
            this.cb_smoothTypes.TabIndex = 12;
            this.cb_smoothTypes.SelectedIndexChanged += new EventHandler(this.cb_smoothTypes_SelectedIndexChanged);
            // 
            // cb_phaseCorrections
            // 
            this.cb_phaseCorrections.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_phaseCorrections.FormattingEnabled = true;
            this.cb_phaseCorrections.Location = new Point(146, 271);
            this.cb_phaseCorrections.Name = "cb_phaseCorrections";
            this.cb_phaseCorrections.Size = new Size(121, 21);
            this.cb_phaseCorrections.TabIndex = 13;
            this.cb_phaseCorrections.SelectedIndexChanged += new EventHandler(this.PhaseCorrectionTypeChange);
            // 
            // nud_smoothParam1
            // 
            this.nud_smoothParam1.Location = new Point(265, 195);
            this.nud_smoothParam1.Name = "nud_smoothParam1";
            this.nud_smoothParam1.Size = new Size(83, 20);
            this.nud_smoothParam1.TabIndex = 14;
            // 
            // nud_smoothParam2
            // 
            this.nud_smoothParam2.Location = new Point(265, 227);
            this.nud_smoothParam2.Name = "nud_smoothParam2";
            this.nud_smoothParam2.Size = new Size(83, 20);
            this.nud_smoothParam2.TabIndex = 15;
            // 
            // ballon_inputError
            // 
            this.ballon_inputError.ToolTipIcon = ToolTipIcon.Error;
            this.ballon_inputError.ToolTipTitle = "Error in input";
            // 
            // lbl_RangeInfo
            // 
            this.lbl_RangeInfo.AutoSize = true;
            this.lbl_RangeInfo.Location = new Point(146, 90);
            this.lbl_RangeInfo.Name = "lbl_RangeInfo";
            this.lbl_RangeInfo.Size = new Size(272, 13);
            this.lbl_RangeInfo.TabIndex = 16;
            this.lbl_RangeInfo.Text = string.Empty;
            // 
            // label_Apodization
            // 
            this.label_Apodization.AutoSize = true;
            this.label_Apodization.Location = new Point(67, 123);
            this.label_Apodization.Name = "label_Apodization";
            this.label_Apodization.Size = new Size(62, 13);
            this.label_Apodization.TabIndex = 17;
            this.label_Apodization.Text = Resources.OSA200_Configuration_Apodization;
            // 
            // comboBox_Apodization
            // 
            this.comboBox_Apodization.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_Apodization.FormattingEnabled = true;
            this.comboBox_Apodization.Items.AddRange(new object[] {
            "None",
            "Binomial",
            "Savitsky-Golay",
            "Fourier",
            "Moving Average",
            "Gaussian"});
            this.comboBox_Apodization.Location = new Point(146, 120);
            this.comboBox_Apodization.Name = "comboBox_Apodization";
            this.comboBox_Apodization.Size = new Size(121, 21);
            this.comboBox_Apodization.TabIndex = 18;
            // 
            // checkBox_CalculatePhaseSpectrum
            // 
            this.checkBox_CalculatePhaseSpectrum.AutoSize = true;
            this.checkBox_CalculatePhaseSpectrum.Location = new Point(286, 273);
            this.checkBox_CalculatePhaseSpectrum.Name = "checkBox_CalculatePhaseSpectrum";
            this.checkBox_CalculatePhaseSpectrum.Size = new Size(151, 17);
            this.checkBox_CalculatePhaseSpectrum.TabIndex = 19;
            this.checkBox_CalculatePhaseSpectrum.Text = Resources.OSA200_Configuration_CalculatePhaseSpectrum;
            this.checkBox_CalculatePhaseSpectrum.UseVisualStyleBackColor = true;
            this.checkBox_CalculatePhaseSpectrum.Visible = false;
            // 
            // comboBox_AcquisitionMode
            // 
            this.comboBox_AcquisitionMode.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_AcquisitionMode.FormattingEnabled = true;
            this.comboBox_AcquisitionMode.Items.AddRange(new object[] {
            "Single Sided"});
            this.comboBox_AcquisitionMode.Location = new Point(146, 312);
            this.comboBox_AcquisitionMode.Name = "comboBox_AcquisitionMode";
            this.comboBox_AcquisitionMode.Size = new Size(121, 21);
            this.comboBox_AcquisitionMode.TabIndex = 21;
            // 
            // label_AcquisitionMode
            // 
            this.label_AcquisitionMode.AutoSize = true;
            this.label_AcquisitionMode.Location = new Point(41, 317);
            this.label_AcquisitionMode.Name = "label_AcquisitionMode";
            this.label_AcquisitionMode.Size = new Size(88, 13);
            this.label_AcquisitionMode.TabIndex = 20;
            this.label_AcquisitionMode.Text = Resources.OSA200_Configuration_AcquisitionMode;
            // 
            // checkBox_UseNoiseFloor
            // 
            this.checkBox_UseNoiseFloor.AutoSize = true;
            this.checkBox_UseNoiseFloor.Location = new Point(286, 296);
            this.checkBox_UseNoiseFloor.Name = "checkBox_UseNoiseFloor";
            this.checkBox_UseNoiseFloor.Size = new Size(101, 17);
            this.checkBox_UseNoiseFloor.TabIndex = 22;
            this.checkBox_UseNoiseFloor.Text = Resources.OSA200_Configuration_UseNoiseFloor;
            this.checkBox_UseNoiseFloor.UseVisualStyleBackColor = true;
            this.checkBox_UseNoiseFloor.CheckedChanged += new EventHandler(this.checkBox_UseNoiseFloor_CheckedChanged);
            // 
            // SettingsPanel_SpectrumCalculation
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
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
            this.Size = new Size(510, 341);
            this.Load += new EventHandler(this.SettingsPanel_SpectrumCalculation_Load);
            ((ISupportInitialize)(this.nud_zeroFill)).EndInit();
            ((ISupportInitialize)(this.nud_cropFrom)).EndInit();
            ((ISupportInitialize)(this.nud_cropTo)).EndInit();
            ((ISupportInitialize)(this.nud_smoothParam1)).EndInit();
            ((ISupportInitialize)(this.nud_smoothParam2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
