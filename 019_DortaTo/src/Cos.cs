/*
 * Applies Math.Cos to the input's value at X, which it treats as radians. Clone copies the input
 * and the raw limit fields rather than the combined limits.
 */
using System;

namespace DortaTo
{
  public class Cos : Unary_MathOperator
  {
    public Cos(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var cos = new Cos(m_input.Clone());
      cos.m_xMin = m_xMin;
      cos.m_xMax = m_xMax;
      return cos;
    }

    public override string Name()
    {
      return nameof(Cos);
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Cos(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
