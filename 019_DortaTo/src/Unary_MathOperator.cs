/*
 * Base for operators with one input function. The input is serialized as the single child element
 * and rebuilt by MathFunctionFactory on DeSerialize. ToString prints the Name followed by the
 * input in brackets, e.g. "Sin(X)".
 */
using System;
using System.Xml.Linq;

namespace DortaTo
{
  public abstract class Unary_MathOperator : MathFunction
  {
    public MathFunction m_input;
    protected override XElement[] SerializeSetup()
    {
      XElement[] xelementArray = new XElement[1];
      xelementArray[0] = m_input.Serialize();
      GC.KeepAlive(this);
      return xelementArray;
    }

    public Unary_MathOperator(MathFunction @in)
    {
      m_input = @in;
    }

    public override string ToString()
    {
      MathFunction input = m_input;
      var str = string.Format("{0:S}({1:S})", Name(), input.ToString());
      GC.KeepAlive(this);
      return str;
    }

    public override void DeSerialize(XElement element)
    {
      CheckDocumentIsOfThisType(element);
      var mathFunctionFactory = new MathFunctionFactory();
      // Only the first FunctionDescription child is used; if there is none, the factory's null
      // check throws ArgumentNullException.
      m_input = mathFunctionFactory.DeSerialize(element.Element("FunctionDescription"));
      ParseXAxisRange(element);
    }

    public override double xMin
    {
      get
      {
        // The reported range is this operator's own limits intersected with the input's, e.g. own
        // [0,10] and input [-5,5] give [0,5].
        var min = Math.Max(m_xMin, m_input.xMin);
        GC.KeepAlive(this);
        return min;
      }
      set
      {
        m_xMin = value;
      }
    }

    public override double xMax
    {
      get
      {
        var max = Math.Min(m_xMax, m_input.xMax);
        GC.KeepAlive(this);
        return max;
      }
      set
      {
        m_xMax = value;
      }
    }
  }
}
