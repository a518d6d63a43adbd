/*
 * Converts a spectral resolution between x-axis units in two steps: SpectralResolution first turns
 * it into a width in wavenumbers, then turns that width into a width in the target unit.
 * SetupResolutionControls binds the dialog's controls, fills the unit lists and sets defaults. It
 * then attaches handlers, so any later change to a value or unit reruns UpdateResult. For
 * wavelength units, the position spinner gives the spectral point at which the width is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using System.Windows.Forms;


namespace FTSGUIController.MathDialog
{
    class UnitConversionController_Resolution : UnitConversionController_XAxisUnits
    {
        #region Members
        /// <summary>
        /// Reference instances used only for the Equals comparisons in
        /// UpdateVisibilityOfResolutionPosition.
        /// </summary>
        static NanometersAir s_nmAir = new NanometersAir();
        static NanometersVacuum s_nmVac = new NanometersVacuum();

        /// <summary>
        /// These give the spectral point for wavelength-unit conversions, and the label is shown
        /// and hidden together with them.
        /// </summary>
        private NumericUpDown m_nud_ResPosition;
        private ComboBox m_cb_ResPositionUnit;
        private Label m_lbl_At;
        #endregion

        #region Public Methods

        public void SetupResolutionControls(NumericUpDown nud_InputRes, 
                                            ComboBox cbFromUnitRes,
                                            NumericUpDown nud_ResPosition,
                                            ComboBox cbResPositionUnit,
                                            TextBox lbl_AnswerRes, 
                                            ComboBox cbToUnitRes, 
                                            Label lbl_At)
        {
            m_nud_Input = nud_InputRes;
            m_cbFromUnit = cbFromUnitRes;
            m_nud_ResPosition = nud_ResPosition;
            m_cb_ResPositionUnit = cbResPositionUnit;
            m_lbl_Answer = lbl_AnswerRes;
            m_cbToUnit = cbToUnitRes;
            m_lbl_At = lbl_At;

            // All three lists are filled from the units allowed in the spectrum view, so the
            // SelectedIndex values set below refer to positions in that list.
            m_cbFromUnit.Items.AddRange(XAxisUnits.AllowedXUnitInView(DisplayView.Spectrum));
            m_cbToUnit.Items.AddRange(XAxisUnits.AllowedXUnitInView(DisplayView.Spectrum));
            m_cb_ResPositionUnit.Items.AddRange(XAxisUnits.AllowedXUnitInView(DisplayView.Spectrum));

            m_environment = new AtmosphericEnvironment();

            
            m_nud_Input.DecimalPlaces = 10;
            m_nud_Input.Minimum = 0;
            m_nud_Input.Maximum = 1000000000000;
            m_nud_Input.Value = 1;


            m_nud_ResPosition.DecimalPlaces = 10;
            m_nud_ResPosition.Minimum = 0;
            m_nud_ResPosition.Maximum = 1000000000000;
            m_nud_ResPosition.Value = 632.816M;

            

            // Defaults are set before any handler is attached, so none of these assignments
            // triggers UpdateResult; the two explicit calls at the end do the first refresh.
            m_cbFromUnit.SelectedIndex = 4;

            m_cbToUnit.SelectedIndex = 0;

            m_cb_ResPositionUnit.SelectedIndex = 0;

            m_nud_ResPosition.ValueChanged += new EventHandler(OnUpdateValue);
            m_nud_Input.ValueChanged += new EventHandler(OnUpdateValue);
            m_cbToUnit.SelectedIndexChanged += new EventHandler(OnUnitChange);
            m_cbFromUnit.SelectedIndexChanged += new EventHandler(OnUnitChange);
            m_cb_ResPositionUnit.SelectedIndexChanged += new EventHandler(OnUnitChange);

            UpdateVisibilityOfResolutionPosition();
            UpdateResult();
        }

        /// <summary>
        /// Converts the input resolution into the target unit, passing through wavenumbers.
        /// </summary>
        public override void UpdateResult()
        {
            Unit from = m_cbFromUnit.SelectedItem as Unit;
            Unit to = m_cbToUnit.SelectedItem as Unit;
            Unit at = m_cb_ResPositionUnit.SelectedItem as Unit;
            try
            {
                // Each step builds its own SpectralResolution with the shared environment, and a
                // failure in either step leaves a message in place of a number.
                double resolutionInWavenumbers = ConvertResolutionToWavenumbers(from, at);
                DisplayResult(ConvertResolutionFromWavenumbers(resolutionInWavenumbers, to, at));
            }
            // SpectralResolution refuses units it has no resolution formula for; the answer box
            // then tells why.
            catch (Exception ex) when (ex is ConversionException || ex is ArgumentException || ex is NotImplementedException)
            {
                m_lbl_Answer.Text = ex.Message;
            }
        }

        public double InputLocation
        {
            get
            {
                return (double)m_nud_ResPosition.Value;
            }
        }
        #endregion

        #region Private Methods
        void OnUnitChange(object sender, EventArgs e)
        {
            // Update display if in a / b region or out
            UpdateVisibilityOfResolutionPosition();
            UpdateResult();
        }

        void OnUpdateValue(object sender, EventArgs e)
        {
            UpdateResult();
        }

        //WHen the from unit or to unit is in air or vacuum, a location for the result must also be specified as the conversion
        //needs to pass through straight wavenumber.
        private double ConvertResolutionToWavenumbers(Unit from, Unit at)
        {
            SpectralResolution res = new SpectralResolution(Double.MaxValue);  //location is unknown
            res.SetEnvironment(m_environment);
            // For a wavelength unit, the position is passed through from.ConvertValueTo with at as
            // the source unit. The result goes to the overload that takes a position; other units
            // use the overload without one and ignore InputLocation.
            if (UnitProperties.IsWavelengthUnit(from))
            {
                double at_in_wavenumbers = from.ConvertValueTo(InputLocation, at, Double.MaxValue);   //location is unknown
                return res.CalculateResolutionInWavenumber(InputValue, at_in_wavenumbers, from);
            }
            return res.CalculateResolutionInWavenumber(InputValue, from);
        }

        private double ConvertResolutionFromWavenumbers(double resolutionInWavenumber, Unit to, Unit at)
        {
            SpectralResolution res = new SpectralResolution(Double.MaxValue);  //location is unknown
            res.SetEnvironment(m_environment);
            // Mirrors ConvertResolutionToWavenumbers, with the to unit as the receiver of the
            // position conversion and as the unit of the returned width.
            if (UnitProperties.IsWavelengthUnit(to))
            {
                double at_in_wavenumbers = to.ConvertValueTo(InputLocation, at, Double.MaxValue);   //location is unknown
                return res.CalculateResolution(resolutionInWavenumber, at_in_wavenumbers, to);
            }
            return res.CalculateResolution(resolutionInWavenumber, to);
        }

        /// <summary>
        /// Resolution position is relevant when converting between Vac and Air
        /// </summary>
        private void UpdateVisibilityOfResolutionPosition()
        {
            Unit from = m_cbFromUnit.SelectedItem as Unit;
            Unit to = m_cbToUnit.SelectedItem as Unit;
            // The two sides are compared with !=, which acts as exclusive or. NanometersAir to a
            // unit outside the pair gives true != false and shows the controls, while
            // NanometersAir to NanometersVacuum gives true != true and hides them.
            if ((from.Equals(s_nmAir) || from.Equals(s_nmVac)) != (to.Equals(s_nmAir) || to.Equals(s_nmVac)))
            {
                m_cb_ResPositionUnit.Visible = true;
                m_lbl_At.Visible = true;
                m_nud_ResPosition.Visible = true;
            }
            else
            {
                // Hiding only affects the display, and the conversions still read InputLocation
                // whenever a wavelength unit is selected.
                m_cb_ResPositionUnit.Visible = false;
                m_lbl_At.Visible = false;
                m_nud_ResPosition.Visible = false;
            }
        }
        #endregion
    }
}
