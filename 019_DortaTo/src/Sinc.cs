/*
 * Computes sin(w·u)/(w·u) for the input value u at X and a width w that defaults to 1. Clone
 * carries the width along.
 */
using System;

namespace DortaTo
{
  public class Sinc : Unary_MathOperator
  {
    private double m_width;     

    public Sinc(MathFunction @in, double width) : base(@in)
    {
      m_width = width;
    }

    public Sinc(MathFunction @in) : base(@in)
    {
      m_width = 1.0;
    }

    public double Width
    {
      get => this.m_width;

      set
      {
        this.m_width = value;
      }
    }

    public override MathFunction Clone()
    {
      var sinc = new Sinc(m_input.Clone(), m_width);
      sinc.m_xMin = m_xMin;
      sinc.m_xMax = m_xMax;
      return sinc;
    }

    public override string Name()
    {
      return nameof(Sinc);
    }

    public override double GetValueAt(double X)
    {
      var xInput = m_input.GetValueAt(X);
      var width = this.m_width;
      // double.Epsilon is the smallest positive double, so only a product of exactly zero takes
      // this branch and gets the limit value 1; e.g. w 2 and u π/4 give about 0.637.
      if (Math.Abs(width * xInput) < double.Epsilon)
      {
        GC.KeepAlive(this);
        return 1.0;
      }
      return Math.Sin(width * xInput) / (width * xInput);
    }
  }
}
