/*
 * Turns axis values into text. Subclasses produce the min, max, value, unit and division strings,
 * while this base class keeps the range and chooses a power-of-ten order and a fixed-point format
 * for it. Every SetMinMax recomputes the "F<n>" format and the prefix order from the new range, so
 * a change to IntegerDivision only reaches the format at the next SetMinMax. Integer and boolean
 * division modes exclude each other.
 */
using System;
using System.Linq;
using System.Globalization;

namespace GraphAxes
{
    abstract class DisplayString
    {
        private bool m_displayDivisionString;

        protected double m_graphMin;
        protected double m_graphMax;
        protected CultureInfo m_cultureInfo;
        protected bool m_useIntegerDivision;
        protected bool m_useBooleanDivision;
        protected bool m_usePrefix;
        protected int m_prefixOrder;
        protected int m_inputPrefixOrder;
        protected int m_ptGridDensity;
        protected string m_formatStr;
        protected string m_axesDescription;
        protected string m_axesUnit;
        protected string m_diffUnit;

        /// <summary>
        /// SetMinMax is not called here, so m_formatStr stays null until the first SetMinMax.
        /// </summary>
        public DisplayString()
        { 
            m_graphMin       = 0;
            m_graphMax       = 10;
            m_usePrefix      = false;
            m_displayDivisionString = true;
            m_axesDescription = string.Empty;
            m_axesUnit = string.Empty;
            m_useIntegerDivision = false;
            m_useBooleanDivision = false;
            m_cultureInfo = CultureInfo.InvariantCulture;
        }

        public virtual void SetMinMax(double graphMin, double graphMax)
        {
            m_graphMin = graphMin;
            m_graphMax = graphMax;

            UpdateFormatStr();
        }

        public virtual void SetDescription(string description)
        {
            m_axesDescription = description;
        }

        public virtual void SetUnit(string unit)
        { 
            m_axesUnit = unit;
        }

        public virtual void SetDifferentialUnit(string unit)
        {
            m_diffUnit = unit;
        }

        public virtual void SetGridDensity(int gridDensity)
        {
            m_ptGridDensity = gridDensity;
        }

        /// <summary>
        /// Setting either division mode to true clears the other one; setting it to false leaves
        /// the other one unchanged.
        /// </summary>
        public bool IntegerDivision
        {
            get
            {
                return m_useIntegerDivision;
            }
            set
            {
                m_useIntegerDivision = value;
                if (value == true)
                {
                    m_useBooleanDivision = false;
                }
            }
        }

        public bool DisplayDivisionString
        {
            get
            {
                return m_displayDivisionString;
            }
            set
            {
                m_displayDivisionString = value;
            }
        }

        public bool BooleanDivision
        {
            get
            {
                return m_useBooleanDivision;
            }
            set
            {
                m_useBooleanDivision = value;
                if (value == true)
                {
                    m_useIntegerDivision = false;
                }
            }
        }

        #region Abstract functions

        public abstract string GetMinString();

        public abstract string GetMaxString();

        public abstract string GetDivString();

        public abstract string GetValueString(double value);

        public abstract string GetUnitString();

        #endregion

        #region Protected functions

        /// <summary>
        /// Picks an SI exponent: floor(log10(|value|/2) + input order), lowered to the next
        /// multiple of 3 and clamped to the atto–exa range. Examples with input order 0: 4000 gives
        /// log10(2000) ≈ 3.3, so order 3; 1500 gives log10(750) ≈ 2.88, so order 2, lowered to 0.
        /// Because the value is halved, 2000 is the first value that reaches order 3.
        /// </summary>
        protected int GetPrefixOrder(double value)
        {
            int order = 0;

            double increaseOrder = m_inputPrefixOrder;
            order = (int)Math.Floor(Math.Log10(Math.Abs(value * 0.5)) + increaseOrder);

            // Always show a power of 3.
            if (order % 3 != 0)
            {
                // The C# remainder keeps the sign, so negative orders also step downward, e.g. −1
                // → −2 → −3.
                do
                {
                    order--;
                } while (order % 3 != 0);
            }// Else stay as is.


            if (order < (int)UnitPrefixOrders.atto)
            {
                order = (int)UnitPrefixOrders.atto;
            }
            else if (order > (int)UnitPrefixOrders.exa)
            {
                order = (int)UnitPrefixOrders.exa;
            }

            return order;
        }

        public int GetPrefixOrder()
        {
            return m_prefixOrder;
        }

        public int GetInputPrefixOrder()
        {
            return m_inputPrefixOrder;
        }

        public bool DoesUsePrefix()
        {
            return m_usePrefix;
        }

        public string GetUnit()
        {
            return m_axesUnit;
        }

        public string GetDifferentialUnit()
        {
            return m_diffUnit;
        }

