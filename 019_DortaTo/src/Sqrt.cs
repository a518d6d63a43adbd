/*
 * Returns the square root of the input's value at X, so negative values give NaN. Clone copies the
 * input and the raw limit fields.
 */
using System;

namespace DortaTo
{
  public class Sqrt : Unary_MathOperator
  {
    public Sqrt(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var sqrt = new Sqrt(m_input.Clone());
      sqrt.m_xMin = m_xMin;
      sqrt.m_xMax = m_xMax;
      return sqrt;
    }

    public override string Name()
    {
      return nameof(Sqrt);
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Sqrt(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
