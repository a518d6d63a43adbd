/*
 * Raises e to the input's value at X, so inputs above about 709.78 overflow to positive infinity.
 * Clone copies the input and the raw limit fields.
 */
using System;

namespace DortaTo
{
  public class Exp : Unary_MathOperator
  {
    public Exp(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var exp = new Exp(m_input.Clone());
      exp.m_xMin = m_xMin;
      exp.m_xMax = m_xMax;
      return exp;
    }

    public override string Name()
    {
      return "Exp";
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Exp(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
