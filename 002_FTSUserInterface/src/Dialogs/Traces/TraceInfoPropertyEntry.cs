/*
 * Holds one name/value row of the trace information display, tagged with a field identifier and a
 * display group. Equality and hashing use only Name.
 */
using System;

using RalleLin.Plugins;

namespace FTSUserInterface.Dialogs.Traces
{
  /// <summary>
  /// Represents a single property to be displayed in the TraceInfo window. Contains information regarding the name, value and display group of the property.
  /// </summary>
  public struct TraceInfoPropertyEntry
  {
    /// <summary>
    /// Free-title entries get NotDefined, which TraceInfoPropertyCollection.Add never filters out.
    /// </summary>
    public TraceInfoPropertyEntry(string title, string value, PropertyGroupType group)
      : this()
    {
      TraceInfoFieldIdentifier = TraceInfoFieldIdentifier.NotDefined;
      Name = title;
      Value = value;
      Group = group;
    }

    public TraceInfoPropertyEntry(TraceInfoFieldIdentifier identifier, string value, PropertyGroupType group)
      : this()
    {
      TraceInfoFieldIdentifier = identifier;
      // Name is taken from the resource mapper, so it is the display text for the identifier
      // rather than a caller-supplied string.
      Name = TraceInfoFieldIdentifierResourceMapper.GetResourceString(identifier);
      Value = value;
      Group = group;
    }

    public TraceInfoFieldIdentifier TraceInfoFieldIdentifier { get; private set; }
    public string Name { get; private set; }
    public string Value { get; private set; }
    public PropertyGroupType Group { get; private set; }

    /// <summary>
    /// The hash matches Equals by using Name alone, so Name must be non-null before the entry is
    /// hashed.
    /// </summary>
    public override int GetHashCode()
    {
      return Name.GetHashCode();
    }

    public override bool Equals(object obj)
    {
      if (!(obj is TraceInfoPropertyEntry))
      {
        return false;
      }

      return Equals((TraceInfoPropertyEntry)obj);
    }

    public bool Equals(TraceInfoPropertyEntry other)
    {
      // Value, Group and identifier are ignored: two entries named alike with values "1" and "2"
      // compare equal.
      return String.Equals(Name, other.Name);
    }

    public static bool operator ==(TraceInfoPropertyEntry entry1, TraceInfoPropertyEntry entry2)
    {
      return entry1.Equals(entry2);
    }

    public static bool operator !=(TraceInfoPropertyEntry entry1, TraceInfoPropertyEntry entry2)
    {
      return !entry1.Equals(entry2);
    }

  }
}
