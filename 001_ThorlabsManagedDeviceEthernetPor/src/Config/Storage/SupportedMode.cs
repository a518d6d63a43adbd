using System.CodeDom.Compiler;
using System.ComponentModel;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

[GeneratedCode("XmlSchemaClassGenerator", "2.1.1162.0")]
[System.SerializableAttribute()]
[Description("Supported Modes of operation")]
[System.Xml.Serialization.XmlType(TypeName = "SupportedMode", Namespace = "https://thorlabs.com")]
public enum SupportedMode {

    [Description("Arbitrary Device")]
    Default,
    [Description("Jeti Board")]
    Jeti,
    [Description("Arduino Board of the Shutter Tool")]
    Shutter,
}
