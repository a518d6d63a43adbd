/*
 * Identity function that returns its argument unchanged, so new Sin(new X()) evaluates Sin at X
 * itself. It serializes as a single value element containing the text X. DeSerialize accepts a
 * document only when that element exists with exactly that text, and then reads the x-axis range.
 */
using System;
using System.Xml.Linq;

namespace DortaTo
{
  public class X : MathFunction
  {
    protected override XElement[] SerializeSetup()
    {
      XElement[] xelementArray = new XElement[1];
      var x = new XElement(s_Value);
      x.SetValue("X");
      xelementArray[0] = x;
      GC.KeepAlive(this);
      return xelementArray;
    }

    public X()
    {
    }

    public override MathFunction Clone()
    {
      var x = new X();
      x.m_xMin = m_xMin;
      x.m_xMax = m_xMax;
      return x;
    }

    public override string ToString()
    {
      return "X";
    }

    public override string Name()
    {
      return "Input";
    }

    public override void DeSerialize(XElement element)
    {
      CheckDocumentIsOfThisType(element);
      XElement xelement = element.Element(s_Value);
      if (null == xelement)
      {
        throw new ArgumentException("Invalid XML document passed to X::DeSerialize.");
      }

      if (!xelement.Value.Equals("X"))
      {
        throw new ArgumentException("Invalid XML document passed to X::DeSerialize.");
      }

      ParseXAxisRange(element);
    }

    public override double GetValueAt(double X)
    {
      return X;
    }
  }
}
