using System;
using System.Xml.Linq;

namespace DortaTo
{


  /// <summary>
  ///  A de-serialization class, from an XML representation to an actual mathematical operator.
  /// </summary>
  public class MathFunctionFactory
  {

    public MathFunctionFactory()
    {
    }

    /// <summary>
    ///  Take a serialized XML document, and output a mathematical operator.
    /// </summary>
    /// <param name="element"> The serialized document.  This document should start with a FunctionDescription element, which contains a
    /// Type attribute. Based on this Type attribute, the appropriate mathematical function will be selected, if
    /// it can be found. </param>
    /// <returns>Returns the de-serialized version of the function described by element. </returns>
    public MathFunction DeSerialize(XElement element)
    {
      if (null == element)
      {
        throw new ArgumentNullException("Null input passed to MathFunctionFactory::DeSerialize.");
      }
      // Only the Type attribute is read here; the matched function's own DeSerialize reads the
      // rest of the element.
      XAttribute typeAttribute = element.Attribute("Type");
      if (null == typeAttribute)
      {
        throw new ArgumentException("Argument passed to MathFunctionFactory::DeSerialize was not a serialization of a MathFunction.");
      }
      MathFunction function = GetFunctionWithName(typeAttribute.Value);
      function.DeSerialize(element);
      return function;
    }
    private MathFunction GetFunctionWithName(string name)
    {
      // A fresh set of instances is built on every call, so the returned function is never shared
      // with an earlier caller; the null inputs are placeholders that DeSerialize replaces.
      MathFunction[] array = new MathFunction[20]
      {
      new Gaussian(),
      new Lorentzian(),
      new Polynomial(),
      new Scalar(1.0),
      new Sqrt(null),
      new Log10(null),
      new LogX(null, null),
      new Ln(null),
      new Pow10(null),
      new Exp(null),
      new Addition(null, null),
      new Subtraction(null, null),
      new Multiplication(null, null),
      new Division(null, null),
      new Min(null, null),
      new Max(null, null),
      new Sin(null),
      new Cos(null),
      new Tan(null),
      new Abs(null)
      };
      for (int index = 0; index < array.Length; ++index)
      {
        MathFunction mathFunction = array[index];
        // Matching is exact and case-sensitive against Name(), not ToString(); the first match in
        // array order wins.
        if (name.Equals(mathFunction.Name()))
        {
          return mathFunction;
        }
      }
      // An unknown Type name fails here rather than returning null.
      throw new ArgumentException("No MathFunction with name: " + name + " could be found by MathFunctionFactory.");
    }
  }
}
