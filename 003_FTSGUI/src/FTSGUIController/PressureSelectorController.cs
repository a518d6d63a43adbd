/*
 * Couples a numeric box with a unit combo for entering a pressure in one of four units.
 * RegisterControls must run before anything else. It wraps the box, bounds it to 0.0001..2000,
 * fills the combo with HectoPascals, AtmospherePressure, TorrPressure and PsiPressure, and only
 * then listens for unit changes. Switching units converts the shown number so that the pressure it
 * stands for stays the same. GetSelectedPressure converts the entry into whatever unit the caller
 * asks for.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using RalleLin;

using System.Diagnostics.CodeAnalysis;
namespace FTSGUIController
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1633:FileMustHaveHeader", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    internal class PressureSelectorController
    {
        private NumericUpdownControl m_inputBox;

        private System.Windows.Forms.ComboBox m_unitCombo;

        /// <summary>
        /// The unit the box value is currently expressed in. OnUnitChanged keeps it in step with
        /// the combo, and it is the source unit of the next conversion.
        /// </summary>
        private PressureUnit m_selectedUnit;

        public PressureSelectorController()
        {
        }

        public void RegisterControls(System.Windows.Forms.NumericUpDown inputBox, System.Windows.Forms.ComboBox unitCombo)
        {
            m_unitCombo = unitCombo;
            {
                NumericUpdownControl value = new NumericUpdownControl(inputBox);
                m_inputBox = value;
            }

            m_inputBox.Minimum = 0.0001;
            m_inputBox.Maximum = 2000;
            // The combo is filled and its first entry selected before the handler is attached.
            // This way the initial selection does not run OnUnitChanged while m_selectedUnit is
            // still unset.
            PopulateUnitBox();
            m_unitCombo.SelectedIndexChanged += OnUnitChanged;
            GC.KeepAlive(this);
        }

        public void SelectPressureValue(double value, PressureUnit unit)
        {
            // The unit is selected first because a change of unit converts the box value. Setting
            // the value afterwards keeps it as given, subject to the box's clamping.
            SelectUnit(unit);
            m_inputBox.Value = value;
            GC.KeepAlive(this);
        }

        public double GetSelectedPressure(PressureUnit preferredUnit)
        {
            double result;
            System.Windows.Forms.ComboBox uc = m_unitCombo;
            NumericUpdownControl _inputBox = m_inputBox;
            // The source unit is taken from the combo's selected item rather than from
            // m_selectedUnit. The value is then converted to preferredUnit.
            PhysicalValue value = new PhysicalValue(_inputBox.Value, (PressureUnit)((System.Windows.Forms.ComboBox)uc).SelectedItem);
            PhysicalValue pressure = ((Unit)preferredUnit).ConvertValueTo(value, double.MaxValue);
            result = pressure.value;
            GC.KeepAlive(this);
            return result;
        }

        public PressureUnit GetSelectedUnit()
        {
            return m_selectedUnit;
        }

        /// <summary>
        /// Compares each combo item with Unit.Equals and selects the first match. If no item
        /// matches, the selection is left unchanged.
        /// </summary>
        public void SelectUnit(PressureUnit wantedUnit)
        {
            foreach (PressureUnit unit in m_unitCombo.Items)
            {
                if (((Unit)wantedUnit).Equals((Unit)unit))
                {
                    m_unitCombo.SelectedItem = unit;
                    GC.KeepAlive(this);
                    break;
                }
            }

            GC.KeepAlive(this);
        }

        private void PopulateUnitBox()
        {
            m_unitCombo.Items.Clear();
            {
                PressureUnit[] units = new PressureUnit[4];
                {
                    units[0] = new HectoPascals();
                    units[1] = new AtmospherePressure();
                    units[2] = new TorrPressure();
                    units[3] = new PsiPressure();
                }

                m_unitCombo.Items.AddRange(units);
            }

            // Index 0 is the HectoPascals entry, so a freshly registered selector starts in that
            // unit.
            m_unitCombo.SelectedIndex = 0;
            m_selectedUnit = (PressureUnit)m_unitCombo.SelectedItem;
            GC.KeepAlive(this);
        }

        private void OnUnitChanged(object sender, System.EventArgs e)
        {
            PressureUnit oldUnit = m_selectedUnit;
            PressureUnit newUnit = (PressureUnit)m_unitCombo.SelectedItem;
            // Converts the number from the previous unit to the new one, then records the new
            // unit. The converted value is clamped to 0.0001..2000 when it is written back.
            double newValue = ((YAxisUnit)newUnit).ConvertValueTo(m_inputBox.Value, (Unit)oldUnit, double.MaxValue);
            m_inputBox.Value = newValue;
            m_selectedUnit = newUnit;
        }
    }
}
