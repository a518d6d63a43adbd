/*
 * Returns 10 raised to the input's value at X, the inverse of Log10, so an input of 2 gives 100.
 * Clone copies the input recursively.
 */
using System;

namespace DortaTo
{
  public class Pow10 : Unary_MathOperator
  {
    public Pow10(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var pow10 = new Pow10(m_input.Clone());
      pow10.m_xMin = m_xMin;
      pow10.m_xMax = m_xMax;
      return pow10;
    }

    public override string Name()
    {
      return "Pow10";
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Pow(10.0, m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
