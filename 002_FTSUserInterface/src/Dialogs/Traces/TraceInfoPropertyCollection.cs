/*
 * Collects the property entries for one spectrum and drops those that the spectrum's device plugin
 * does not list in its field configuration. The plugin and its configuration are looked up once,
 * in the constructor, from the spectrum's series identifier. Add and AddRange then filter each
 * entry, and ToList returns the accumulated entries.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalleLin;
using RalleLin.Plugins;

namespace FTSUserInterface.Dialogs.Traces
{
  public class TraceInfoPropertyCollection : IEnumerable
  {
    private List<TraceInfoPropertyEntry> _properties;
    private ISpectrum _spectrum;
    private ISpectrumDevicePlugin _devicePlugin;
    private IReadOnlyList<TraceInfoFieldIdentifier> _fieldConfiguration;

    public TraceInfoPropertyCollection(ISpectrum spectrum, IDeviceManagerWithPlugins deviceManager)
    {
      _spectrum = spectrum;
      _properties = new List<TraceInfoPropertyEntry>();
      // The plugin may be absent; the null-conditional call then leaves the configuration null,
      // which turns filtering off.
      _devicePlugin = deviceManager.GetSpectrumPluginForIdentifier(spectrum.SeriesIdentifier);
      _fieldConfiguration = _devicePlugin?.GetTraceInfoFieldConfiguration(spectrum.SeriesIdentifier);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
      return _properties.GetEnumerator();
    }

    public List<TraceInfoPropertyEntry> ToList()
    {
      return _properties;
    }

    public void Add(TraceInfoPropertyEntry property)
    {
      // Entries built from a free title carry NotDefined and are always kept.
      if (property.TraceInfoFieldIdentifier != TraceInfoFieldIdentifier.NotDefined)
      {
        if (!IsValidForConfiguration(property))
        {
          // Rejected entries are dropped silently, with no error raised.
          return;
        }
      }

      _properties.Add(property);
    }

    public void AddRange(IEnumerable<TraceInfoPropertyEntry> properties)
    {
      foreach (TraceInfoPropertyEntry traceInfoProperty in properties)
      {
        Add(traceInfoProperty);
      }
    }

    private bool IsValidForConfiguration(TraceInfoPropertyEntry property)
    {
      // With no configuration, every entry passes.
      if (_fieldConfiguration == null)
      {
        return true;
      }

      // For example, if the configuration lists only XMin and XMax, a YMin entry is rejected.
      return _fieldConfiguration.Any(p => p == property.TraceInfoFieldIdentifier);
    }
  }
}
