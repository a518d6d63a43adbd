/*
 * Returns the natural log of the input's value at X, giving NaN for negative values and negative
 * infinity for 0. Clone copies the input recursively.
 */
using System;

namespace DortaTo
{
  public class Ln : Unary_MathOperator
  {
    public Ln(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var ln = new Ln(m_input.Clone());
      ln.m_xMin = m_xMin;
      ln.m_xMax = m_xMax;
      return ln;
    }

    public override string Name()
    {
      return "Ln";
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Log(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
