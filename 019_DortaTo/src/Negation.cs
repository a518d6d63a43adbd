/*
 * Returns the input's value at X with its sign flipped, so 3 becomes -3. Clone copies the input
 * recursively and copies the raw m_xMin and m_xMax fields.
 */
using System;

namespace DortaTo
{
  public class Negation : Unary_MathOperator
  {
    public Negation(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var negation = new Negation(m_input.Clone());
      negation.m_xMin = m_xMin;
      negation.m_xMax = m_xMax;
      return negation;
    }

    public override string Name()
    {
      return "Negation";
    }

    public override double GetValueAt(double X)
    {
      var result = -m_input.GetValueAt(X);
      GC.KeepAlive(this);
      return result;
    }
  }
}
