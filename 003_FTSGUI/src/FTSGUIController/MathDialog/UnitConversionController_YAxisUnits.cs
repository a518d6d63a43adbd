/*
 * Converts a power reading between four prefixed entries of MilliWatt and one PowerdBm entry. Each
 * list entry pairs a unit with a prefix factor. InputValue multiplies the typed number by the from
 * entry's factor, the unit conversion runs on that product, and Update divides the result by the
 * to entry's factor before showing it. Every change to the input or to either list reruns Update,
 * and choosing a log unit as the source widens the input range to negative values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RalleLin;


namespace FTSGUIController.MathDialog
{
    class UnitConversionController_YAxisUnits : UnitConversionController_Helper
    {
        #region Public Methods
        public void SetupYAxisControls(NumericUpDown nud_InputY,
                                       ComboBox cbFromUnitY, 
                                       TextBox lbl_AnswerY, 
                                       ComboBox cbToUnitY)
        {
            m_nud_Input = nud_InputY;
            m_cbFromUnit = cbFromUnitY;
            m_lbl_Answer = lbl_AnswerY;
            m_cbToUnit = cbToUnitY;

            // Each list gets its own array from GetYAxisUnitList, so the two lists never share
            // entry objects. The defaults pick the factor-1 MilliWatt entry as the source and
            // PowerdBm as the target.
            m_cbFromUnit.Items.AddRange(GetYAxisUnitList());
            m_cbFromUnit.SelectedIndex = 0;

            m_cbToUnit.Items.AddRange(GetYAxisUnitList());
            m_cbToUnit.SelectedIndex = 4;

            // This range suits the default linear source, and it is set here because the from-list
            // handler is attached only afterwards.
            m_nud_Input.DecimalPlaces = 10;
            m_nud_Input.Minimum = 0;
            m_nud_Input.Maximum = 10000000;
            m_nud_Input.Value = 1;

            m_nud_Input.ValueChanged += new EventHandler(nud_InputY_ValueChanged);
            m_cbToUnit.SelectedIndexChanged += new EventHandler(cbToUnitY_SelectedIndexChanged);
            m_cbFromUnit.SelectedIndexChanged += new EventHandler(cbFromUnitY_SelectedIndexChanged);
            Update();
        }

        /// <summary>
        /// Converts the input into the target unit and its extra prefix.
        /// </summary>
        public void Update()
        {
            UnitWithAdditionalPrefix from = m_cbFromUnit.SelectedItem as UnitWithAdditionalPrefix;
            UnitWithAdditionalPrefix to = m_cbToUnit.SelectedItem as UnitWithAdditionalPrefix;
            try
            {
                // Example: typing 5 with a from factor of 0.001 passes 0.005 to the conversion; if
                // that returns 0.005 and the to factor is 0.000001, 5000 is shown. Only
                // ConversionException is caught, so other exceptions propagate.
                DisplayResult(to.m_unit.ConvertValueTo(InputValue, from.m_unit, double.MaxValue) / to.m_prefixFactor);
            }
            catch (ConversionException ex)
            {
                m_lbl_Answer.Text = ex.Message;
            }
        }

        public override double InputValue
        {
            get
            {
                var input = base.InputValue;
                UnitWithAdditionalPrefix unit = m_cbFromUnit.SelectedItem as UnitWithAdditionalPrefix;

                // The factor scales the spinner value, so the spinner's Minimum and Maximum bound
                // the unscaled number, not the product.
                return unit.m_prefixFactor * input;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Index order matters because SetupYAxisControls selects entries 0 and 4 as defaults. The
        /// MilliWatt factors fall by steps of 1000.
        /// </summary>
        private UnitWithAdditionalPrefix[] GetYAxisUnitList()
        {
            UnitWithAdditionalPrefix[] arr = new UnitWithAdditionalPrefix[5];
                
            arr[0] = new UnitWithAdditionalPrefix(new MilliWatt(), 1);
            arr[1] = new UnitWithAdditionalPrefix(new MilliWatt(), 0.001);
            arr[2] = new UnitWithAdditionalPrefix( new MilliWatt(), 0.000001);
            arr[3] = new UnitWithAdditionalPrefix(new MilliWatt(), 0.000000001);
            arr[4] = new UnitWithAdditionalPrefix(new PowerdBm(), 1);
            
            return arr;
        }

        void cbFromUnitY_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (UnitProperties.IsLogUnit((m_cbFromUnit.SelectedItem as UnitWithAdditionalPrefix).m_unit))
            {
                // Log units can be negative, so the range becomes symmetric. Switching back to a
                // linear unit raises Minimum to 0, which makes NumericUpDown clamp a negative
                // Value to 0 and raise ValueChanged, so Update can run twice.
                m_nud_Input.Minimum = -10000000;
                m_nud_Input.Maximum = 10000000;
            }
            else
            {
                m_nud_Input.Minimum = 0;
                m_nud_Input.Maximum = 10000000;
            }

            Update();
        }

        void cbToUnitY_SelectedIndexChanged(object sender, EventArgs e)
        {
            Update();
        }

        void nud_InputY_ValueChanged(object sender, EventArgs e)
        {
            Update();
        }
        #endregion

        #region Nested Types
        private class UnitWithAdditionalPrefix
        {
            public Unit m_unit;
            /// <summary>
            /// Pre-multiplied as 1/prefix
            /// </summary>
            public double m_prefixFactor;
            public UnitWithAdditionalPrefix(Unit u, double prefix)
            {
                m_unit = u;
                m_prefixFactor = prefix;
            }

            /// <summary>
            /// Units that cannot take an SI prefix show their plain name. Otherwise the rounded
            /// log10 of the factor shifts the prefix order; for example, 0.001 gives -3, placing
            /// the label's prefix three orders below the unit's own.
            /// </summary>
            public override string ToString()
            {
                if (!m_unit.CanUseSIPrefix())
                    return m_unit.ToString();

                // Typically only PrefixOrder() is given but when we are using division, we have to reflect that on the string representation.
                int powerSubtracts = (int)Math.Round(Math.Log10(m_prefixFactor));
                // Could return Unit with prefix but we have the string representation - no need for extra objects
                return Unit.GetSIPrefix(m_unit.PrefixOrder() + powerSubtracts) + m_unit.ToStringWithoutPrefix();
            }


        }
        #endregion
    }
}
