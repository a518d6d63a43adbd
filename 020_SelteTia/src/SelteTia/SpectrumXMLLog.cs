/*
 * Keeps a spectrum's log as one XML configuration element held by the log object that registers
 * itself on the parent spectrum. XMLData wraps that configuration under an FTSCommon_SpectrumLog
 * root for output and, when assigned, accepts only an element with that root name.
 * ValidateAndSetData turns semicolon-separated "key:value" text into Property elements under a
 * Properties section and then saves. Assigning Configuration also calls Save.
 */
namespace SelteTia;

using System;
using System.Xml.Linq;

/// <summary>
/// XML implementation of a log for wavelength and extinction/loss data in <see cref="SpectrumStruct"/>.
/// </summary>
internal partial class SpectrumXMLLog : ISpectrumLog
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumXMLLog"/> class.
    /// </summary>
    /// <param name="parent">The parent spectrum instance.</param>
    public SpectrumXMLLog(SpectrumStruct parent)
    {
        m_parent = parent;
        m_configuration = null;
        parent.Log = this;
        Load();
    }
    #endregion

    #region Private Methods

    private XElement XMLData
    {
        get
        {
            XElement xml = new XElement(m_xmlIdentifier);

            // The Configuration wrapper is added only when a configuration exists, so an empty log
            // yields just the bare root element.
            var conf = Configuration;
            if (null != conf)
            {
                xml.Add(new XElement(m_confIdentifier, conf));
            }

            return xml;
        }
        set
        {
            ValidateAndSetXMLData(value);
        }
    }

    private void Clear()
    {
        Configuration = null;
    }

    private void ValidateAndSetXMLData(XElement value)
    {
        // Null input or a root with another name is ignored, and the current configuration stays
        // unchanged.
        if (null == value)
        {
            return;
        }

        string name = value.Name.ToString();
        if (!m_xmlIdentifier.Equals(name))
        {
            return;
        }

        var conf = value.Element(m_confIdentifier);
        if (null != conf)
        {
            // Writes the field rather than the Configuration property, so this path does not call
            // Save.
            m_configuration = Module1.GetFirstChildElement(conf);
        }
    }

    private void ValidateAndSetData(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            // Blank or whitespace text clears the configuration through the setter, which also
            // saves.
            Configuration = null;
            return;
        }

        // Example: "a:1;b;c:x:y" gives Property a with Value "1" and Property c with Value "x:y".
        // "b" has no colon and is dropped, and only the first colon splits key from value.
        var lines = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        var section = GetPropertySection();

        for (int i = 0; i < lines.Length; i++)
        {
            var line = lines[i];
            if (line.Contains(":"))
            {
                string key = line.Substring(0, line.IndexOf(':'));
                string val = line.Substring(line.IndexOf(':') + 1);

                var property = new XElement("Property");
                property.Add(new XAttribute("Name", key));
                property.Add(new XAttribute("Value", val));

                section.Add(property);
            }
        }

        Save();
    }

    private XElement GetPropertySection()
    {
        // With no configuration, a new Properties element becomes the configuration itself rather
        // than a child of it.
        if (null == m_configuration)
        {
            m_configuration = new XElement(m_propertyIdentifier);
            return m_configuration;
        }

        if (m_configuration.Name == m_propertyIdentifier)
        {
            return m_configuration;
        }

        var section = m_configuration.Element(m_propertyIdentifier);
        if (null != section)
        {
            return section;
        }

        // Otherwise the configuration gets a Properties child appended, or reuses the one it
        // already has.
        section = new XElement(m_propertyIdentifier);
        m_configuration.Add(section);
        return section;
    }
    #endregion

    #region ISpectrumLog Members

    /// <summary>
    /// Gets or sets the Configuration in XML format.
    /// </summary>
    /// <value>The Configuration in XML format.</value>
    public virtual XElement Configuration
    {
        get
        {
            return m_configuration;
        }
        set
        {
            m_configuration = value;
            Save();
        }
    }
    #endregion

    private SpectrumStruct m_parent;
    private XElement m_configuration;

    private const string m_xmlIdentifier = "FTSCommon_SpectrumLog";
    private const string m_confIdentifier = "Configuration";
    private const string m_propertyIdentifier = "Properties";
}
