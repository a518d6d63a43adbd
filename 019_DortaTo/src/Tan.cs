/*
 * Applies Math.Tan to the input's value at X in radians, which gives very large values near odd
 * multiples of π/2. Clone copies the input and this operator's own limits.
 */
using System;

namespace DortaTo
{
  public class Tan : Unary_MathOperator
  {
    public Tan(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var tan = new Tan(m_input.Clone());
      tan.m_xMin = m_xMin;
      tan.m_xMax = m_xMax;
      return tan;
    }

    public override string Name()
    {
      return nameof(Tan);
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Tan(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
