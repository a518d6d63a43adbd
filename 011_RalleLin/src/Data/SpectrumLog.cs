/*
 * Keeps a spectrum's log, made of a configuration XML element and a set of name-to-value
 * properties, stored as XML text inside the parent's SpectrumStruct. The constructor attaches the
 * log to its parent and loads it. Configuration and UpdateProperties then write the whole log back
 * at once through Save, under an FTSCommon_SpectrumLog root element. Loading tries XML first and
 * falls back to semicolon-separated name:value text when parsing fails; on any other error it
 * clears the log. SpectrumLogPropertySet holds the properties and converts them to and from both
 * forms.
 */
using System;
using System.Text;
using System.Xml.Linq;
using RalleLin.XML;
using SelteTia;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace RalleLin.Data
{
    public sealed class SpectrumLog : ISpectrumLog
    {
        /// <summary>
        /// Every Load and Save reaches the log text through this parent's ViewData.
        /// </summary>
        private SpectrumBase _parent;

        #region Constructor

        public SpectrumLog(SpectrumBase parent)
        {
            if (parent == null)
                throw new System.ArgumentNullException("parent", "The parent of a SpectrumLog must never be null.");

            _parent = parent;
            // The log attaches itself before loading, so the parent's Log points to this instance
            // even if loading clears the data.
            parent.Log = this;

            _configuration = null;
            // _properties must exist before Load, because Clear calls its Clear method.
            _properties = new SpectrumLogPropertySet();

            Load();
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Save writes this root element name and ValidateAndSetXMLData requires it; a log with any
        /// other root is ignored and stays empty.
        /// </summary>
        private const string m_xmlIdentifier = "FTSCommon_SpectrumLog";
        private const string m_confIdentifier = "Configuration";

        private XElement _configuration;       
        private SpectrumLogPropertySet _properties;

        /// <summary>
        /// Setting this writes the whole log into the spectrum immediately; there is no separate
        /// commit step.
        /// </summary>
        public XElement Configuration
        {
            get { return _configuration; }
            set 
            {
                _configuration = value;
                Save();
            }
        }

        /// <summary>
        /// This returns the live set, so edits to it reach the spectrum only when UpdateProperties
        /// or a Configuration change calls Save.
        /// </summary>
        public SpectrumLogPropertySet AllProperties
        {
            get { return _properties; }
        }

        /// <summary>
        /// The set is replaced and the log is written; passing back the set from AllProperties is
        /// how edits to it get stored.
        /// </summary>
        public void UpdateProperties(SpectrumLogPropertySet value)
        {
            _properties = value;
            Save();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A new root is built on each read. The configuration is wrapped in a Configuration
        /// element and followed by a Properties element, which is the layout ValidateAndSetXMLData
        /// reads back.
        /// </summary>
        private XElement XMLData
        {
            get
            {
                var root = new XElement(m_xmlIdentifier);
                var conf = Configuration;

                if (conf != null)
                {
                    root.Add(new XElement(m_confIdentifier, conf));
                }

                if (_properties != null)
                {
                    root.Add(_properties.Serialize());
                }

                return root;
            }
        }

        private void Load()
        {
            SpectrumLogHelper spectrumAccessHelper = new SpectrumLogHelper(_parent.ViewData());
            // With no log data in the record, the log is emptied; Clear's Save then writes
            // nothing, because everything is empty and the record has no log.
            if (spectrumAccessHelper.SpectrumHasNoLogData())
            {
                Clear();
                return;
            }

            try
            {
                // A null or empty string is treated the same as having no log.
                var xmlString = spectrumAccessHelper.ReadLogAsUTF16String();
                if (string.IsNullOrEmpty(xmlString))
                {
                    Clear();
                    return;
                }

                using (StringReader reader = new StringReader(xmlString))
                {
                    var data = XElement.Load(reader);
                    ValidateAndSetXMLData(data);
                }
            }
            catch (System.Xml.XmlException)
            {
                // Check to see if this is an old version log.
                var log = spectrumAccessHelper.ReadLogAsANSIString();
                // ValidateAndSetData saves the parsed properties, which rewrites the record in the
                // XML form; blank text clears the log instead.
                ValidateAndSetData(log);
            }
            catch (System.Exception)
            {
                // Clear on any other error.
                Clear();
            }            
        }
        
        private void Save()
        {
            var data = this.XMLData;
            if (data == null)
            {
                return;
            }

            SpectrumLogHelper spectrumAccessHelper = new SpectrumLogHelper(_parent.ViewData());
            // Nothing is written when there is no configuration, no properties and the spectrum
            // holds no log yet, so an empty log does not create log data.
            if (Configuration == null && (_properties == null || _properties.Empty()) && spectrumAccessHelper.SpectrumHasNoLogData())
            {
                return;
            }

            // The log is stored as indented XML text through SetLogData.
            var stringContent = data.ToString(SaveOptions.None);
            spectrumAccessHelper.SetLogData(stringContent);
        }

        /// <summary>
        /// Resets to an empty log and saves it. If the record already holds log data, Save writes
        /// an empty root over it instead of skipping the write.
        /// </summary>
        private void Clear()
        {
            _properties.Clear();
            _configuration = null;

            
            Save();
        }

        /// <summary>
        /// A null element, or one with a different root name, is ignored and the current contents
        /// stay as they are. Otherwise the configuration is the first child of the Configuration
        /// element, and the properties are rebuilt from the Properties element, or left empty when
        /// that element is missing.
        /// </summary>
        private void ValidateAndSetXMLData(XElement value)
        {
            if (value == null)
            {
                return;
            }

            string rootName = value.Name.ToString();
            if (!m_xmlIdentifier.Equals(rootName))
            {
                return;
            }
    
            var conf = value.Element(m_confIdentifier);
            if (conf != null)
            {
                _configuration = XMLUtil.GetFirstChildElement(conf);
            }

            // A repeated property name makes Dictionary.Add throw; during Load the general catch
            // handles that and clears the log.
            _properties = new SpectrumLogPropertySet(value.Element(SpectrumLogPropertySet.PropertyIdentifier)); 
        }

        private void ValidateAndSetData(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                Clear();
                return;
            }                  

            _properties = new SpectrumLogPropertySet(value);
            Save();
        }

        #endregion
    }

    /// <summary>
    /// A name-to-value map with two text forms: XML Property elements carrying Name and Value
    /// attributes, and a string of name:value pairs, each followed by ';'.
    /// </summary>
    public class SpectrumLogPropertySet
    {
        public SpectrumLogPropertySet()
        {
            // Starts with an empty dictionary; the other constructors fill it through Deserialize,
            // which also clears the dictionary first.
            Clear();
        }

        public SpectrumLogPropertySet(XElement serialization)
        {
            Deserialize(serialization);
        }

        public SpectrumLogPropertySet(string serialization)
        {
            Deserialize(serialization);
        }

        private Dictionary<string, string> _properties;

        public void Clear()
        {
            _properties = new Dictionary<string, string>();
        }

        public bool Empty()
        {
            return (_properties == null || _properties.Count == 0);
        }

        public IEnumerable<string> ListProperties()
        {
            if (_properties == null)
            {
                return new string[] {};
            }
            return _properties.Keys;
        }

        public void Set(string name, string value)
        {
            // Adds a new entry or overwrites an existing one; here, unlike in Deserialize, a
            // repeated name is not an error.
            _properties[name] = value;
        }

        public void Delete(string name)
        {
            if (_properties.ContainsKey(name))
            {
                _properties.Remove(name);
            }
        }

        /// <summary>
        /// Returns null when the name is absent.
        /// </summary>
        public string GetValue(string name)
        {
            if (_properties.ContainsKey(name))
            {
                return _properties[name];
            }
            return null;
        }

        public static string PropertyIdentifier
        {
            get { return "Properties"; }
        }

        static string PropertyStr
        {
            get { return "Property"; }
        }

        static string PropertyNameStr
        {
            get { return "Name"; }
        }
        
        static string PropertyValueStr
        {
            get { return "Value"; }
        }

        static char PropertySeparator
        {
            get { return ';'; }
        }

        static char ValueSeparator
        {
            get { return ':'; }
        }

        /// <summary>
        /// Writes one Property element per entry, in dictionary enumeration order.
        /// </summary>
        public XElement Serialize() 
        {
            var props = new XElement(PropertyIdentifier);
            foreach (KeyValuePair<string, string> entry in _properties)
            {
                var prop = new XElement(PropertyStr);
                prop.Add(new XAttribute(PropertyNameStr, entry.Key ));
                prop.Add(new XAttribute(PropertyValueStr, entry.Value ));

                props.Add(prop);
            }            
            return props;
        }

        /// <summary>
        /// For the entries a=1 and b=2 this gives "a:1;b:2;", with a trailing separator, which
        /// Deserialize(string) reads back.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (KeyValuePair<string, string> entry in _properties)
            {
                result.Append(entry.Key);
                result.Append(ValueSeparator);
                result.Append(entry.Value);
                result.Append(PropertySeparator);
            }
            return result.ToString();
        }

        private void Deserialize(XElement serialization)
        {
            Clear();
            if (serialization == null)
            {
                return;
            }

            // An entry missing either attribute is skipped, and a repeated name throws from
            // Dictionary.Add.
            foreach(XElement prop in serialization.Elements(PropertyStr))
            {
                var name = prop.Attribute(PropertyNameStr);
                var value = prop.Attribute(PropertyValueStr);
                if (name != null && value != null)
                {
                    _properties.Add(name.Value.ToString(), value.Value.ToString());
                }
            }
        }

        private void Deserialize(string serialization)
        {
            Clear();
            if (serialization == null)
            {
                return;
            }

            // Pieces without ':' are skipped, which also drops the empty piece after a trailing
            // ';'. Only the first ':' splits a piece, so "t:12:30" gives the name t and the value
            // 12:30.
            foreach (string propStr in serialization.Split(PropertySeparator))
            {
                if (propStr.IndexOf(ValueSeparator) < 0)
                {
                    continue;
                }

                string name = propStr.Substring(0, propStr.IndexOf(ValueSeparator));
                string value = propStr.Substring(1 + propStr.IndexOf(ValueSeparator));

                _properties.Add(name, value);
            }
        }
    }
}
