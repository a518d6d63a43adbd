using System;
using System.Linq;
using System.Windows.Forms;
using RalleLin.UserInterface;


namespace DataPlot
{
    // This class contains logic, but not the UserInterface.
    public class AxisOptionDialog_Logic
    {
        #region Variable declaration

        // This member is used to override buggy updating method of
        // NumericUpDown.
        public NumericUpDown m_lastModifiedNud;
        public NumericUpDown m_curModifiedNud;

        // Fore diplay purpose, we convert the unit into like microWatt.
        // In this scale, the original value should be multiplied by 10^6(or times m_order).
        private double m_order;
        private decimal m_divisionInv;
        private decimal m_divisionDec;

        // Output display values
        private double m_axisMax;
        private double m_axisMin;
        private double m_axisMinLimit;
        private double m_axisMaxLimit;
        private int m_axisDivNum;
        private bool m_lockedAxis;

        // Input dialog text
        private string m_dlgText;

        // Units
        private string m_unit;
        private string m_diffUnit;

        // Display
        private bool m_showTickMarks;

        // Controls
        private NumericUpDown m_nudMinValue;
        private NumericUpDown m_nudMaxValue;
        private NumericUpDown m_nudDivValue;
        private NumericUpDown m_nudCenterValue;
        private NumericUpDown m_nudSpanValue;
        private NumericUpDown m_nudGridDensityValue;
        private bool m_fUsePrefix;
        private int m_prefixOrder;
        private int m_inputPrefixOrder;
        #endregion

        #region Constructor
        public AxisOptionDialog_Logic(int inputPrefixOrder, int prefixOrder, bool usePrefix, int axisDivNum)
        {
            double temp = 1;
            this.m_fUsePrefix = usePrefix;
            this.m_prefixOrder = prefixOrder;
            this.m_inputPrefixOrder = inputPrefixOrder;

            m_axisMinLimit = -1000000000;
            m_axisMaxLimit = +1000000000;
            // The division count is clamped to 0..1000, the same range the grid density control
            // accepts.
            m_axisDivNum = Math.Min(1000, Math.Max(0, axisDivNum));
            m_lastModifiedNud = null;

            // Scale from input units to display units, 10^(input order - display order); e.g.
            // input order 0 and display order -6 give 10^6, so 0.002 W shows as 2000 µW.
            m_order = Math.Pow(10, m_inputPrefixOrder - m_prefixOrder);
            switch (m_axisDivNum)
            {
                // Zero divisions would make the reciprocal undefined, so both factors fall back to
                // 1.
                case 0:
                    m_divisionInv = (decimal)temp;
                    m_divisionDec = (decimal)temp;
                    break;
                default:
                    // Reciprocal of the division count, computed in float; e.g. 4 divisions give
                    // 0.25.
                    m_divisionInv = (decimal)(1.0f / (float)m_axisDivNum);
                    m_divisionDec = (decimal)m_axisDivNum;
                    break;
            }
        }
        #endregion

        #region Setup
        public void SetAxisLimits(double axisMinLimit, double axisMaxLimit)
        {
            // Limits are scaled into display units by m_order in both branches, the same as AxisMin
            // and AxisMax.
            if (m_fUsePrefix)
            {
                m_axisMinLimit = m_order * axisMinLimit;
                m_axisMaxLimit = m_order * axisMaxLimit;
            }
            else
            {
                m_axisMinLimit = m_order * axisMinLimit;
                m_axisMaxLimit = m_order * axisMaxLimit;
            }
        }

        public void SetUnit(string u, string dU)
        {
            m_unit = u;
            m_diffUnit = dU;
        }

        public void SetUnit(string u)
        {
            m_unit = u;
            m_diffUnit = u;
        }

        public void RegisterMinMaxSelectors(NumericUpDown nudMinValue, NumericUpDown nudMaxValue, NumericUpDown nudDivisions)
        {
            m_nudMinValue = nudMinValue;
            m_nudMaxValue = nudMaxValue;
            m_nudDivValue = nudDivisions;
            InitControl_Min(nudMinValue);
            InitControl_Max(m_nudMaxValue);
            InitControl_Divisions(m_nudDivValue);
        }

        public void RegisterCenterSpanSelectors(NumericUpDown centerValue, NumericUpDown spanValue)
        {
            m_nudCenterValue = centerValue;
            m_nudSpanValue = spanValue;
            InitControl_Center(centerValue);
            InitControl_Span(m_nudSpanValue);
        }

        public void RegisterGridDensitySelector(NumericUpDown gridDensityValue)
        {
            m_nudGridDensityValue = gridDensityValue;
            InitControl_GridDensity(gridDensityValue);
        }
        #endregion

