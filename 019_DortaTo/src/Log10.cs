/*
 * Returns the base-10 log of the input's value at X, so 100 gives 2 and a negative input gives
 * NaN. Clone copies the input and this operator's own limits.
 */
using System;

namespace DortaTo
{
  public class Log10 : Unary_MathOperator
  {
    public Log10(MathFunction @in) : base(@in)
    {
    }

    public override MathFunction Clone()
    {
      var log10 = new Log10(m_input.Clone());
      log10.m_xMin = m_xMin;
      log10.m_xMax = m_xMax;
      return log10;
    }

    public override string Name()
    {
      return "Log10";
    }

    public override double GetValueAt(double X)
    {
      var result = Math.Log10(m_input.GetValueAt(X));
      GC.KeepAlive(this);
      return result;
    }
  }
}
