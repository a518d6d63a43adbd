/*
 * Returns the absolute value of the input function's result at each X. Clone copies the input
 * recursively and copies this operator's own stored limits.
 */
using System;

namespace DortaTo
{
  public class Abs : Unary_MathOperator
  {
    public Abs(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var abs = new Abs(m_input.Clone());
      abs.m_xMin = m_xMin;
      abs.m_xMax = m_xMax;
      return abs;
    }

    public override string Name()
    {
      return nameof(Abs);
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Abs(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
