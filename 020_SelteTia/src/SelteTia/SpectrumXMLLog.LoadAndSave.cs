namespace SelteTia;

using System.IO;
using System.Xml.Linq;

/// <summary>
/// Reading and writing the XML log in the parent spectrum's log buffer.
/// </summary>
internal partial class SpectrumXMLLog
{
    private void Load()
    {
        SpectrumLogHelper helper = new SpectrumLogHelper(m_parent);
        if (helper.SpectrumHasNoLogData())
        {
            m_configuration = null;
            return;
        }
        try
        {
            string xml = helper.ReadLogAsUTF16String();
            if (!string.IsNullOrEmpty(xml))
            {
                using (StringReader reader = new StringReader(xml))
                {
                    ValidateAndSetXMLData(XElement.Load(reader));
                }
            }
        }
        catch (System.Xml.XmlException)
        {
            // A log in the older "name:value;" text becomes Property elements.
            ValidateAndSetData(helper.ReadLogAsANSIString());
        }
    }

    private void Save()
    {
        SpectrumLogHelper helper = new SpectrumLogHelper(m_parent);
        if (null == Configuration && helper.SpectrumHasNoLogData())
        {
            return;
        }
        helper.SetLogData(XMLData.ToString(SaveOptions.None));
    }
}
