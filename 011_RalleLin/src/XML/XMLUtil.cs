using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Globalization;

namespace RalleLin.XML
{
    public static class XMLUtil
    {
        /// <summary>
        /// Gets the first child element of an Xml element
        /// </summary>
        /// <param name="rootElement"></param>
        /// <returns></returns>
        public static XElement GetFirstChildElement(XElement rootElement)
        {
            if (rootElement == null)
            {
                throw new ArgumentNullException("rootElement", "Tried to get the first child element of a null XElement.");
            }
            IEnumerator<XElement> enumerator = rootElement.Descendants().GetEnumerator();
            if (enumerator.MoveNext())
            {
                //Found a child element
                return enumerator.Current;
            }

            //Didn't find child.
            return null;
        }

        /// <summary>
        /// Expecting a double valued attribute - if parse fails it will return a default value.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="attributeName"></param>
        /// <param name="defaultValue"></param>
        public static double ParseDoubleAttribute(XElement document, string attributeName, double defaultValue)
        {
            XAttribute attribute = GetAttribute(document, attributeName);

            double outputValue = defaultValue;
            // NumberStyles.Any together with the invariant culture accepts thousands separators,
            // currency symbols and exponents, but not a comma used as a decimal separator.
            if (double.TryParse(attribute.Value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out outputValue))
            {
                return outputValue;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Expecting an integer valued attribute - if parse fails it will return a default value.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="attributeName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int ParseInt32Attribute(XElement document, string attributeName, int defaultValue)
        {
            XAttribute attribute = GetAttribute(document, attributeName);

            int outputValue = defaultValue;
            // NumberStyles.Any also allows a decimal point, but the parse fails when there is a
            // non-zero fractional part, and the default is returned then.
            if (int.TryParse(attribute.Value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out outputValue))
            {
                return outputValue;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Expecting a boolean valued attribute - if parse fails it will return a default value.
        /// </summary>
        /// <param name="document"></param>
        /// <param name="attributeName"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool ParseBooleanAttribute(XElement document, string attributeName, bool defaultValue)
        {
            XAttribute attribute = GetAttribute(document, attributeName);

            bool outputValue = defaultValue;
            // Only "True" or "False", in any case and with surrounding whitespace, are accepted.
            // Text such as "1" gives the default.
            if (bool.TryParse(attribute.Value, out outputValue))
            {
                return outputValue;
            }
            else
            {
                return defaultValue;
            }
        }

        public static XAttribute GetAttribute(XElement document, string attributeName)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document", "Tried to find an attribute of a null XElement.");
            }
            XAttribute attribute = document.Attribute(attributeName);

            if (attribute == null)
            {
                // The message includes the whole element's XML so the faulty document can be
                // identified from the log.
                throw new ArgumentException("Invalid XML - missing attribute: '" + attributeName + "' in " + document.ToString());
            }

            return attribute;
        }

        /// <summary>
        /// Creates a new 'XAttribute' with a double type value.  Guaranteed to be in a 'double-round-trippable' format.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static XAttribute CreateAttribute(string name, double Value)
        {
            // The "R" format with the invariant culture guarantees that parsing the text gives
            // back the same double, for example 0.1 is written as "0.1" and not with a culture
            // comma.
            return new XAttribute(name, Value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static XAttribute CreateAttribute(string name, bool Value)
        {
            return new XAttribute(name, Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Create an XAttribute and handle null values gracefully.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static XAttribute CreateAttribute(string name, string Value)
        {
            if (Value == null)
            {
                return new XAttribute(name, string.Empty);
            }
            else
            {
                return new XAttribute(name, Value);
            }
        }
    }
}
