/*
 * Formats axis values, given in seconds, as time labels. The scale comes from m_graphMax. Below 60
 * the labels are seconds with one decimal. From 60 up to 3600 they are minutes:seconds, and from
 * 3600 upward hours:minutes. The min and max labels and the per-value labels all go through
 * FormatValue. DisplayHours and DisplayMinutes use the same thresholds, so the H, Min or Sec unit
 * label matches the format used.
 */
using System;
using System.Linq;
using System.Text;
namespace GraphAxes
{
    class DisplayString_Time : DisplayString
    {
        public DisplayString_Time()
        {
            m_usePrefix = false;
        }

        public override string GetMinString()
        {
            return FormatValue(m_graphMin);
        }

        public override string GetMaxString()
        {
            return FormatValue(m_graphMax);
        }

        public override string GetDivString()
        {
            // Null means this axis has no division label.
            return null;
        }

        public override string GetUnitString()
        {
            StringBuilder unitString = new StringBuilder(20);
            // With description "Time" on a minute scale the result is "Time [Min]"; a null or
            // empty description gives just "Min".
            if (m_axesDescription != null && m_axesDescription.Length > 0)
            {
                unitString.Append(m_axesDescription + " [");
            }
            if (DisplayHours())
            {
                unitString.Append("H");
            }
            else if (DisplayMinutes())
            {
                unitString.Append("Min");
            }
            else
            {
                unitString.Append("Sec");
            }
            if (m_axesDescription != null && m_axesDescription.Length > 0)
            {
                unitString.Append("]");
            }
            string result = unitString.ToString();
            GC.KeepAlive(this);
            return result;
        }

        public override string GetValueString(double value)
        {
            // The value is narrowed to float before it is formatted.
            return FormatValue((float)value);
        }

        string FormatValue(double value)
        {
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;

            // Written as a negation, so a NaN m_graphMax also enters this branch rather than the
            // one-decimal branch.
            if (!(m_graphMax < 60.0))
            {

                if (m_graphMax >= 3600.0)
                {
                    // Example: value 3720 gives hours 1 and minutes 120 / 60 = 2, so the label is
                    // "1:02".
                    double hours = Math.Floor(value / 3600.0);
                    int minutes = (int)Math.Round((value - hours * 3600) / 60.0);
                    int hh = (int)hours;
                    string mm = "D2";
                    string sep = ":";
                    string result = hh.ToString(invariantCulture) + sep + minutes.ToString(mm, invariantCulture);
                    GC.KeepAlive(this);
                    return result;
                }
                else if (DisplayMinutes())
                {
                    // Example: value 125 gives minutes 2 and seconds 5, so the label is "2:05".
                    double minutes = Math.Floor(value / 60.0);
                    int seconds = (int)Math.Round(value - minutes * 60.0);
                    int mm = (int)minutes;
                    string ss = "D2";
                    string sep = ":";
                    string result = mm.ToString(invariantCulture) + sep + seconds.ToString(ss, invariantCulture);
                    GC.KeepAlive(this);
                    return result;
                }
                else
                {
                    // Reached only when m_graphMax is NaN, because every comparison in the other
                    // branches then fails.
                    int seconds = (int)Math.Round(value);
                    string result = seconds.ToString("D2", invariantCulture);
                    GC.KeepAlive(this);
                    return result;
                }
            }
            else
            {
                // Example: 12.34 gives "12.3", with the invariant culture's decimal point.
                string result = value.ToString("F1", invariantCulture);
                GC.KeepAlive(this);
                return result;
            }
        }

        bool DisplayHours()
        {
            // Exactly 3600 already counts as hours, matching the hours branch in FormatValue.
            bool result = m_graphMax >= 3600.0;
            GC.KeepAlive(this);
            return result;
        }

        private bool DisplayMinutes()
        {
            bool result = m_graphMax < 3600.0 && m_graphMax >= 60.0;
            GC.KeepAlive(this);
            return result;
        }
    }
}
