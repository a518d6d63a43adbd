/*
 * Keeps a pair of numeric up-down controls for the lower and upper x limits in step with a unit
 * combo box. SetRange stores an allowed range and a selection converted into the allowed range's
 * unit, then writes limits and values to the controls. When another unit is picked, the handler
 * converts both the allowed bounds and the current values into it. These conversions use the
 * active trace's Raman excitation wavelength when one exists and double.MaxValue otherwise.
 * InitUnitSelector fills the combo, and TrySetSelectedRange applies a range only after checking
 * its unit and its bounds.
 */
using System;
using System.Windows.Forms;
using RalleLin;

namespace FTSGUIController
{
    public class TraceXRangeController
    {
        /// <summary>
        /// Exposed through SuppressUpdate; the unit handler sets it while it moves the controls'
        /// limits.
        /// </summary>
        private bool m_SuppressUpdate = false;

        protected ITraceCollection m_traceCollection;
        private Unit m_previousUnit = null;

        private NumericUpdownControl nud_xMin;
        private NumericUpdownControl nud_xMax;
        private ComboBox combo_xUnit;

        /// <summary>
        /// Limits of both controls; its unit is the one GetSelectedRange attaches to the current
        /// values.
        /// </summary>
        private XAxisRange m_allowedRange;
        private XAxisRange m_selectedRange;

        public TraceXRangeController(NumericUpDown xMin,
                                     NumericUpDown xMax,
                                     ComboBox xUnit,
                                     ITraceCollection traceCollection)
        {
            nud_xMin = new NumericUpdownControl(xMin);
            nud_xMax = new NumericUpdownControl(xMax);
            combo_xUnit = xUnit;
            m_traceCollection = traceCollection;
            // Wired here, but unit changes convert nothing until InitUnitSelector sets
            // m_previousUnit, since the handler does nothing while it is null.
            combo_xUnit.SelectedIndexChanged += new EventHandler(combo_xUnit_SelectedIndexChanged);
            GC.KeepAlive(this);
            return;
        }

        public XAxisRange GetSelectedRange()
        {
            // Pairs the controls' values with the allowed range's unit, so it must be read before
            // m_allowedRange is replaced by a converted range.
            XAxisRange ret = new XAxisRange(nud_xMin.Value, nud_xMax.Value, m_allowedRange.Unit);
            GC.KeepAlive(this);
            return ret;
        }

        public XAxisRange GetAllowedRange()
        {
            return m_allowedRange;
        }

        public void SetRange(XAxisRange allowedRange, XAxisRange selected)
        {
            // A selection without a unit falls back to the new allowed range, before the new
            // allowed range is checked.
            if (null == selected.Unit)
            {
                selected = allowedRange;
            }
            if (null == allowedRange.Unit)
            {
                throw new InvalidOperationException("Invalid call to TraceXRangeController, the allowed/selected range was not setup properly.");
            }

            // Incompatible units make the selection fall back to the whole allowed range;
            // otherwise the selection is converted into the allowed range's unit.
            if (!allowedRange.Unit.CanConvertTo(selected.Unit))
            {
                selected = allowedRange;
            }
            else
            {
                // excitation wavelength not available for trace being arranged
                double inputExcitationWavelength = double.MaxValue;
                // The MaxValue default is passed on when there is no collection, active trace or
                // spectrum.
                if (null != m_traceCollection && null != m_traceCollection.ActiveTrace() && null != m_traceCollection.ActiveTrace().Spectrum)
                {
                    inputExcitationWavelength = m_traceCollection.ActiveTrace().Spectrum.ExcitationWavelengthRaman;
                }
                selected = allowedRange.Unit.ConvertValueTo(selected, inputExcitationWavelength);
            }
            m_allowedRange = allowedRange;
            m_selectedRange = selected;

            // Each control gets its limits before its value, so the value is applied against the
            // new bounds.
            nud_xMin.Minimum = m_allowedRange.Low;
            nud_xMin.Maximum = m_allowedRange.High;
            nud_xMin.Value = m_selectedRange.Low;

            nud_xMax.Minimum = m_allowedRange.Low;
            nud_xMax.Maximum = m_allowedRange.High;
            nud_xMax.Value = m_selectedRange.High;
            GC.KeepAlive(this);
            return;
        }

        public void SetRange(XAxisRange allowedRange)
        {
            // Selects the whole allowed range.
            SetRange(allowedRange, allowedRange);
            return;
        }

        public void InitUnitSelector(Unit defaultUnit, DisplayView view)
        {
            Unit[] units = XAxisUnits.AllowedXUnitInView(view); 
            // Detached while the items are rebuilt, so clearing and preselecting do not run a
            // conversion against the previous unit.
            combo_xUnit.SelectedIndexChanged -= new EventHandler(combo_xUnit_SelectedIndexChanged);
            RalleLin.IRamanDevice[] ramanDevices = FTSGUI.GlobalData.DeviceManager().ListAll<RalleLin.IRamanDevice>();
            // True only when the settings give no usable excitation wavelength (MaxValue or 0) and
            // the manager lists no Raman device; in that case RamanWavenumber units are left out
            // of the combo.
            bool raman_mode =((FTSGUI.GlobalData.UserSettings().ExcitationWavelengthRaman_nm != double.MaxValue&&FTSGUI.GlobalData.UserSettings().ExcitationWavelengthRaman_nm!=0) || (null != ramanDevices && ramanDevices.Length != 0))?false:true;
            combo_xUnit.Items.Clear();
            for (int i = 0; i < units.Length; ++i)
            {
                Unit unit = units[i];

                RamanWavenumber raman=unit as RamanWavenumber;

                if ((raman is null)||!raman_mode )
                {
                    int index = combo_xUnit.Items.Add(unit);
                    if (unit.Equals(defaultUnit))
                    {
                        combo_xUnit.SelectedIndex = index;
                    }
                }
            }
            // A single unit leaves nothing to switch to, so the combo is disabled.
            combo_xUnit.Enabled = (combo_xUnit.Items.Count > 1) ? (true) : (false);
            combo_xUnit.SelectedIndexChanged += new EventHandler(combo_xUnit_SelectedIndexChanged);
            m_previousUnit = defaultUnit;
            // With the previous unit set, the handler is run once by hand so the controls move
            // into the selected unit; if nothing is selected it does nothing.
            combo_xUnit_SelectedIndexChanged(null, null);
        }

