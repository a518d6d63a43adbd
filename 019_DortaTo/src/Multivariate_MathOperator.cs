/*
 * Base for operators that combine a list of term functions. Terms are serialized as child elements
 * in list order and rebuilt on DeSerialize through MathFunctionFactory, which replaces the whole
 * list. ToString joins the terms' text with the subclass's Operator symbol, e.g. terms X and X
 * with "+" give "X+X". The x limits it reports are derived from the terms.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace DortaTo
{
  public abstract class Multivariate_MathOperator : MathFunction
  {
    protected List<MathFunction> m_terms;
    public abstract string Operator();

    protected override XElement[] SerializeSetup()
    {
      var serializedTerms = new XElement[m_terms.Count];
      for (var i = 0; i < m_terms.Count; ++i)
      {
        serializedTerms[i] = m_terms[i].Serialize();
      }
      GC.KeepAlive(this);
      return serializedTerms;
    }

    public Multivariate_MathOperator(IEnumerable<MathFunction> terms)
    {
      m_terms = new List<MathFunction>();
      foreach (var mathFunction in terms)
      {
        m_terms.Add(mathFunction);
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// The factory builds its prototypes through this constructor with two null terms; DeSerialize
    /// later swaps in a new list in place of them.
    /// </summary>
    public Multivariate_MathOperator(MathFunction term1, MathFunction term2)
    {
      m_terms = new List<MathFunction>(2);
      m_terms.Add(term1);
      m_terms.Add(term2);
      GC.KeepAlive(this);
    }

    public MathFunction GetTerm(int index)
    {
      var mTerm = m_terms[index];
      GC.KeepAlive(this);
      return mTerm;
    }

    public override string ToString()
    {
      var stringList = new List<string>(m_terms.Count);
      foreach (var mathFunction in m_terms)
      {
        stringList.Add(mathFunction.ToString());
      }
      var str = string.Join(Operator(), stringList);
      GC.KeepAlive(this);
      return str;
    }

    public override void DeSerialize(XElement element)
    {
      CheckDocumentIsOfThisType(element);
      var elements = element.Elements("FunctionDescription");
      if (null == elements)
      {
        throw new ArgumentException("Invalid XML document passed to Multivariate_MathOperator::DeSerialize, no argument could be found to " + this.GetType() + ".");
      }

      var mathFunctionFactory = new MathFunctionFactory();
      m_terms = new List<MathFunction>();
      foreach (var xelement in elements)
      {
        m_terms.Add(mathFunctionFactory.DeSerialize(xelement));
      }
      ParseXAxisRange(element);
    }

    /// <summary>
    /// The lower limit is the largest term xMin and the upper limit is the smallest term xMax, so
    /// the range is where every term is defined; e.g. terms on [0,5] and [2,9] give [2,5]. An empty
    /// term list throws at m_terms[0].
    /// </summary>
    public override double xMin
    {
      get
      {
        var min = m_terms[0].xMin;
        for (var i = 0; i < m_terms.Count; ++i)
        {
          min = Math.Max(min, m_terms[i].xMin);
        }
        GC.KeepAlive(this);
        return min;
      }
      set
      {
        m_xMin = value;
      }
    }

    public override double xMax
    {
      get
      {
        var max = m_terms[0].xMax;
        for (var i = 0; i < m_terms.Count; ++i)
        {
          max = Math.Min(max, m_terms[i].xMax);
        }
        GC.KeepAlive(this);
        return max;
      }
      set
      {
        m_xMax = value;
      }
    }
  }
}
