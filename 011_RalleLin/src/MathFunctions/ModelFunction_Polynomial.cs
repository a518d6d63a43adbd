/*
 * Describes a polynomial of order 0 to 99 whose coefficients p0 … pN are fitted parameters, with
 * coefficient i multiplying x to the power i. The Order setter sizes the Coefficient array, and
 * the other members walk that array. So the native function, its parameter count and the read-back
 * after a fit all use Order + 1 slots with no baseline slot. The XElement constructor reads the x
 * range, then the PolyOrder element, then the coefficients, because the array must exist before
 * coefficients can be placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;

namespace RalleLin.MathFunctions
{
    public class ModelFunction_Polynomial : ModelFunction_Template
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="order">The order of the polynomial must be between MinimumOrder and MaximumOrder</param>
        public ModelFunction_Polynomial(int order)
        {
            // The range check runs before anything is allocated, so an order of 100 or -1 throws
            // ArgumentException.
            if (order > MaximumOrder || order < MinimumOrder)
            {
                throw new System.ArgumentException(String.Format(
                    "The order of a polynomial must be between {0:D} and {1:D}", MinimumOrder, MaximumOrder),
                    "order");
            }
            _order = order;
            Coefficient = new FunctionParameter[Math.Abs(_order) + 1];
            for (int i = 0; i < _order + 1; i++)
            {
                // Each coefficient starts at 1.0 and unfixed, named p0, p1, …; order 2 yields p0,
                // p1 and p2, describing 1 + x + x².
                Coefficient[i] = new FunctionParameter(
                    GetNameForCoefficient(i),
                    String.Format("{0:D} order coefficient", i),
                    1.0,
                    0.0,
                    false);
            }
        }

        /// <summary>
        /// Does not chain to the base XElement constructor: the implicit base call sets an
        /// unbounded default range, which Deserialize_XRange then replaces.
        /// </summary>
        public ModelFunction_Polynomial(XElement serialization)
        {
            Deserialize_XRange(serialization);
            Deserialize_OrderOfPolynomial(serialization);
            Deserialize_CoefficientsForPolynomial(serialization);
        }

        /// <summary>
        /// Gets and sets the order of the polynomial.
        /// </summary>
        public int Order
        {
            get
            {
                return _order;
            }
            set
            {
                // Replaces the whole array, so each index holds a default parameter (null name,
                // zero value) until it is set through UpdateParameter or deserialization.
                _order = value;
                Coefficient = new FunctionParameter[Math.Abs(_order) + 1];
            }
        }

        public override String TypeName()
        {
            return "Polynomial";
        }

        public override IList<FunctionParameter> ListParameters()
        {
            List<FunctionParameter> result = new List<FunctionParameter>();
            // Copies coefficients in ascending order, so a list index equals the power of x and
            // the index UpdateParameter expects.
            foreach (FunctionParameter param in Coefficient)
            {
                result.Add(param);
            }
            return result;
        }

        public override void UpdateParameter(int index, FunctionParameter newValue)
        {
            if (index < 0 || index >= Coefficient.Length)
            {
                throw new System.ArgumentException("Invalid index when updating the polynomial model function.",
                    "index");
            }
            Coefficient[index] = newValue;
        }

        public override IFunction GenerateFunction()
        {
            DortaTo.Polynomial result = new DortaTo.Polynomial((uint)this.Order);
            for (int i = 0; i < Coefficient.Length; i++)
            {
                result.coefficients[i] = Coefficient[i].Value;
            }
            return GenerateFunction(result);
        }

        public override IModelFunction Clone()
        {
            ModelFunction_Polynomial result = new ModelFunction_Polynomial(Order);
            for (int order = 0; order < Coefficient.Length; order++)
            {
                // Coefficients are structs, so copying the array elements gives the clone its own
                // values.
                result.Coefficient[order] = Coefficient[order];
            }
            return result;
        }

        public override SelteTia.FTSFunc CreateNativeFunction()
        {
            SelteTia.FunctionFit fitFunc = new SelteTia.FunctionFit();
            // The native function gets the values in ascending order, and the fix flags below use
            // the same indices.
            double[] coefficients = new Double[_order + 1];
            for (int i = 0; i < Coefficient.Length; i++)
            {
                coefficients[i] = Coefficient[i].Value;
            }
            SelteTia.FTSFunc result = fitFunc.CreatePolynomialFunction(Order, coefficients);
            for (uint i = 0; i < Coefficient.Length; i++)
            {
                result.SetParameterFix(i, Coefficient[i].Fix);
            }
            return result;
        }

        public override uint NumberOfNativeParameters()
        {
            // An order 2 polynomial reports 3 native slots, matching the array length that
            // UpdateParameters reads back.
            return (uint)(Order + 1);
        }

        public override void UpdateParameters(SelteTia.FTSFunc nativeParameters, uint startIndex)
        {
            for (uint i = 0; i < Coefficient.Length; i++)
            {
                // Reads Coefficient.Length consecutive slots from startIndex; after a Gaussian in
                // a sum, an order 1 polynomial reads slots 4 and 5.
                Coefficient[i].Value = nativeParameters.GetParameterValue(startIndex + i);
                Coefficient[i].Error = nativeParameters.GetParameterError(startIndex + i);
            }
        }

        public override XElement Serialize()
        {
            XElement root = base.Serialize();
            // The order is written with the invariant culture, matching the invariant parse in
            // Deserialize_OrderOfPolynomial.
            root.Add(new XElement(s_Order, _order.ToString("D", System.Globalization.CultureInfo.InvariantCulture)));
            return root;
        }

        public override String Name()
        {
            return "Polynomial";
        }

        public override String ShortName()
        {
            return "Poly";
        }

        public override String PrintParameters()
        {
            String slopeIntercept = "";
            // Only orders 0 to 3 get a written formula; order 5 returns "(order = 5), " with
            // nothing after it.
            switch (_order)
            {
                case 0:
                    slopeIntercept = "y = p0";
                    break;
                case 1:
                    slopeIntercept = "y = p1x + p0";
                    break;
                case 2:
                    slopeIntercept = "y =p2x² + p1x + p0";
                    break;
                case 3:
                    slopeIntercept = "y = p3x³ + p2x² + p1x + p0";
                    break;
            }
            return String.Format("(order = {0:D}), " + slopeIntercept, _order);
        }

        protected void Deserialize_Parameters(XElement serialization)
        {
            Deserialize_CoefficientsForPolynomial(serialization);
        }

        private static String GetNameForCoefficient(int order)
        {
            return String.Format(NumberFormatInfo.InvariantInfo, "p{0:D}", order);
        }

        private void Deserialize_OrderOfPolynomial(XElement serialization)
        {
            // The order element must be present. Its text is parsed as an invariant-culture
            // integer and assigned through the Order setter, which allocates the array filled
            // next.
            XElement orderEl = serialization.Element(s_Order);
            if (orderEl == null)
            {
                throw new System.ArgumentException(
                    "Invalid XML passed to ModelFunction_Polynomial - the order is missing.");
            }
            int order = Int32.Parse(orderEl.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
            Order = order;
        }

        private void Deserialize_CoefficientsForPolynomial(XElement serialization)
        {
            IEnumerable<XElement> pars = serialization.Elements("FunctionParameter");
            // For each power from 0 to the order, scans the FunctionParameter elements until one
            // is named p followed by that power. The first match wins and extra elements are
            // ignored. A missing coefficient throws ArgumentException.
            for (int order = 0; order <= _order; order++)
            {
                String name = GetNameForCoefficient(order);
                bool found = false;
                foreach (XElement el in pars)
                {
                    FunctionParameter p = new FunctionParameter(el);
                    if (p.Name == name)
                    {
                        Coefficient[order] = p;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    throw new System.ArgumentException(
                        String.Format("Invalid XML passed to ModelFunction_Polynomial - no coefficient for order {0:D} could be found.", order));
                }
            }
        }

        private static readonly String s_Order = "PolyOrder";
        public static readonly int MinimumOrder = 0;
        public static readonly int MaximumOrder = 99;

        private int _order;

        /// <summary>
        /// The polynomial coefficients.
        /// </summary>
        public FunctionParameter[] Coefficient;
    }
}
