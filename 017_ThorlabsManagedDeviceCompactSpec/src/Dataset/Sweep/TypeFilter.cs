using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Sweep;

/// <remarks />
[Serializable]
[GeneratedCode("XmlSchemaClassGenerator", "2.1.1162.0")]
[Description("Type of filter in time Domain for averaging of sweeped data in Software")]
[XmlType(Namespace = "https://instruments.example")]
public enum TypeFilter
{
    /// <remarks />
    MovingAverage = 0,

    /// <remarks />
    WindowedSinc = 1,

    /// <remarks />
    Recursive = 2,

    /// <remarks />
    Chebyshev = 3
}
