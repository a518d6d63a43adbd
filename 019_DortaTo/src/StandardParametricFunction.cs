/*
 * Serializes functions that are fully described by named numbers. Subclasses supply GetParameters
 * and SetParameters, and this class writes each entry as a Parameter element and reads the entries
 * back into one dictionary.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using System.Collections.Generic;

namespace DortaTo
{
  public abstract class StandardParametricFunction : MathFunction, IParametricFunction
  {
    public abstract Dictionary<string, double> GetParameters();
    public abstract void SetParameters(Dictionary<string, double> parameters);

    /// <summary>
    /// Reads back what Serialize wrote: one Parameter element per entry, then the x limits.
    /// </summary>
    public override void DeSerialize(XElement document)
    {
      CheckDocumentIsOfThisType(document);
      var parameters = new Dictionary<string, double>();
      foreach (var element in document.Elements("Parameter"))
      {
        // Values are parsed with invariant culture and any number style, which matches the
        // invariant text written by SerializeSetup; when a Name repeats, the last value is kept.
        if (!Double.TryParse(element.Value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out double value))
        {
          throw new ArgumentException("Failed to parse the parameter " + (string)element.Attribute("Name") + " in StandardParametricFunction::DeSerialize.");
        }
        parameters[(string)element.Attribute("Name")] = value;
      }
      SetParameters(parameters);
      ParseXAxisRange(document);
    }

    protected override XElement[] SerializeSetup()
    {
      XElement xelement;
      var parameters = GetParameters();
      var serialization = new XElement[parameters.Count];
      var n = 0;

      foreach (var p in parameters)
      {
        xelement = new XElement("Parameter");
        xelement.SetAttributeValue("Name", p.Key);
        // Invariant formatting keeps the decimal separator a dot whatever the current culture is.
        xelement.SetValue(p.Value.ToString(NumberFormatInfo.InvariantInfo));
        serialization[n] = xelement;
        ++n;
      }
      GC.KeepAlive(this);
      return serialization;
    }
  }
}
