/*
 * Produces the texts for a general numeric axis: the min and max values, the value of one division
 * and the description-with-unit caption. Numbers are scaled by a power of ten taken from
 * m_prefixOrder, or in prefix mode from its difference to m_inputPrefixOrder. They are then
 * formatted with the stored format string and culture. In boolean-division mode the ends read
 * "False" and "True", and the unit and division captions are empty. The constructor turns prefix
 * mode off.
 */
using System;
using System.Text;

namespace GraphAxes
{
    internal class DisplayString_General : GraphAxes.DisplayString
    {
        public DisplayString_General() 
        {
            m_usePrefix = false;
        }

        public override String GetMinString()
        {
            if (m_useBooleanDivision)
            {
                return "False";
            }
           return GetValueString(m_graphMin);
        }

        public override string GetMaxString()
        {
            if (m_useBooleanDivision)
            {
                return "True";
            }
            return GetValueString(m_graphMax);
        }

        /// <summary>
        /// Returns null when the grid density is not positive, unlike the empty string returned
        /// when the caption is turned off or in boolean mode. The division value is the axis range
        /// divided by the density. Example: GraphMin 0, GraphMax 5000, density 10 and m_prefixOrder
        /// 3 give 500, scaled to 0.5. That value is written with GetNDigits decimals, then " x
        /// 10^{3}", the unit and "/D".
        /// </summary>
        public override string GetDivString()
        {
            if (DisplayDivisionString && false == m_useBooleanDivision)
            {
                if (m_ptGridDensity <= 0d)
                {
                    return null;
                }
                StringBuilder strBuilder = new StringBuilder(20);
                double diff = (m_graphMax - m_graphMin) / m_ptGridDensity;
                if (m_usePrefix == true)
                {
                    // In prefix mode the division chooses its own prefix order from its value
                    // instead of using the axis's m_prefixOrder.
                    int prefix = GetPrefixOrder(diff);
                    diff = Math.Pow(10, m_inputPrefixOrder - prefix)*diff;
                    String format = String.Format("F{0:D0}", GetNDigits(diff));
                    strBuilder.Append(diff.ToString(format, m_cultureInfo));
                    strBuilder.Append(" ");
                    strBuilder.Append(GetUnitPrefix(prefix));
                }
                else
                {
                    diff = Math.Pow(10, -m_prefixOrder) * diff;
                    String format = String.Format("F{0:D0}", GetNDigits(diff));
                    strBuilder.Append(diff.ToString(format, m_cultureInfo));
                    if (0 != m_prefixOrder)
                    {
                        strBuilder.Append(" x 10^{");
                        strBuilder.AppendFormat("{0:D}", m_prefixOrder);
                        strBuilder.Append("}");
                    }
                    else
                    {
                        // Without an exponent, a space still separates the number from the unit.
                        strBuilder.Append(" ");
                    }
                }
                if (false == String.IsNullOrEmpty(m_diffUnit))
                {
                    strBuilder.Append(m_diffUnit);
                }

                strBuilder.Append("/D");

                String divStr = strBuilder.ToString();
                GC.KeepAlive(this);
                return divStr;
            }
            return String.Empty;
        }
        /// <summary>
        /// Builds "description [scale unit]", with brackets only when both description and unit are
        /// non-empty. With description Voltage, unit V and m_prefixOrder 3 outside prefix mode, it
        /// returns "Voltage [ x 10^{3}V]".
        /// </summary>
        public override String GetUnitString()
        {
            if (m_useBooleanDivision)
            {
                return string.Empty;
            }
            StringBuilder strBuilder = new StringBuilder(20);
            if (null != m_axesDescription && m_axesDescription.Length > 0)
            {
                strBuilder.Append(m_axesDescription);
            }

            if (!String.IsNullOrEmpty(m_axesUnit) && !String.IsNullOrEmpty(m_axesDescription))
            {
                strBuilder.Append(" [");
            }
            if (m_usePrefix == true)
            {
                strBuilder.Append(GetUnitPrefix(m_prefixOrder));
            }
            else if (0 != m_prefixOrder)
            {
                strBuilder.Append(" x 10^{");
                strBuilder.AppendFormat("{0:D}",m_prefixOrder);
                strBuilder.Append("}");
            }

            if (!String.IsNullOrEmpty(m_axesUnit))
            {
                strBuilder.Append(m_axesUnit);
            }

            if (!String.IsNullOrEmpty(m_axesUnit) && !String.IsNullOrEmpty(m_axesDescription))
            {
                strBuilder.Append("]");
            }

            String unitStr = strBuilder.ToString();
            GC.KeepAlive(this);
            return unitStr;

        }

        /// <summary>
        /// Scales the value into the axis's displayed order before formatting: with m_prefixOrder 3
        /// outside prefix mode, 2500 becomes 2.5 and is then formatted with m_formatStr.
        /// </summary>
        public override String GetValueString(double value)
        {
            double valueReadyBeforeConversion;
            if (m_usePrefix)
            {
                valueReadyBeforeConversion = Math.Pow(10, m_inputPrefixOrder - m_prefixOrder) * value;
            }
            else
            {
                valueReadyBeforeConversion = Math.Pow(10, -m_prefixOrder) * value;
            }
            double convertedValue = valueReadyBeforeConversion;
            string valueString = convertedValue.ToString(m_formatStr, m_cultureInfo);
            GC.KeepAlive(this);
            return valueString;
        }
    }
}