        public bool TrySetSelectedRange(XAxisRange attemptedRange)
        {
            if (null == attemptedRange.Unit)
            {
                GC.KeepAlive(this);
                return false;
            }
            // Kept to restore the combo if applying the values throws.
            object preState = combo_xUnit.SelectedItem;
            int unitIndex = FindUnitInCombo(attemptedRange.Unit);
            if (-1 == unitIndex)
            {
                GC.KeepAlive(this);
                return false;
            }
            // A unit that is listed in the combo but cannot be converted from the allowed unit is
            // rejected.
            if (!m_allowedRange.Unit.CanConvertTo(attemptedRange.Unit))
            {
                GC.KeepAlive(this);
                return false;
            }
            // excitation wavelength not available for trace being arranged
            double inputExcitationWavelength = double.MaxValue;
            if (null != m_traceCollection.ActiveTrace() && null != m_traceCollection.ActiveTrace().Spectrum)
            {
                inputExcitationWavelength = m_traceCollection.ActiveTrace().Spectrum.ExcitationWavelengthRaman;
            }
            XAxisRange convertedRange = m_allowedRange.Unit.ConvertValueTo(attemptedRange, inputExcitationWavelength);
            // The bounds check is done in the allowed unit: with an allowed range of 1000 to 1700,
            // an attempt that converts to 1200 to 1600 passes, and one that converts to 900 to
            // 1600 is rejected.
            if (convertedRange.Low < m_allowedRange.Low || convertedRange.High > m_allowedRange.High)
            {
                GC.KeepAlive(this);
                return false;
            }
            try
            {
                // Selecting the unit first runs the handler, which moves the limits into that
                // unit, so the values below can be given in the attempted unit.
                combo_xUnit.SelectedIndex = unitIndex;
                nud_xMin.Value = attemptedRange.Low;
                nud_xMax.Value = attemptedRange.High;
                return true;
            }
            catch (Exception)
            {
                // Restoring the earlier item runs the handler again, converting the limits back
                // into that unit.
                combo_xUnit.SelectedItem = preState;
                return false;
            }
        }

        public bool SuppressUpdate
        {
            get { return m_SuppressUpdate; }
            set { m_SuppressUpdate = value; }
        }

        private void combo_xUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs only with a unit selected and a previous unit known, so it has no effect before
            // InitUnitSelector.
            if ((null != combo_xUnit.SelectedItem as Unit) && (null != m_previousUnit))
            {
                Unit selectedUnit = combo_xUnit.SelectedItem as Unit;
                double inputExcitationWavelength = double.MaxValue;
                if (null != m_traceCollection && null != m_traceCollection.ActiveTrace() && null != m_traceCollection.ActiveTrace().Spectrum)
                {
                    inputExcitationWavelength = m_traceCollection.ActiveTrace().Spectrum.ExcitationWavelengthRaman;
                }
                XAxisRange convertedAllowedRange = selectedUnit.ConvertValueTo(m_allowedRange, inputExcitationWavelength);
                // Read before m_allowedRange changes, so the values carry the old unit and are
                // then converted.
                XAxisRange convertedSelectedRange = GetSelectedRange();
                XAxisRange convertedCurrentRange = selectedUnit.ConvertValueTo(convertedSelectedRange, inputExcitationWavelength);

                // SuppressUpdate reads true only while the limits move; it is cleared before the
                // values are set.
                m_SuppressUpdate = true;
                nud_xMin.Minimum = convertedAllowedRange.Low;
                nud_xMin.Maximum = convertedAllowedRange.High;

                nud_xMax.Minimum = convertedAllowedRange.Low;
                nud_xMax.Maximum = convertedAllowedRange.High;
                m_SuppressUpdate = false;

                nud_xMin.Value = convertedCurrentRange.Low;
                nud_xMax.Value = convertedCurrentRange.High;

                m_allowedRange = convertedAllowedRange;
                m_selectedRange = convertedCurrentRange;

                // m_previousUnit is only tested for null, so this just marks that a unit has been
                // applied.
                m_previousUnit = selectedUnit;
                return;
            }
            GC.KeepAlive(this);
            return;
        }
        private int FindUnitInCombo(Unit searchedUnit)
        {
            for (int index = 0; index < combo_xUnit.Items.Count; ++index)
            {
                Unit unit = combo_xUnit.Items[index] as Unit;
                // Units are matched by their ToInt value rather than by reference or Equals, and
                // the first match wins.
                if (unit.ToInt() == searchedUnit.ToInt())
                {
                    return index;
                }
            }
            GC.KeepAlive(this);
            return -1;
        }
    }
}
