/*
 * Wraps one XElement as a store of named child elements. Values are written with Add and read back
 * with GetValue, GetValue<T> or GetSection. Reads look up the first child with the given name;
 * typed reads then parse it through an XElementParser over the same element and throw
 * ArgumentException when the name is missing or the text does not parse. Sections are further
 * wrappers around child elements of the same tree. ToXML and the implicit conversion hand back the
 * wrapped element itself.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using RalleLin;
using RalleLin.Data;
using RalleLin.TraceMath;
namespace RalleLin.XML
{
    /// <summary>
    /// Generic XML document wrapper, primarily for use in user interface dialogs. Parses and stores generic Key, Value pairs. Based on the XDocument object.
    /// </summary>
    public class DialogConfiguration
    {
        /// <summary>
        /// The wrapped element. It is held by reference and shared with whoever passed it in or
        /// received it from ToXML or GetSection.
        /// </summary>
        private XElement xml;

        public DialogConfiguration(string dialogName)
        {
            xml = new XElement(dialogName);
        }

        /// <summary>
        /// Wraps the given element without copying it. A null element leaves IsValid false, and
        /// calls that then reach the element throw NullReferenceException.
        /// </summary>
        public DialogConfiguration(XElement configuration)
        {
            xml = configuration;
        }

        public bool IsValid
        {
            get { return xml != null; }
        }

        /// <summary>
        /// Each call appends a new child, so adding an existing name again leaves two elements and
        /// reads return the first. Null values are skipped, so the name stays absent and later
        /// reads of it throw.
        /// </summary>
        public void Add(string name, object value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name", "The name in a dialog configuration element must not be null.");
            }
            if (value == null)
            {
                return;
            }

            // This is an exact type test. A PhysicalValue is written by its own Serialize under
            // the given name; every other value becomes the content of a plain element.
            if(value.GetType() == typeof(PhysicalValue))
            {
                // Special case for PhysicalValues
                PhysicalValue pv = (PhysicalValue) value;
                xml.Add(pv.Serialize(name));
            }
            else
            {
                xml.Add(new XElement(name, value));
            }
        }

        /// <summary>
        /// Extract a value from the dialog configuration
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public T GetValue<T>(string name) where T : struct
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Invalid parameter name.", "name");
            }

            XElement element = xml.Element(name);
            if (element == null)
            {
                throw new ArgumentException("No value with the name: '" + name + "' exists.", "name");
            }

            // The parser reads from this same element, so it sees the child found above.
            XElementParser parser = new XElementParser(xml);
            
            // This test stands apart from the else-if chain below. If PhysicalValue parsing fails,
            // no later branch matches, and control falls through to the final throw.
            if (typeof(T) == typeof(PhysicalValue))
            {
                PhysicalValue result = new PhysicalValue();

                // TryGetPhysicalValue needs a numeric Value attribute and a Unit attribute that is
                // either an integer or "null". A missing attribute or unparsable text fails.
                if (parser.TryGetPhysicalValue(name, out result))
                {
                    // The result already has type T. Going through object lets the generic method
                    // return it.
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            
            if (typeof(T) == typeof(XAxisRange))
            {
                XAxisRange result = new XAxisRange();

                // TryGetXAxisRange fails only when the XAxisRange constructor throws
                // ArgumentException for the element.
                if (parser.TryGetXAxisRange(name, out result))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            else if (typeof(T) == typeof(bool))
            {
                bool result = false;

                // bool.TryParse accepts "true" or "false" in any letter case, but not 1 or 0.
                if (parser.TryGetBooleanElement(name, out result))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            else if (typeof(T) == typeof(int))
            {
                int result = 0;

                // Integers parse in the invariant culture and allow surrounding whitespace, a sign
                // and parentheses, so "(5)" reads as -5.
                if (parser.TryGetInt32Element(name, out result))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            else if (typeof(T) == typeof(uint))
            {
                uint result = 0;

                // Negative text fails to parse for uint and ends in the throw below.
                if (parser.TryGetUInt32Element(name, out result))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            else if (typeof(T) == typeof(double))
            {
                double result = 0;

                // Doubles parse with the Float style in the invariant culture, so "1.5e3" works
                // but "1,5" fails.
                if (parser.TryGetFloatElement(name, out result))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            else if (typeof(T) == typeof(float))
            {
                float result = 0;

                // The float overload of TryGetFloatElement is chosen here by the type of the out
                // parameter.
                if (parser.TryGetFloatElement(name, out result))
                {
                    return (T)Convert.ChangeType(result, typeof(T));
                }
            }
            // Reached when parsing fails or T is any other struct. For example, GetValue<long>
            // throws here even for the text "5".
            throw new ArgumentException("Cannot extract the value of: '" + name + "'", "name");
        }

        /// <summary>
        /// Extract a value as a string from the dialog configuration
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetValue(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Invalid parameter name.", "name");
            }

            XElement element = xml.Element(name);
            if (element == null)
            {
                throw new ArgumentException("No value with the name: '" + name + "' exists.", "name");
            }

            // Returns the element's text, including the text of any nested elements, without
            // parsing.
            return element.Value;
        }

        /// <summary>
        /// Check if the configuration element contains the given value.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ContainsValue(string name)
        {
            // Unlike the readers, this does not check the name; it only reports whether a child
            // with that name exists.
            XElement element = xml.Element(name);
            return element != null;
        }

        /// <summary>
        /// Check if the configuration element contains the given section. Sections are just values that happen to be xml elements or nested dialog configurations.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ContainsSection(string name)
        {
            // Sections and values share one set of child names, so the lookup is the same.
            return this.ContainsValue(name);
        }

        /// <summary>
        /// Retrieves a dialog configuration wrapping the section. Throws if the section does not exist or the name is invalid.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DialogConfiguration GetSection(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Invalid parameter name.", "name");
            }

            XElement element = xml.Element(name);
            if (element == null)
            {
                throw new ArgumentException("No value with the name: '" + name + "' exists.", "name");
            }
            // The returned wrapper shares the child element, so adding through it changes this
            // configuration's tree as well.
            return new DialogConfiguration(element);
        }

        public void Add(DialogConfiguration section)
        {
            if (section != null)
            {
                // Appends the section's root element as a child of this element.
                xml.Add(section.ToXML());
            }
        }

        public void Add(XElement section)
        {
            if (section != null)
            {
                xml.Add(section);
            }
        }

        public XElement ToXML()
        {
            // Returns the live element, not a copy, so changes made to it show up in this
            // configuration.
            return xml;
        }

        public static implicit operator XElement(DialogConfiguration configuration)
        {
            // Converting a null configuration throws NullReferenceException.
            return configuration.ToXML();
        }

    }
}
