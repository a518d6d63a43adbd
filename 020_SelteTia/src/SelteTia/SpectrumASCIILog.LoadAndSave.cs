/*
 * The parent's ANSI log text is parsed into Parts as name/value pairs, split on ';' and then on
 * ':'. Save writes GetData() back through SpectrumLogHelper.
 */
namespace SelteTia;

/// <summary>
/// Reading and writing the "name:value;" log in the parent spectrum's log buffer.
/// </summary>
internal partial class SpectrumASCIILog
{
    private void Load()
    {
        SpectrumLogHelper helper = new SpectrumLogHelper(m_parent);
        // Parts is cleared first, so a spectrum without log data ends with no parts.
        Parts.Clear();
        if (helper.SpectrumHasNoLogData())
        {
            return;
        }
        foreach (string entry in helper.ReadLogAsANSIString().Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
        {
            // Splits at the first colon only, so a value may contain colons. Entries without a
            // colon are dropped.
            int colon = entry.IndexOf(':');
            if (colon >= 0)
            {
                Parts.Add(new PropertyPair(entry.Substring(0, colon), entry.Substring(colon + 1)));
            }
        }
    }

    private void Save()
    {
        new SpectrumLogHelper(m_parent).SetLogDataAsANSI(GetData());
    }
}