        protected void UpdateFormatStr()
        {
            if (m_usePrefix)
            {
                // The larger absolute bound decides the prefix, so a negative range gets the same
                // prefix as its positive mirror.
                int prefixOrder = GetPrefixOrder(Math.Max(Math.Abs(m_graphMax), Math.Abs(m_graphMin)));
                m_prefixOrder = prefixOrder;

                // Rescales the range from the input order to the chosen order, so the decimal
                // count is based on the numbers that are actually shown.
                double normalize_factor = Math.Pow(10, m_inputPrefixOrder - prefixOrder);

                float max = (float)(m_graphMax * normalize_factor);
                float min = (float)(Math.Pow(10, m_inputPrefixOrder - m_prefixOrder) * m_graphMin);
                
                string formatStr = "F{0:D0}";

                // "F{0:D0}" with 2 yields "F2", a fixed-point format with two decimals.
                m_formatStr = string.Format(formatStr, GetNDigits((double)max - min));

            }
            else
            {
                double graphMax = Math.Max(Math.Abs(m_graphMin), Math.Abs(m_graphMax));

                // Without prefixes, bounds above 100000 or below 0.01 get a power-of-ten order.
                // Example: a bound of 250000 gives order 5, a scaled range of 0 to 2.5, and
                // GetNDigits(2.5) = 2, so the format is "F2".
                if ((graphMax > 100000) || (graphMax < 0.01))
                {
                    m_prefixOrder = (int)Math.Floor(Math.Log10(graphMax));
                }
                else
                {
                    m_prefixOrder = 0;
                }
                
                float max = (float)(Math.Pow(10, -m_prefixOrder) * m_graphMax);
                float min = (float)(Math.Pow(10, -m_prefixOrder) * m_graphMin);

                const string formatStr = "F{0:D0}";
                
                m_formatStr = string.Format(formatStr, GetNDigits((double)max - min));
            }
        }

        /// <summary>
        /// Decimals for a span: 2 − floor(log10|span|), which gives about three significant digits,
        /// e.g. 2.5 → 2, 50 → 1, 0.03 → 4. Spans of 100 or more get 0 decimals, and a zero span
        /// gets 2.
        /// </summary>
        protected int GetNDigits(double value)
        {
            // In case of using integer division
            if (m_useIntegerDivision)
            {
                return 0;
            }

            if (value == 0)
            {
                return 2;
            }

            if (Math.Abs(value) >= 100)
            {
                return 0;
            }
            return (2 - (int)Math.Floor(Math.Log10(Math.Abs(value))));
        }

        /// <summary>
        /// Gives 4 decimals for non-zero spans up to 100 and 2 for zero or larger spans, unless
        /// integer division forces 0.
        /// </summary>
        protected int GetNDigits_ScientificFormat(double value)
        {
             // In case of using integer division
            if (m_useIntegerDivision)
            {
                return 0;
            }

            if (value != 0 && !(Math.Abs(value) > 100))
            {
                return 4;
            }
            return 2;
        }

        /// <summary>
        /// The index is the order shifted by the exa value. Only every third index carries a
        /// letter, from "a" at 0 up to "E" at 36; every other index, including out-of-range ones,
        /// keeps the single-space default.
        /// </summary>
        protected string GetUnitPrefix(int prefixOrder)
        {
            string SIprefix = " ";

            int prefixIndex = prefixOrder + (int)GraphAxes.UnitPrefixOrders.exa;

            switch (prefixIndex)
            {
                case 0:
                    SIprefix = "a";
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    SIprefix = "f";
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    SIprefix = "p";
                    break;
                case 7:
                    break;
                case 8:
                    break;
                case 9:
                    SIprefix = "n";
                    break;
                case 10:
                    break;
                case 11:
                    break;
                case 12:
                    SIprefix = "µ";
                    break;
                case 13:
                    break;
                case 14:
                    break;
                case 15:
                    SIprefix = "m";
                    break;
                case 16:
                    break;
                case 17:
                    break;
                case 18:
                    /* none */
                    break;
                case 19:
                    break;
                case 20:
                    break;
                case 21:
                    SIprefix = "k";
                    break;
                case 22:
                    break;
                case 23:
                    break;
                case 24:
                    SIprefix = "M";
                    break;
                case 25:
                    break;
                case 26:
                    break;
                case 27:
                    SIprefix = "G";
                    break;
                case 28:
                    break;
                case 29:
                    break;
                case 30:
                    SIprefix = "T";
                    break;
                case 31:
                    break;
                case 32:
                    break;
                case 33:
                    SIprefix = "P";
                    break;
                case 34:
                    break;
                case 35:
                    break;
                case 36:
                    SIprefix = "E";
                    break;
                default:
                    break;
            }

            return SIprefix;
        }

        #endregion
    }
}
