/*
 * Lets the user choose an apodization index, optionally crop the interferogram at a maximum
 * optical path difference (OPD), and set a smoothing type with two parameters; the designer hides
 * and disables the smoothing controls. The owner fills the apodization list with SetupApodization
 * and the crop limits with SetupPossibleCropRange. The second call also stores the spectral unit
 * and wavelength bounds that GetResolutionText needs. Toggling the crop checkbox or changing the
 * max OPD rewrites the resolution label and the info label.
 */
using System;
using System.Windows.Forms;
using RalleLin.Devices.Configuration;
using RalleLin.UserInterface;

namespace RalleLin.Devices.OSA30X.Configuration
{
    public partial class SettingsPanel_InterferogramProcessing : UserControl, IOSAInterferogramProcessingSetupPanel
    {
        #region Variables

        public ISettingsPanelController Controller;
        #endregion

        public SettingsPanel_InterferogramProcessing()
        {
            InitializeComponent();
        }

        #region Apodization Setup

        /// <summary>
        /// Items are cleared first so repeated calls do not pile up entries. initialValue is an
        /// index into availableTypes; ComboBox throws ArgumentOutOfRangeException for an index
        /// outside the list other than -1.
        /// </summary>
        public void SetupApodization( string[] availableTypes, int initialValue )
        {
            cbApodization.Items.Clear();
            cbApodization.Items.AddRange(availableTypes);
            cbApodization.SelectedIndex = initialValue;
        }

        /// <summary>
        /// Reads -1 when nothing is selected.
        /// </summary>
        public int SelectedApodizationType
        {
            get
            {
                return cbApodization.SelectedIndex;
            }
            set
            {
                cbApodization.SelectedIndex = value;
            }
        }
        #endregion

        #region Interferogram Crop
        /// <summary>
        /// Call this before the resolution labels are shown, because GetResolutionText formats with
        /// the unit and wavelength bounds stored here. The lower bound of 0.015 cm equals the 150
        /// μm offset, which matches the fixed low cut-off of -0.015 cm in InterferogramCutRange.
        /// </summary>
        public void SetupPossibleCropRange( XAxisRange currentCropRange, XAxisRange fullMeasurableXAxisRange,
                                            Unit spectralUnit, double minWavelength, double maxWavelength )
        {
            _spectralUnit = spectralUnit;
            _minWavelength = minWavelength;
            _maxWavelength = maxWavelength;
            nudMaxOPD.Minimum = (decimal)0.015;
            nudMaxOPD.Maximum = (decimal) fullMeasurableXAxisRange.High;
            lbl_MinOPD_result.Text = (-150).ToString() + " μm";    // according to OSA handbook, the min_opd offset is equal to 150 μm.
            WinFormUtil.SetValueOfNud(nudMaxOPD, (decimal)currentCropRange.High);
        }

        /// <summary>
        /// Built on every read from the current spinner value and the fixed -0.015 cm cut-off, in
        /// centimeters. It is returned whether or not cropping is enabled;
        /// EnableCuttingTheInterferogram carries that choice separately.
        /// </summary>
        public XAxisRange InterferogramCutRange
        {
            get
            {
                double lowCutOff = -0.015;
                return new XAxisRange((double)nudMaxOPD.Value, lowCutOff, new Centimeter() );
            }
        }

        public bool EnableCuttingTheInterferogram
        {
            get
            {
                return cbCutInterferogram.Checked;
            }
            set
            {
                // Assigning a different value raises CheckedChanged, which refreshes both labels.
                cbCutInterferogram.Checked = value;
            }
        }
      

        /// <summary>
        /// The OPD spinner is editable only while cropping is on; both labels are recomputed so
        /// they follow the new mode.
        /// </summary>
        private void cbCutInterferogram_CheckedChanged( object sender, EventArgs e )
        {
            nudMaxOPD.Enabled = cbCutInterferogram.Checked;
            lbl_resolution_result.Text = GetResolutionText();
            lbl_CutIgram_info.Text = GetResolutionInformativeText();
        }
        #endregion


        #region Interferogram Smoothing
        /// <summary>
        /// The combo index serves as the smoothing type number, so the item order in the designer
        /// list must match SmoothType's numbering. The getter truncates both spinner values to int.
        /// </summary>
        public SmoothType InterferogramSmooth
        {
            get
            {
                return new SmoothType( cbISmoothType.SelectedIndex, 
                                       (int)nudISmoothParam1.Value, (int)nudISmoothParam2.Value );
            }
            set
            {
                cbISmoothType.SelectedIndex = value.Value;
                WinFormUtil.SetValueOfNud(nudISmoothParam1, new decimal(value.Parameter(0)) );
                WinFormUtil.SetValueOfNud(nudISmoothParam2, new decimal(value.Parameter(1)) );
            }
        }

        