        #region Set variables
        // Shows when dialog Opens. Text changes depending on current card.
        public string Text { set { m_dlgText = value; } }

        // Get or set method of each variable
        public double AxisMax { set { m_axisMax = m_order * value; } get { return m_axisMax; } }
        /// <summary>
        /// The value passed in is in input units and is stored in display units; e.g. with m_order
        /// 10^6, 0.5 is stored as 500000.
        /// </summary>
        public double AxisMin { set { m_axisMin = m_order * value; } get { return m_axisMin; } }

        public bool LockedAxis { set { m_lockedAxis = value; } get { return m_lockedAxis; } }

        public bool ShowTickMarks { get { return m_showTickMarks; } set { m_showTickMarks = value; } }


        /// <summary>
        /// The uint is stored as int, so values above int.MaxValue wrap to negative.
        /// </summary>
        public uint DivisionNum { set { m_axisDivNum = (int)value; m_divisionInv = (m_axisDivNum == 0) ? 1m : (decimal)(1.0f / (float)m_axisDivNum); m_divisionDec = (m_axisDivNum == 0) ? 1m : (decimal)m_axisDivNum; } get { return (uint)m_axisDivNum; } }

        public double CurrentOrderOfMagnitude
        {
            get
            {
                return m_order;
            }
        }

        #endregion

        #region Overridden Call Methods
        public DialogResult ShowDialog(Control parent)
        {
            DialogResult drRet;

            using (AxisOptionDialog dlg = new AxisOptionDialog())
            {
                // The dialog gets this instance so its controls read and write this state, and the
                // using block disposes the form once it closes.
                dlg.m_logic = this;

                dlg.Text = m_dlgText;
                dlg.StartPosition = FormStartPosition.CenterParent;
                drRet = dlg.ShowDialog(parent);
            }
                  
            return drRet;

        }
        #endregion

