namespace SelteTia;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Class to store log information in ASCII format.
/// </summary>
internal partial class SpectrumASCIILog : ISpectrumLog
{
    private SpectrumStruct m_parent;

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SpectrumASCIILog"/> class.
    /// </summary>
    /// <param name="parent"></param>
    public SpectrumASCIILog(SpectrumStruct parent)
    {
        m_parent = parent;
        // Registers this log on the parent, replacing whatever log the parent held before.
        parent.Log = this;
        // Parts is created before Load, so the list exists for any Add that follows.
        Parts = new List<PropertyPair>();
        Load();
    }
    #endregion

    #region ISpectrumLog Members

    /// <summary>
    /// Gets the Configuration in XML format; this log format has none.
    /// </summary>
    /// <value>Always <c>null</c>; assigned values are ignored.</value>
    public virtual XElement Configuration
    {
        get { return null; }
        set { }
    }
    #endregion

    #region Old Code

    /// <summary>
    /// Gets the parts of the spectral data.
    /// </summary>
    /// <value>The parts.</value>
    public List<PropertyPair> Parts { get; set; }

    /// <summary>
    /// Adds the specified new data.
    /// </summary>
    /// <param name="newData">The new data in ASCII format.</param>
    public void Add(string newData)
    {
        // Empty segments are dropped, so "a:1;;b:2;" yields two entries. Segments without ':' are
        // skipped.
        var entry = newData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i=0; i < entry.Length; i++)
        {
            string loopEntry = entry[i];
            if (loopEntry.Contains(":"))
            {
                // Only the first ':' splits, so "t:12:30" gives key "t" and value "12:30".
                // Repeated keys are appended, not replaced.
                string key = loopEntry.Substring(0, loopEntry.IndexOf(':'));
                string value = loopEntry.Substring(loopEntry.IndexOf(':') + 1);
                Parts.Add(new PropertyPair(key, value));
            }
        }
        Save();
    }

    /// <summary>
    /// Writes "name:value;" per part, so two parts give "a:1;b:2;". This reads back through Add
    /// only while names hold no ':' or ';' and values hold no ';'.
    /// </summary>
    private string GetData()
    {
        var builder = new System.Text.StringBuilder(300);
        foreach (var part in Parts)
        {
            builder.Append(part.Name);
            builder.Append(":");
            builder.Append(part.Value);
            builder.Append(";");
        }
        return builder.ToString();
    }

    private void Clear()
    {
        Configuration = null;
    }

    private void ValidateAndSetData(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            Configuration = null;
        }
        else
        {
            Add(value);
        }
    }
    #endregion
}