        private void cbISmoothType_SelectedIndexChanged( object sender, EventArgs e )
        {
            // -1 means no selection. With None, both parameters are disabled and their previous
            // limits and values are kept.
            if(cbISmoothType.SelectedIndex == -1 || cbISmoothType.SelectedIndex == (int)SmoothType.None )
            {
                nudISmoothParam1.Enabled = false;
                nudISmoothParam2.Enabled = false;
                lbl_IParam1.Enabled = false;
                lbl_IParam2.Enabled = false;
                return;
            }
            else
            {
                nudISmoothParam1.Enabled = true;
                nudISmoothParam2.Enabled = true;
                lbl_IParam1.Enabled = true;
                lbl_IParam2.Enabled = true;
            }
            // The zero parameters are placeholders; this instance is used only to look up
            // descriptions and limits for the chosen type.
            SmoothType smoother = new SmoothType( cbISmoothType.SelectedIndex, 0, 0 );
            lbl_IParam1.Text = smoother.GetParameterDescription(0);
            lbl_IParam2.Text = smoother.GetParameterDescription(1);

            // Minimum and Maximum are set before Value, so the default lands inside the new range;
            // NumericUpDown throws if Value falls outside it.
            nudISmoothParam1.Minimum = (decimal)smoother.GetParameterMinimumValue(0);
            nudISmoothParam1.Increment = (decimal)smoother.GetParameterValueIncrement(0);
            nudISmoothParam1.Maximum = (decimal)smoother.GetParameterMaximumValue(0);
            nudISmoothParam1.Value = (decimal)smoother.GetParameterDefaultValue(0);

            nudISmoothParam2.Minimum = (decimal)smoother.GetParameterMinimumValue(1);
            nudISmoothParam2.Increment = (decimal)smoother.GetParameterValueIncrement(1);
            nudISmoothParam2.Maximum = (decimal)smoother.GetParameterMaximumValue(1);
            nudISmoothParam2.Value = (decimal)smoother.GetParameterDefaultValue(1);
        }
        #endregion


        private void nudMaxOPD_ValueChanged(object sender, EventArgs e)        
        {
            lbl_resolution_result.Text = GetResolutionText();
            lbl_CutIgram_info.Text = GetResolutionInformativeText();
        }

        /// <summary>
        /// Resolution is 1/(2·OPD) with OPD in cm. For example, 0.5 cm gives 1/(2·0.5) = 1.0. With
        /// cropping off, the 16 cm high-resolution OPD gives 1/32 = 0.03125. SpectralResolution
        /// then formats the number for the stored unit and wavelength range.
        /// </summary>
        private string GetResolutionText()
        {
            double resolution;

            if (cbCutInterferogram.Checked)
            {               
                resolution = 1.0 / (2.0 * (double)nudMaxOPD.Value);
            }
            else
            {
                double highResSetting = 16;  // in [cm]
                resolution = 1.0 / (2.0 * highResSetting);
            }
            SpectralResolution res = new SpectralResolution(0.0);
            return res.FormatResolution(resolution, _spectralUnit, _minWavelength, _maxWavelength);
        }


        /// <summary>
        /// The thresholds are checked in ascending order, and the first one not exceeded picks the
        /// message. For example, 0.8 cm skips the 0.25 branch and matches the ≤ 1 branch, which
        /// gives the Medium Low text with "0.800". An OPD above 16 cm falls through to an empty
        /// string.
        /// </summary>
        private string GetResolutionInformativeText()
        {
            double highResSetting = 16;  // in [cm]
            double mediumHighResSetting = 4;  // in [cm]
            double mediumLowResSetting = 1;  // in [cm]
            double lowResSetting = 0.25; // in [cm] = 2.5 mm 
            string opdText = nudMaxOPD.Value.ToString("0.000");
            if (!cbCutInterferogram.Checked)
            {
                return "Resolution valid for High Resolution setting which is when +" + highResSetting.ToString("0.000") + " cm OPD is available.";
            }
            if ((double)nudMaxOPD.Value <= lowResSetting)
            {
                return "Resolution valid for all Resolution settings";
            }
            if ((double)nudMaxOPD.Value <= mediumLowResSetting)
            {
                return "Resolution valid for Medium Low and higher Resolution settings which is when +" + opdText + " cm OPD is available.";
            } 
            if ((double)nudMaxOPD.Value <= mediumHighResSetting)
            {
                return "Resolution valid for Medium High and higher Resolution settings which is when +" + opdText + " cm OPD is available.";
            }
            if ((double)nudMaxOPD.Value <= highResSetting)
            {
                return "Resolution valid for High Resolution setting which is when +" + opdText + " cm OPD is available.";
            }
            return "";
            
        }

        
        private void SettingsPanel_InterferogramProcessing_Load( object sender, EventArgs e )
        {

        }

        
    }
}
