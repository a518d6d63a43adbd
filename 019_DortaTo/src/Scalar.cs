/*
 * Represents a constant function: GetValueAt returns value for every X without consulting the
 * range. SerializeSetup writes value as one child element named by s_Value. DeSerialize reads that
 * same element back and then reads the range through ParseXAxisRange.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace DortaTo
{
    [PublicAPI]
    public class Scalar : MathFunction
    {
        public Double value;

        protected override XElement[] SerializeSetup()
        {
            var valueElement = new XElement(s_Value);
            // The value is turned into text by ValueToString, and that text is what DeSerialize
            // later parses back with the invariant number format.
            valueElement.SetValue(ValueToString(value));
            var result = new[] { valueElement };
            GC.KeepAlive(this);
            return result;
        }

        public Scalar(Double v)
        {
            value = v;
        }

        public override MathFunction Clone()
        {
            var retValue = new Scalar(value);
            // The range fields are copied as well, so the copy carries the same bounds as well as
            // the same constant.
            retValue.m_xMin = m_xMin;
            retValue.m_xMax = m_xMax;
            return retValue;
        }

        public override String ToString()
        {
            var result =
                // In toString, we only want enough precision to give a visually indication. We do not need to know the
                //  ~13 places after the decimal.
                String.Format(
                    CultureInfo.InvariantCulture,
                    "{0:F}",
                    value);
            GC.KeepAlive(this);
            return result;
        }

        public override String Name()
        {
            return "Scalar";
        }

        public override void DeSerialize(XElement element)
        {
            CheckDocumentIsOfThisType(element);
            var value_element = element.Element(s_Value);
            if (null == value_element)
            {
                throw new ArgumentException("Invalid XML document passed to " + "Scalar::" + "DeSerialize.");
            }
            // Text that fails to parse is skipped and the previous value kept, with no exception;
            // only a missing element throws.
            if (Double.TryParse(value_element.Value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out Double val))
            {
                value = val;
            }
            // The range is read even when the value text did not parse.
            ParseXAxisRange(element);
        }

        public override Double GetValueAt(Double X)
        {
            return value;
        }
    }
}
