using System;
using System.Xml.Linq;
using System.Xml;
using System.Globalization;
using System.Drawing;

namespace RalleLin.XML
{	
    /// <summary>
    /// Wrapper class for reading data out of XElements.  Will return false instead of generating exceptions if the element in question is missing or doesn't contain valid data.
    /// </summary>
    public class XElementParser
    {
        private XElement m_config;

        public XElementParser(XElement config)
        {
            m_config = config;
        }

        #region GenericElements

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to Int32.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetInt32Element(string elementName, out Int32 elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                // Parentheses mark a negative number, so "(5)" parses as -5. Decimal points and
                // thousands separators are rejected.
                System.Globalization.NumberStyles style = System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowParentheses;
                return Int32.TryParse(element.Value, style, System.Globalization.NumberFormatInfo.InvariantInfo, out elementValue);
            }
            elementValue = 0;
            return false;
        }

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to UInt32.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetUInt32Element(string elementName, out UInt32 elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                System.Globalization.NumberStyles style = System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowParentheses;
                // A sign is allowed, but negative text such as "-1" fails the range check and
                // returns false.
                return UInt32.TryParse(element.Value, style, System.Globalization.NumberFormatInfo.InvariantInfo, out elementValue);
            }
            elementValue = 0;
            return false;
        }

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to UInt16.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetUInt16Element(string elementName, out UInt16 elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                System.Globalization.NumberStyles style = System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowParentheses;
                return UInt16.TryParse(element.Value, style, System.Globalization.NumberFormatInfo.InvariantInfo, out elementValue);
            }
            elementValue = 0;
            return false;
        }

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to bool.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetBooleanElement(string elementName, out bool elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                return bool.TryParse(element.Value, out elementValue);
            }
            elementValue = false;
            return false;
        }

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to float.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetFloatElement(string elementName, out float elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                // NumberStyles.Float accepts a decimal point, an exponent and a sign, but not
                // thousands separators. A value beyond the float range fails on .NET Framework.
                System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Float;
                return float.TryParse(element.Value, style, System.Globalization.NumberFormatInfo.InvariantInfo, out elementValue);
            }
            elementValue = 0;
            return false;
        }

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to double.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetFloatElement(string elementName, out double elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                return TryParseDouble(element.Value, out elementValue);
            }
            elementValue = 0;
            return false;
        }

        #endregion


        #region MyTypes

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to a AxisScaling object.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetAxisScalingElement(string elementName, out AxisScaling elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            // This never fails once the element exists. Any text other than "log", in any case,
            // maps to Linear.
            if (element != null)
            {
                if (element.Value.ToUpper(CultureInfo.InvariantCulture).Equals("LOG"))
                {
                    elementValue = AxisScaling.Log;
                }
                else
                {
                    elementValue = AxisScaling.Linear;
                }
                return true;
            }
            elementValue = AxisScaling.Linear;
            return false;
        }

        /// <summary>
        /// Checks for the existence of an element and tries to convert it to a ElectricCurrentMode object.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetElectricCurrentModeElement(string elementName, out ElectricCurrentMode elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                // Any text other than "ac", in any case, maps to DC. A missing element reports AC
                // but returns false.
                if (element.Value.ToUpper(CultureInfo.InvariantCulture).Equals("AC"))
                {
                    elementValue = ElectricCurrentMode.AC;
                }
                else
                {
                    elementValue = ElectricCurrentMode.DC;
                }
                return true;
            }
            elementValue = ElectricCurrentMode.AC;
            return false;
        }
        
        /// <summary>
        /// Checks for the existence of an element and tries to convert it to a PhysicalValue object.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        public bool TryGetPhysicalValue(string elementName, out PhysicalValue elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            // The unit may be set to null here when the Unit attribute is the literal text "null".
            elementValue = new PhysicalValue(0, Unit.noUnit);
            if (element != null)
            {
                XAttribute valueAttribute;
                XAttribute unitAttribute;
                double value = 0;

                valueAttribute = element.Attribute("Value");
                unitAttribute = element.Attribute("Unit");
                if (valueAttribute != null)
                {
                    if (!TryParseDouble(valueAttribute.Value, out value))
                    {
                        return false;
                    }
                    elementValue.value = value;
                }
                else
                {
                    return false;
                }

                if (unitAttribute != null)
                {
                    // This matches the literal text "null", case-sensitive.
                    if (unitAttribute.Value.Equals("null"))
                    {
                        elementValue.unit = null;
                    }
                    else
                    {
                        // Like the rest of this class, a non-numeric unit returns false.
                        int unitValue;
                        if (!Int32.TryParse(unitAttribute.Value, System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out unitValue))
                        {
                            return false;
                        }
                        elementValue.unit = Unit.Create(unitValue);
                    }
                }
                else
                {
                    return false;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to convert the named element to an XAxisRange object.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        public bool TryGetXAxisRange(string elementName, out XAxisRange elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            // A missing element is passed to the XAxisRange constructor as null. Only
            // ArgumentException is caught, so any other exception from the constructor propagates.
            elementValue = XAxisRange.EmptyRange();

            try
            {
                XAxisRange axisRange = new XAxisRange(element);
                elementValue = axisRange;
                return true;
            }
            catch (ArgumentException)
            {
                //Invalid Xml element - unable to continue.
                return false;
            }
        }
        
        /// <summary>
        /// Checks for the existence of an element and tries to convert it to a Color object.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetColor(string elementName, out Color elementValue)
        {
            XElement element;
            element = m_config.Element(elementName);
            elementValue = Color.Black;
            if (element != null)
            {
                System.Globalization.NumberStyles style = System.Globalization.NumberStyles.AllowLeadingWhite | System.Globalization.NumberStyles.AllowTrailingWhite | System.Globalization.NumberStyles.AllowLeadingSign | System.Globalization.NumberStyles.AllowParentheses;
                int colorValue;
                if (!Int32.TryParse(element.Value, style, NumberFormatInfo.InvariantInfo, out colorValue))
                {
                    return false;
                }
                // The integer is taken as packed ARGB, so a value with zero in the top byte gives
                // a fully transparent color.
                elementValue = Color.FromArgb(colorValue);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Checks for the existence of an element and tries to convert it to a Rectangle object.
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        /// <returns></returns>
        public bool TryGetRectangle(string elementName, out RectangleF elementValue)
        {
            elementValue = new RectangleF(0, 0, 0, 0);
            XElement element;
            element = m_config.Element(elementName);
            if (element != null)
            {
                XElement xMin, yMin, xMax, yMax;
                xMin = element.Element("XMin");
                yMin = element.Element("YMin");
                xMax = element.Element("XMax");
                yMax = element.Element("YMax");
                if (xMin != null && yMin != null && xMax != null && yMax != null)
                {
                    double xMinVal, xMaxVal, yMinVal, yMaxVal;
                    if (!TryParseDouble(xMin.Value, out xMinVal) ||
                        !TryParseDouble(yMin.Value, out yMinVal) ||
                        !TryParseDouble(xMax.Value, out xMaxVal) ||
                        !TryParseDouble(yMax.Value, out yMaxVal))
                    {
                        return false;
                    }

                    elementValue.Location = new PointF((float)xMinVal, (float)yMinVal);
                    // The size is computed from the max and min values, for example XMin 1 and
                    // XMax 4 give a width of 3. A max below the min gives a negative size without
                    // an error.
                    elementValue.Size = new SizeF((float)(xMaxVal - xMinVal), (float)(yMaxVal - yMinVal));
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Uses the invariant culture, so stored text reads the same in every locale.
        /// </summary>
        private static bool TryParseDouble(string stringToParse, out double elementValue)
        {
            if (stringToParse == null)
            {
                elementValue = 0;
                return false;
            }
            System.Globalization.NumberStyles style = System.Globalization.NumberStyles.Float;
            return Double.TryParse(stringToParse, style, System.Globalization.NumberFormatInfo.InvariantInfo, out elementValue);
        }

        
    }
}
