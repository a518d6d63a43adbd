/*
 * Holds one named fit parameter (its value, error estimate, fix flag and description) as a value
 * type that can be saved to XML, read back, and compared field by field. Model functions keep
 * these in fields or arrays, write fitted values and errors into them, and hand out copies through
 * ListParameters. Serialize writes the same attributes the XElement constructor reads, so a
 * parameter survives a save and reload.
 */
using System;
using RalleLin;
using System.Xml.Linq;

namespace RalleLin.MathFunctions
{
    /// <summary>
    /// As a struct, every assignment or list entry is an independent copy: changing a copy leaves
    /// the owner's parameter untouched, while setting Value on a field or array element changes it
    /// in place.
    /// </summary>
    public struct FunctionParameter : IEquatable<FunctionParameter>
    {
        public FunctionParameter(String name, String meaning, double value, double error, bool isFixed)
        {
            _name = name;
            _meaning = meaning;
            _value = value;
            _error = error;
            _fix = isFixed;
        }

        /// <summary>
        /// Reinstate a previously serialized Function parameter.
        /// </summary>
        /// <param name="document">The XML serialization of a function parameter.</param>
        public FunctionParameter(XElement document)
        {
            if (document == null)
            {
                throw new System.ArgumentNullException("document", "Null XElement passed to constructor of FunctionParameter.");
            }
            // Accepts either the FunctionParameter element itself or a parent that holds one as a
            // direct child; anything else throws ArgumentException.
            if (document.Name.ToString() != "FunctionParameter")
            {
                XElement tmp = document.Element("FunctionParameter");
                if (tmp == null)
                {
                    throw new System.ArgumentException("Invalid XML passed to FunctionParameter: " +  document.ToString());
                }
                document = tmp;
            }
            _value = XML.XMLUtil.ParseDoubleAttribute(document, "Value", 0);
            _error = XML.XMLUtil.ParseDoubleAttribute(document, "Error", 0);
            // Reads the Fixed attribute that Serialize writes; if that parse throws
            // ArgumentException, the attribute named Fix is read instead, so either spelling
            // loads.
            try
            {
                _fix = RalleLin.XML.XMLUtil.ParseBooleanAttribute(document, "Fixed", false);
            } catch (System.ArgumentException)
            {
                _fix = RalleLin.XML.XMLUtil.ParseBooleanAttribute(document, "Fix", false);
            }
            _name = RalleLin.XML.XMLUtil.GetAttribute(document, "Name").Value;
            _meaning = RalleLin.XML.XMLUtil.GetAttribute(document, "Meaning").Value;
        }

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public double Error
        {
            get { return _error; }
            set { _error = value; }
        }
        public bool Fix
        {
            get { return _fix; }
            set { _fix = value; }
        }
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public String Meaning
        {
            get { return _meaning; }
            set { _meaning = value; }
        }

        /// <summary>
        /// Writes all five fields as attributes named exactly as the XElement constructor expects
        /// them.
        /// </summary>
        public XElement Serialize()
        {
            XElement el = new XElement("FunctionParameter",
                XML.XMLUtil.CreateAttribute("Value", Value),
                XML.XMLUtil.CreateAttribute("Error", Error),
                XML.XMLUtil.CreateAttribute("Fixed", Fix),
                XML.XMLUtil.CreateAttribute("Name", Name),
                XML.XMLUtil.CreateAttribute("Meaning", Meaning)
                );
            return el;
        }

        public override int GetHashCode()
        {
            // Combines the same five fields that == compares, so two parameters that are equal
            // always give equal hashes.
            int hash = _value.GetHashCode();
            hash = 19 * hash * 23 + _error.GetHashCode();
            hash = hash * 29 + _fix.GetHashCode();
            hash = hash * 31 + _name.GetHashCode();
            hash = hash * 37 + _meaning.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj)
        {
            return (obj is FunctionParameter) && Equals((FunctionParameter)obj);
        }
        public bool Equals(FunctionParameter other)
        {
            return (this == other);
        }
        public static bool operator==(FunctionParameter value1,
                                              FunctionParameter value2)
        {
            // No nonzero difference between doubles is smaller than double.Epsilon, so values and
            // errors must match exactly, not approximately.
            return (Math.Abs(value1._value - value2._value) < double.Epsilon) &&
                (Math.Abs(value1._error - value2._error) < double.Epsilon) &&
                (value1._fix.Equals(value2._fix)) &&
                (value1._name.Equals(value2._name)) &&
                (value1._meaning.Equals(value2._meaning));
        }
        public static bool operator!=(FunctionParameter value1,
                                              FunctionParameter value2)
        {
            return !(value1 == value2);
        }
        private double _value;
        private double _error;
        private bool _fix;
        private String _name;
        private String _meaning;
    }
}
