/*
 * Adds up any number of term functions at a given X, using the term list held by
 * Multivariate_MathOperator, and reports "+" as the symbol used to join the terms' text.
 */
using System;
using System.Collections.Generic;

namespace DortaTo
{
  public class Addition : Multivariate_MathOperator
  {
    public Addition(IEnumerable<MathFunction> terms) : base(terms)
    {
    }

    public Addition(MathFunction term1, MathFunction term2) : base(term1, term2)
    {
    }

    public override MathFunction Clone()
    {
      // Clones each term into the new list, so the copy does not share its terms with this one.
      var terms = new List<MathFunction>();
      foreach (var term in this.m_terms)
        terms.Add(term.Clone());
      var addition = new Addition(terms);
      addition.xMin = xMin;
      addition.m_xMax = m_xMax;
      return addition;
    }

    public override string Operator()
    {
      return "+";
    }

    public override string Name()
    {
      return "Addition";
    }

    public override double GetValueAt(double X)
    {
      // An empty term list yields 0; otherwise each term's value is added in list order, e.g.
      // terms returning 2 and 3 give 5.
      var sum = 0.0;

      foreach (var mathFunction in m_terms)
      {
        sum = mathFunction.GetValueAt(X) + sum;
      }
      GC.KeepAlive(this);
      return sum;
    }
  }
}
