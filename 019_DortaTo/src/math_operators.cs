/*
 * Two-argument functions built from two child MathFunction terms: division, power and logarithm.
 * Binary_MathOperator holds the terms and serializes them as two nested FunctionDescription
 * children in term1, term2 order. Its DeSerialize reads them back in that same order through
 * MathFunctionFactory before parsing the range. Evaluation calls GetValueAt on both terms at the
 * same x and combines the results. The range reported by xMin and xMax is the overlap of the
 * node's own limits with both terms' ranges. Binary_MathFunction only changes the printed form
 * from infix to call notation.
 */
using System;
using System.Xml.Linq;

namespace DortaTo
{
  /// <summary>
  /// Both public term fields must be set before serializing, printing, evaluating or reading the
  /// range, since each of those dereferences them.
  /// </summary>
  public abstract class Binary_MathOperator : MathFunction 
  {
    public MathFunction m_term1;
    public MathFunction m_term2;

    public abstract string Operator();

    protected override XElement[] SerializeSetup()
    {
      var xml = new XElement[2];
      xml[0] = m_term1.Serialize();
      xml[1] = m_term2.Serialize();
      GC.KeepAlive(this);
      return xml;
    }

    public Binary_MathOperator(MathFunction term1, MathFunction term2) : base()
    {
      m_term1 = term1;
      m_term2 = term2;
    }

    public override string ToString()
    {
      var rhs = this.m_term2;
      var lhs = this.m_term1;
      // Each side is wrapped in parentheses, so terms printing as x and 2 give "(x)/(2)". Nested
      // operators therefore need no precedence rules.
      var str = string.Format("({0:S}){1:S}({2:S})", lhs.ToString(), Operator(), rhs.ToString());
      GC.KeepAlive(this);
      return str;
    }

    public override void DeSerialize(XElement element)
    {
      this.CheckDocumentIsOfThisType(element);
      // Only direct FunctionDescription children are taken, and only the first two are used; any
      // further ones are ignored.
      var elements = element.Elements("FunctionDescription");
      if (null == elements)
      {
        string message = "Invalid XML document passed to Binary_MathOperator::DeSerialize, no argument could be found to " + this.GetType() + ".";
        throw new ArgumentException(message);
      }
      using (var enumerator = elements.GetEnumerator())
      {
        var factory = new MathFunctionFactory();
        if (enumerator.MoveNext())
        {
          // Deserialize first argument
          this.m_term1 = factory.DeSerialize(enumerator.Current);
          if (enumerator.MoveNext())
          {
            // Deserialize second argument
            this.m_term2 = factory.DeSerialize(enumerator.Current);
            // The range is parsed only after both terms exist. With a single child the method
            // throws before touching the limits, but the first term has already been replaced by
            // then.
            ParseXAxisRange(element);
          }
          else
          {
            string message = "Invalid XML document passed to Binary_MathOperator::DeSerialize, no argument could be found to " + this.GetType() + ".";
            throw new ArgumentException(message);
          }
        }
        else
        {
          string message = "Invalid XML document passed to Binary_MathOperator::DeSerialize, no argument could be found to " + this.GetType() + ".";
          throw new ArgumentException(message);
        }
      }
    }


    public override double xMin {
      get
      {
        var lhs = this.m_term1;
        var rhs = this.m_term2;

        // Taking the largest lower bound intersects the ranges: an own bound of -Infinity with
        // terms starting at 0 and 2 yields 2. The setter still writes only the node's own field.
        var min = System.Math.Max(m_xMin, System.Math.Max(lhs.xMin, rhs.xMin));
        GC.KeepAlive(this);
        return min;
      }
      set { m_xMin = value; }
    }

    public override double xMax
    {
      get
      {
        var lhs = this.m_term1;
        var rhs = this.m_term2;
        // Mirrors xMin using the smallest upper bound: an own bound of 10 with terms ending at 5
        // and Infinity yields 5.
        var max = System.Math.Min(m_xMax, System.Math.Min(lhs.xMax, rhs.xMax));
        GC.KeepAlive(this);
        return max;
      }
      set { m_xMax = value; }
    }

  }
  public abstract class Binary_MathFunction : Binary_MathOperator
  {
    public Binary_MathFunction(MathFunction term1, MathFunction term2) : base(term1, term2) { }
    public override string ToString()
    {
      var rhs = this.m_term2;
      var lhs = this.m_term1;
      // Prints as a call, for example "Log(x, 2)".
      var str = string.Format("{0:S}({1:S}, {2:S})", Operator(), lhs.ToString(), rhs.ToString());
      GC.KeepAlive(this);
      return str;
    }
  }

  public class Division : Binary_MathOperator
  {
    public Division(MathFunction term1, MathFunction term2) : base(term1, term2) { }

    public override MathFunction Clone()
    {
      // The fields are copied directly rather than through the xMin and xMax getters. This way the
      // clone keeps its own limits instead of freezing the intersection with its terms. Each term
      // is copied with its own Clone.
      return new Division(this.m_term1.Clone(), this.m_term2.Clone()) { m_xMin = this.m_xMin, m_xMax = this.m_xMax };
    }

    public override string Operator()
    {
      return "/";
    }

    public override string Name()
    {
        return "Division";
    }

    public override double GetValueAt(double X)
    {
      var x = this.m_term1.GetValueAt(X);
      var y = this.m_term2.GetValueAt(X);
      // Follows IEEE division: a zero divisor gives positive or negative infinity, or NaN when the
      // numerator is also zero.
      var z = x / y;
      GC.KeepAlive(this);
      return z;
    }
  }

  public class PowerOf : Binary_MathOperator
  {
    public PowerOf(MathFunction term1, MathFunction term2) : base(term1, term2) { }

    public override MathFunction Clone()
    {
      return new PowerOf(this.m_term1.Clone(), this.m_term2.Clone()) { m_xMin = this.m_xMin, m_xMax = this.m_xMax };
    }

    public override string Operator()
    {
      return "^";
    }

    public override string Name()
    {
        return "PowerOf";
    }

    public override double GetValueAt(double X)
    {
      var x = this.m_term1.GetValueAt(X);
      var y = this.m_term2.GetValueAt(X);
      // Math.Pow returns NaN for a negative base with a non-integer exponent, e.g. (-8)^(1/3).
      var z = System.Math.Pow(x, y);
      GC.KeepAlive(this);
      return z;
    }
  }

  // Log(expression, basedon) - returns the logarithm of the expression with basedon as 
  // the logarithmic base.
  public class LogX : Binary_MathFunction
  {
    public LogX(MathFunction term1, MathFunction term2) : base(term1, term2) { }
    public override MathFunction Clone()
    {
      return new LogX(this.m_term1.Clone(), this.m_term2.Clone()) { m_xMin = this.m_xMin, m_xMax = this.m_xMax };
    }
    public override string Operator()
    {
      return "Log";
    }

    public override string Name()
    {
        return "Log";
    }

    public override double GetValueAt(double X)
    {
      var x = this.m_term1.GetValueAt(X);
      var y = this.m_term2.GetValueAt(X);
      // term2 is the base, so values 8 and 2 give 3. Math.Log returns NaN for a negative argument
      // or a base of 1.
      var z = System.Math.Log(x, y);
      GC.KeepAlive(this);
      return z;
    }
  }
}
