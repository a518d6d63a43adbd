/*
 * Holds one numeric literal of an expression, boxed as either an int or a double depending on
 * which constructor ran, together with an integer unit code and prefix order that start at zero
 * and are set later by the parser. It is always scalar, GetValue widens either kind to double, and
 * ToString renders pi as a symbol.
 */
using System;

namespace RalleLin.TraceMath.Intermediate
{


    /// <summary>
    /// Any constant values in a 'TraceMathIntermediateExpression' are represented as a ConstantParameter object.
    /// 
    /// In the current version this object should only be used by the TraceMathParser when it creates parsed expressions.
    /// </summary>
    internal sealed class ConstantParameter : IExpression
    {
        private object scalarValue;

        public ConstantParameter(double value)
        {
            scalarValue = value;
            UnitOfValue = 0;
            PrefixOrder = 0;
        }

        public ConstantParameter(int value)
        {
            scalarValue = value;
            UnitOfValue = 0;
            PrefixOrder = 0;
        }

        public int UnitOfValue
        {
            get;
            set;
        }

        public int PrefixOrder
        {
            get;
            set;
        }

        public override string ToString()
        {
            if (scalarValue is double)
            {
                // Double.Epsilon is the smallest positive double, so this only matches a value
                // exactly equal to Math.PI.
                if (Math.Abs((double)scalarValue - Math.PI) < Double.Epsilon)
                {
                    return "π";
                }
                return string.Format(" 'Value {0:F}'", scalarValue);
            }
            else if (scalarValue is int)
            {
                int val = (int)scalarValue;
                return string.Format(" 'Value {0:D}'", val);
            }

            return scalarValue.ToString();
        }

        public double GetValue()
        {
            // A boxed int cannot be unboxed straight to double, so it is unboxed as int first and
            // then widened; for example a boxed 4 yields 4.0.
            if (scalarValue.GetType() == typeof(int))
            {
                return (double)(int)scalarValue;
            }

            return (double)scalarValue;
        }

        public Type TypeOfValue()
        {
            return scalarValue.GetType();
        }

        public bool IsScalar
        {
            get
            {
                return true;
            }
        }



    }
}