        #region Initialization Method
        // Initialize Min numeric up-down button.
        public void InitControl_Min(NumericUpDown minCtrl)
        {
            if (null == minCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            // Limits go in before Value, because assigning a Value outside Minimum..Maximum throws
            // ArgumentOutOfRangeException.
            minCtrl.Minimum = (decimal)m_axisMinLimit;
            minCtrl.Maximum = (decimal)m_axisMaxLimit;

            // It is important to restrict the range of setting values,
            // because the duration of execution time between "Value" setter and
            // "m_axisMax" is calibrated in this way (below).
            try
            {
                minCtrl.Value = (decimal)m_axisMin;
            }
            catch
            {
                // A stored minimum outside the limits, or too large for decimal, falls back to the
                // lower limit.
                minCtrl.Value = minCtrl.Minimum;
            }

        }

        // Initialize Max numeric up-down button.
        public void InitControl_Max(NumericUpDown maxCtrl)
        {
            if (null == maxCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            maxCtrl.Minimum = (decimal)m_axisMinLimit;
            maxCtrl.Maximum = (decimal)m_axisMaxLimit;

            // It is important to restrict the range of setting values,
            // becuase the duration of execution time between "Value" setter and
            // "m_axisMin" is calibrated in this way (below).
            try
            {
                maxCtrl.Value = (decimal)(m_axisMax);
            }
            catch
            {
                // A stored maximum that cannot be shown falls back to the upper limit.
                maxCtrl.Value = maxCtrl.Maximum;
            }
        }

        // Initialize Center numeric up-down button.
        public void InitControl_Center(NumericUpDown centerCtrl)
        {
            const double HALF_OF_SPAN = 0.5;
            if (null == centerCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            centerCtrl.Minimum = (decimal)m_axisMinLimit;
            centerCtrl.Maximum = (decimal)m_axisMaxLimit;

            // It is important to restrict the range of setting values,
            // becuase the duration of execution time between "Value" setter and
            // "m_axisMin" is calibrated in this way (below).            
            try
            {
                // Center is the midpoint of the range; e.g. min 2 and max 6 give 4.
                centerCtrl.Value = (decimal)((m_axisMax + m_axisMin) * 0.5);
            }
            catch
            {
                // Fallback is the midpoint of the limits; e.g. -10..10 gives 0.
                centerCtrl.Value = (centerCtrl.Minimum + centerCtrl.Maximum) * (decimal)HALF_OF_SPAN;
            }
        }

        // Initialize Span numeric up-down button.
        public void InitControl_Span(NumericUpDown spanCtrl)
        {
            if (null == spanCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }
            spanCtrl.Minimum = 0;
            // The widest span that fits covers the whole allowed range; e.g. limits -10..10 allow
            // a span of 20.
            spanCtrl.Maximum = (decimal)(m_axisMaxLimit - m_axisMinLimit);

            // It is important to restrict the range of setting values,
            // becuase the duration of execution time between "Value" setter and
            // "m_axisMin" is calibrated in this way (below).
            try
            {
                double upper = m_axisMax;
                double lower = m_axisMin;
                // If the current range goes past either limit, the span shows the full width
                // instead of the real difference.
                if (upper > m_axisMaxLimit ||
                    lower < m_axisMinLimit)
                {
                    spanCtrl.Value = spanCtrl.Maximum;
                }else
                {
                    spanCtrl.Value = (decimal)(upper - lower);
                }
            }
            catch
            {
                spanCtrl.Value = spanCtrl.Maximum;
            }
        }

        // Initialize Divisions numeric up-down button.
        public void InitControl_Divisions(NumericUpDown divCtrl)
        {
            if (null == divCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }
            divCtrl.Minimum = 0;
            // NOTE: The maximum is determined from others.

            // It is important to restrict the range of setting values,
            // becuase the duration of execution time between "Value" setter and
            // "m_axisMin" is calibrated in this way (below).            
            try
            {
                // Shows the size of one division, range divided by count; e.g. range 10 with 4
                // divisions gives 2.5. If the count is 0, the factor is 1 and the whole range is
                // shown.
                divCtrl.Value = m_divisionInv * (decimal)(this.m_axisMax - this.m_axisMin);
            }
            catch
            {
                divCtrl.Value = divCtrl.Minimum;
            }
        }

        // Initialize Grid Density numeric up-down button.
        public void InitControl_GridDensity(NumericUpDown gridCtrl)
        {
            int gridMinimum = 0;
            int gridMaximum = 1000;
            int gridDefault = 10;  // An original value should be set depending on various reasons. (eg. include 0 or 1)

            if (null == gridCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            // Minimum = Number of Divisions minimum
            gridCtrl.Minimum = gridMinimum;

            // Maximum = 1000
            gridCtrl.Maximum = gridMaximum;

            // Value = Number of Divisions
            try
            {
                // The stored division count is used as the grid density, and 10 is used if it
                // falls outside 0..1000.
                gridCtrl.Value = m_axisDivNum;
            }

            // If value is out of range, set the value to be 10
            catch
            {
                gridCtrl.Value = gridDefault;
            }
        }

        // Initialize Locked Axes check box.
        public void InitControl_LockedAxis(CheckBox cbLock)
        {
            if (null == cbLock)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            cbLock.Checked = m_lockedAxis;
        }

        // Initialize Show Min/Max Radio Button.
        public void InitControl_ShowMinMax(RadioButton rb)
        {
            if (null == rb)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            // The min/max button is the complement of the tick marks button, so exactly one of the
            // two ends up checked.
            bool fShowMinMax = (m_showTickMarks ? false : true);
            rb.Checked = fShowMinMax;

        }

        // Initialize Show Tick Marks Radio Button.
        public void InitControl_ShowTickMarks(RadioButton rb)
        {
            if (null == rb)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }
            rb.Checked = m_showTickMarks;

        }
        #endregion

        #region On-User-Action methods

        // These methods respond to user's action.
        public void OnUserChangeSpanValue(NumericUpDown centerCtrl, NumericUpDown spanCtrl)
        {
            // Called when span
            UpdateModifiedNud(spanCtrl);
            
            // We will update the center value anyway.
            OnUserChangeCenterValue(centerCtrl, spanCtrl);
        }


        public void OnUserChangeCenterValue(NumericUpDown centerCtrl, NumericUpDown spanCtrl)
        {
            if (null == centerCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            if (null == spanCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            // Called when center.
            UpdateModifiedNud(centerCtrl);

            
            // Maybe there are numeric errors.
            decimal currentCenter = centerCtrl.Value;
            // The span may not push either edge past a limit, so it is capped at twice the
            // distance from the center to the nearer bound; e.g. center 3 with limits -10..10
            // gives min(13, 7) * 2 = 14.
            decimal arrayLimit = Math.Min(currentCenter - centerCtrl.Minimum, centerCtrl.Maximum - centerCtrl.Value) * 2;
            if (spanCtrl.Value > arrayLimit) spanCtrl.Value = arrayLimit;
        }


        // This will update displayed numeric up-down value related to the item you modify.
        // E.g. if you modify the minMax, Number of Divisions will be updated.
        public void UpdateMinMaxControls(NumericUpDown minCtrl, NumericUpDown maxCtrl, NumericUpDown gridCtrl, NumericUpDown divCtrl)
        {
            int maxTicksToShow = 0;
            if (null == minCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            if (null == maxCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            if (null == gridCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            if (null == divCtrl)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }

            // A density above zero gives the size of one division; e.g. range 10 with density 5
            // gives 2. At zero the whole range counts as one division.
            decimal range = maxCtrl.Value - minCtrl.Value;
            if (gridCtrl.Value > (decimal)maxTicksToShow)
            {
                // Under the restrictions of min and max, the value of divisions is updated from
                // updated minmax.
                decimal divNumber = range / gridCtrl.Value;
                WinFormUtil.SetValueOfNud(divCtrl, divNumber);

            }
            else
            {
                WinFormUtil.SetValueOfNud(divCtrl, range);
            }

        }

        #endregion

        #region Update actual variables methods.
        // Following methods change actual variables.

        // This method should be bind with "OK" button of the dialog.
        public void SetDisplayRange_MinMax(double minValue, double maxValue, int numberOfGridLines)
        {
            // Conversion from display coordinate to internal coordinate.
            m_axisMin = Math.Pow(10, -(m_inputPrefixOrder - m_prefixOrder)) * minValue;
            m_axisMax = Math.Pow(10, -(m_inputPrefixOrder - m_prefixOrder)) * maxValue;

            // At least one grid line is kept, so the stored count is never 0 after this call.
            m_axisDivNum = Math.Max(1,numberOfGridLines);

        }

        public void SetDisplayRange_CenterSpan(decimal center, decimal range)
        {
            // Center and span are converted back to min and max; e.g. center 4 and span 4 give
            // 2..6 before scaling.
            double rate = Math.Pow(10, -(m_inputPrefixOrder - m_prefixOrder));
            double centerDouble = (double)center * rate;
            double rangeDouble = (double)range * rate;
            double halfRange = rangeDouble * 0.5;
            m_axisMin = centerDouble - halfRange;
            m_axisMax = halfRange + centerDouble;
            
        }

        public void SetLockedAxis(bool lockedAxis)   // Set value on logic - get value from control
        {
            m_lockedAxis = lockedAxis;
        }

        public void SetGridDensity(decimal Value)
        {
            // The fractional part of the decimal is dropped.
            m_axisDivNum = (int)Value;
        }
        public void SetShowTickMarks(bool Value)
        {
            m_showTickMarks = Value;
        }
        #endregion

        #region Get Current Parameters
        public string GetUnitString()
        {
            if (m_fUsePrefix)
            {
                string prefix = RalleLin.Unit.GetSIPrefix(m_prefixOrder);
                string u = m_unit;
                return prefix + u;
            }
            else
            {
                // Without a prefix, a nonzero order is written as a power of ten; e.g. order 3
                // gives "10^{3} W". InvariantCulture keeps the digits and minus sign the same
                // whatever the locale.
                if (Math.Abs(m_prefixOrder) < 1.0)
                {
                    return m_unit;
                }
                else
                {
                    return "10^{" + m_prefixOrder.ToString(System.Globalization.CultureInfo.InvariantCulture.NumberFormat) + "} " + m_unit;
                }
            }
        }
        public string GetDivisionUnitString()
        {
            if (m_fUsePrefix)
            {
                string prefix = RalleLin.Unit.GetSIPrefix(m_prefixOrder);
                string u = m_diffUnit;
                // The division label pairs the same prefix with the difference unit; e.g.
                // "µW/Div".
                string ret = prefix + u + "/Div";
                return ret;
            }
            else
            {
                // Without a prefix, no power of ten is added to the division label, even when the
                // order is nonzero.
                return m_diffUnit + "/Div";
            }
        }

        public int GetCurrentPrefixOrder()
        {
            return this.m_prefixOrder;
        }

        public int GetInputPrefixOrder()
        {
            return m_inputPrefixOrder;
        }

        public bool IsPrefixEnabled()
        {
            return this.m_fUsePrefix;
        }

        #endregion

        public void OnCancel()
        {
            // The range given before the dialog is converted back from display units, so callers
            // receive it as they passed it in.
            m_axisMin = Math.Pow(10, -(m_inputPrefixOrder - m_prefixOrder)) * m_axisMin;
            m_axisMax = Math.Pow(10, -(m_inputPrefixOrder - m_prefixOrder)) * m_axisMax;
        }
        private void UpdateModifiedNud(NumericUpDown newNud)
        {
            // History moves only when a different control is edited, so repeated edits of one
            // control keep the earlier control in m_lastModifiedNud.
            if (m_curModifiedNud != newNud)
            {
                m_lastModifiedNud = m_curModifiedNud;
                m_curModifiedNud = newNud;
            }
        }
        private void CheckControlIsNotNull(Control controlToCheck)
        {
            if (null == controlToCheck)
            {
                throw new ArgumentException("Null Control passed to AxisOptionDialog.");
            }
        }
    }
}
