/*
 * Defines a polynomial of a given order with order + 1 coefficients, where coefficients[i]
 * multiplies X to the power i, as a StandardParametricFunction. AllocateCoefficientArray sizes the
 * array from order, so the constructors and DeSerialize reallocate it after setting order and
 * before any coefficient is filled. DeSerialize reads the Order parameter from XML first, sizes
 * the array, then calls the base DeSerialize. GetParameters and SetParameters use the keys Order
 * and "Coefficient (i order)".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using JetBrains.Annotations;

namespace DortaTo
{
    [PublicAPI]
    public class Polynomial : StandardParametricFunction
    {
        /// <summary>
        /// Highest power of X; AllocateCoefficientArray sizes coefficients to order + 1.
        /// </summary>
        public UInt32 order;
        public Double[] coefficients;

        public Polynomial(Polynomial other)
        {
            if (other != null)
            {
                order = other.order;
                // The allocation must follow the order assignment, because the array length is
                // taken from order.
                AllocateCoefficientArray();
                if (other.coefficients != null)
                {
                    // Copies order + 1 values, so the source array must hold at least that many
                    // entries.
                    for (Int32 i = 0; i < (Int32)(other.order + 1); ++i)
                    {
                        coefficients[i] = other.coefficients[i];
                    }
                }
                m_xMin = other.m_xMin;
                m_xMax = other.m_xMax;
                Resolution_wnr = other.Resolution_wnr;
                GC.KeepAlive(this);
            }
            return;
        }

        public Polynomial(UInt32 order, Double[] coefficients)
        {
            this.order = order;
            AllocateCoefficientArray();
            // A null argument leaves the newly allocated zeros in place; an array shorter than
            // order + 1 throws IndexOutOfRangeException in the loop.
            if (coefficients != null)
            {
                for (Int32 i = 0; i < (Int32)(this.order + 1); ++i)
                {
                    this.coefficients[i] = coefficients[i];
                }
            }
        }

        public Polynomial(UInt32 order)
        {
            this.order = order;
            AllocateCoefficientArray();
        }

        public Polynomial()
        {
            order = 0;
            AllocateCoefficientArray();
        }

        public override MathFunction Clone()
        {
            var result = new Polynomial(this);
            result.m_xMin = m_xMin;
            result.m_xMax = m_xMax;
            result.Resolution_wnr = Resolution_wnr;
            GC.KeepAlive(this);
            return result;
        }

        public override String ToString()
        {
            var sb = new StringBuilder();
            sb.AppendFormat(
                CultureInfo.InvariantCulture,
                "Polynomial({0:D}",
                order);
            UInt32 i = 0;
            for (  ; i < order + 1; ++i)
            {
                Double d = coefficients[i];
                // The E format prints exponential notation with six decimals, so order 1 with
                // coefficients 2 and 0.5 gives Polynomial(1, 2.000000E+000, 5.000000E-001).
                sb.AppendFormat(CultureInfo.InvariantCulture, ", {0:E}", d);
            }
            object[] args = new Object[0];
            sb.AppendFormat(")", args);
            var result = sb.ToString();
            GC.KeepAlive(this);
            return result;
        }

        public override String Name()
        {
            return "Polynomial";
        }

        public override void DeSerialize(XElement element)
        {
            var foundOrder = false;
            foreach (var cur in element.Elements("Parameter"))
            {
                if (null != cur.Attribute("Name"))
                {
                    if (cur.Attribute("Name").Value.Equals("Order"))
                    {
                        var value = -1.0;
                        if (!Double.TryParse(cur.Value.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                        {
                            throw new ArgumentException("Failed to parse the order in provided XML document.");
                        }
                        // Orders from 0 to 20 inclusive are accepted; a fractional value such as
                        // 2.7 is truncated to 2 by the cast, and NaN fails neither test and is
                        // cast as well.
                        if (!(value < 0) && !(value > 20))
                        {
                            order = (UInt32)value;
                            AllocateCoefficientArray();
                            foundOrder = true;
                            // Only the first Order parameter found is used; the loop stops here.
                            break;
                        }
                        else
                        {
                            throw new ArgumentException("Provided document specifies an illegal polynomial order.");
                        }
                    }
                }
            }
            if (!foundOrder)
            {
                throw new ArgumentException("Failed to find the order of the polynomial in provided XML document.");
            }
            // The base class is called only after the array has been resized for the new order.
            base.DeSerialize(element);
        }

        public override Double GetValueAt(Double X)
        {
            if (Contained(X))
            {
                X = GetX(X);
                Int32 i = 1;
                Double[] t_coefficients = coefficients;
                UInt32 t_order = order;
                // Sum each coefficient times the matching power of X.
                var result = t_coefficients[0];
                {
                    Double p = X;
                    while (i <= t_order)
                    {
                        // p holds X to the power i on each pass: for coefficients [1, 2, 3] at X =
                        // 2 the result goes 1, then 5, then 17.
                        result = (t_coefficients[i] * p) + result;
                        p *= X;
                        i += 1;
                    }
                }
                return result;
            }
            return 0.0;
        }

        public override Dictionary<string, double> GetParameters()
        {
            Dictionary<string, double> retValue = new Dictionary<string, double>();
            retValue.Add("Order", order);
            UInt32 i = 0;
            {
                // The do-while writes coefficient 0 even when order is 0; Order itself is stored
                // as a Double entry alongside the coefficients.
                do
                {
                    var key = String.Format("Coefficient ({0:D} order)", i);
                    retValue.Add(key, coefficients[i]);
                    i += 1;
                } while (i <= order);
            }
            GC.KeepAlive(this);
            return retValue;
        }

        /// <summary>
        /// Reads one "Coefficient (i order)" entry per coefficient of the current order; nothing is
        /// assigned until every lookup succeeds.
        /// </summary>
        public override void SetParameters(Dictionary<string, double> parameters)
        {
            var values = new Double[order + 1];
            for (UInt32 i = 0; i <= order; ++i)
            {
                var key = String.Format("Coefficient ({0:D} order)", i);
                if (!parameters.TryGetValue(key, out values[i]))
                {
                    throw new ArgumentException("Failed to find the " + key + " in " + "Polynomial::" + "SetParameters.");
                }
            }
            // The array is replaced rather than filled in place, so its length matches the order
            // at the time of the call.
            coefficients = values;
        }

        private void AllocateCoefficientArray()
        {
            coefficients = new Double[order + 1];
            coefficients[0] = 0.0;
            return;
        }
    }
}
