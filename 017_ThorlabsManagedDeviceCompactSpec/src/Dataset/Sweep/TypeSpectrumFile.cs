using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Sweep;

/// <remarks />
[Serializable]
[GeneratedCode("XmlSchemaClassGenerator", "2.1.1162.0")]
[Description("Type of spectrum file for saving")]
[XmlType(Namespace = "https://instruments.example")]
public enum TypeSpectrumFile
{
    /// <remarks />
    [XmlEnum("CSV")] Csv,

    /// <remarks />
    [XmlEnum("XML")] Xml,

    /// <remarks />
    [XmlEnum("SPF")] Spf
}
