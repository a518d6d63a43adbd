/*
 * Base for one-variable functions that can be evaluated at x, printed, and round-tripped through
 * XML, each with an optional x range and an optional input filter. Serialize builds a
 * FunctionDescription element tagged with Name(), adds the subclass's child elements from
 * SerializeSetup, then writes XMin and XMax as Limit elements. Binary_MathOperator.DeSerialize
 * reads this back: it checks the Type with CheckDocumentIsOfThisType and restores the range with
 * ParseXAxisRange. Limits are written and parsed as invariant-culture text, so they read back the
 * same under any locale.
 */
using System;
using System.Xml.Linq;

namespace DortaTo
{
  public abstract class MathFunction
  {
    /// <summary>
    /// The range starts unbounded on both sides, so a function with no limits set accepts every x.
    /// </summary>
    public MathFunction()
    {
     
      m_xMin = Double.NegativeInfinity;
      m_xMax = Double.PositiveInfinity;
    }

    protected abstract XElement[] SerializeSetup();

    public virtual XElement Serialize()
    {
      var xml = new XElement("FunctionDescription");
      xml.SetAttributeValue("Type", Name());
      xml.Add(SerializeSetup());
      // Limits are read through the virtual xMin and xMax, so a subclass that narrows them in its
      // getters writes the narrowed range, not its own stored field.
      xml.Add(SerializeLimit(xMin, s_XMin));
      xml.Add(SerializeLimit(xMax, s_XMax));
      GC.KeepAlive(this);
      return xml;
    }

    public abstract MathFunction Clone();

    public abstract override string ToString();

    public abstract string Name();

    public abstract void DeSerialize(XElement element);

    protected MathFunction m_inputFilter = null;

    protected string ValueToString(double value)
    {
      var str = value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
      GC.KeepAlive(this);
      return str;
    }
    protected virtual XElement SerializeLimit(double value, string name)
    {
      var xml = new XElement(MathFunction.s_Limit);
      xml.SetAttributeValue(MathFunction.s_Name, name);
      xml.SetValue(ValueToString(value));
      GC.KeepAlive(this);
      return xml;
    }

    /// <summary>
    /// Only the first Limit child whose Name matches decides the result. If its text fails to
    /// parse, the method returns false without trying later matches; it also returns false when no
    /// child matches. Infinity written by ValueToString parses back under the invariant format.
    /// </summary>
    protected virtual bool TryParseLimit(XElement element, string name, ref double value)
    {
      if (null == element)
      {
        throw new ArgumentNullException("document", "Cannot parse a limit from a null XElement");
      }
      if (null == name)
      {
        throw new ArgumentNullException("name", "Cannot parse a limit with a null name from an XElement");
      }
      //
      var elements = element.Elements(s_Limit);
      if (null == elements)
      {
        throw new ArgumentException("Invalid XML document passed to MathFunction::TryParseLimit.");
      }
      foreach (var limit in elements)
      {
        if (limit.Attribute(s_Name).Value.Equals(name))
        {
          if (Double.TryParse(
            limit.Value,
            System.Globalization.NumberStyles.Any,
            System.Globalization.NumberFormatInfo.InvariantInfo,
            out value))
          {
            GC.KeepAlive(this);
            return true;
          }
          else
          {
            GC.KeepAlive(this);
            return false;
          }
        }
      }
      GC.KeepAlive(this);
      return false;
    }

    public static readonly string s_Limit = "Limit";
    public static readonly string s_XMin = "XMin";
    public static readonly string s_XMax = "XMax";
    public static readonly string s_Name = "Name";
    public static readonly string s_Value = "Value";

    /// <summary>
    /// A missing or unreadable limit falls back to infinity. This is needed because a failed
    /// Double.TryParse leaves the field set to zero through the ref argument.
    /// </summary>
    protected void ParseXAxisRange(XElement document)
    {
      if (!TryParseLimit(document, s_XMin, ref m_xMin))
        m_xMin = Double.NegativeInfinity;
      if (!TryParseLimit(document, s_XMax, ref m_xMax))
        m_xMax = Double.PositiveInfinity;
    }

    public abstract double GetValueAt(double x);
    public virtual double xMin { get => m_xMin; set => m_xMin = value; }
    public virtual MathFunction InputFilter { get => m_inputFilter; set => m_inputFilter = value; }

    protected double m_xMin;
    protected double m_xMax;
    public virtual double xMax { get => m_xMax; set => m_xMax = value; }

    /// <summary>
    /// Maps x through the input filter's own GetValueAt when a filter is set, so filters can be
    /// chained. With no filter, x passes through unchanged.
    /// </summary>
    protected double GetX(double x)
    {
      MathFunction filter = this.m_inputFilter;
      if (filter == null) return x;

      double filteredX = filter.GetValueAt(x);
      GC.KeepAlive(this);
      return filteredX;
    }

    /// <summary>
    /// A missing Type attribute is rejected the same way as a mismatched one.
    /// </summary>
    protected void CheckDocumentIsOfThisType(XElement element)
    {
      XAttribute typeAttribute = element.Attribute("Type");
      if(typeAttribute != null)
      {
        if (Name().Equals(typeAttribute.Value))
        {
          GC.KeepAlive(this);
          return;
        }
      }
      throw new ArgumentException("Invalid XML document passed to MathFunction::DeSerialize.");
    }

    private double m_resolution;
    public double Resolution_wnr { get => m_resolution; set => m_resolution = value; }

    /// <summary>
    /// A value inside the closed range is accepted outright. Outside it, X still counts when it
    /// lies within 1% of a bound's magnitude: xMax 10 and X 10.05 give a distance of 0.05, below
    /// 0.1, so the result is true. An infinite bound gives an infinite distance and never passes
    /// the tolerance test. A bound of 0 has zero tolerance.
    /// </summary>
    protected bool Contained(double X)
    {
      if(m_xMax >= X && m_xMin <= X)
      {
        return true;
      }

      double distanceToMax = Math.Abs(m_xMax - X);
      if(distanceToMax < Math.Abs(m_xMax) * 1e-2)
      {
        GC.KeepAlive(this);
        return true;
      }
      double distanceToMin = Math.Abs(m_xMin - X);
      if(distanceToMin < Math.Abs(m_xMin) * 1e-2)
      {
        GC.KeepAlive(this);
        return true;
      }
      return false;
    }
  }
}
