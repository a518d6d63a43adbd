/*
 * Applies Math.Sin to the input's value at X, which it treats as radians. Clone copies the input
 * and this operator's own stored limits rather than the combined ones.
 */
using System;

namespace DortaTo
{
  public class Sin : Unary_MathOperator
  {
    public Sin(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var sin = new Sin(m_input.Clone());
      sin.m_xMin = m_xMin;
      sin.m_xMax = m_xMax;
      return sin;
    }

    public override string Name()
    {
      return nameof(Sin);
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Sin(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
