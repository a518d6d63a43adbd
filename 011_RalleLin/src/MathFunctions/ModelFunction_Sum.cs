/*
 * Combines several model functions into one whose value is the sum of its parts. The composite
 * base clones the parts on construction and handles parameters, x range and serialization. This
 * class builds the summed function that can be evaluated and the native function part by part, in
 * list order. That is the same order the base uses to give out native parameter offsets after a
 * fit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DortaTo;
using System.Xml.Linq;

namespace RalleLin.MathFunctions
{
    /// <summary>
    /// Represents the sum of multiple model functions.
    /// </summary>
    public class ModelFunction_Sum : ModelFunction_Composite
    {

        public ModelFunction_Sum(IEnumerable<IModelFunction> parts)
            :
            base(parts)
        {
        }

        /// <summary>
        /// Restores a previously serialized model function.
        /// </summary>
        /// <param name="serialization">The Serialized model function.</param>
        public ModelFunction_Sum(XElement serialization)
            :
            base(serialization)
        {
        }


        public override String TypeName()
        {
            return "Sum";
        }

        public override IFunction GenerateFunction()
        {
            DortaTo.MathFunction[] funcTmp = new DortaTo.MathFunction[m_parts.Count];
            for (int i = 0; i < m_parts.Count; i++)
            {
                // Each part's generated function is unwrapped to its inner function. The wrapper
                // built by GenerateFunction(result) takes the composite's x range, which is the
                // intersection of all part ranges.
                funcTmp[i] = m_parts[i].GenerateFunction().function;
            }
            Addition result = new Addition(funcTmp);
            return GenerateFunction(result);
        }

        public override IModelFunction Clone()
        {
            // The base constructor clones every part again, so the copy shares no part object with
            // this instance.
            return new ModelFunction_Sum(m_parts);
        }

        public override SelteTia.FTSFunc CreateNativeFunction()
        {
            SelteTia.FTSFunc result = null;

            SelteTia.FunctionFit fitFunc = new SelteTia.FunctionFit();

            // Parts are chained left to right, so a Gaussian followed by a quadratic polynomial
            // yields slots 0–3, then 4–6; with no parts the result stays null.
            foreach (IModelFunction part in m_parts)
            {
                if (result == null)
                {
                    result = part.CreateNativeFunction();
                }
                else
                {
                    result = fitFunc.AddFunctions(result, part.CreateNativeFunction());
                }

            }
            return result;
        }
        
        public override string Name()
        {
            List<string> names = new List<string>(m_parts.Count);
            foreach (IModelFunction part in m_parts)
            {
                names.Add(part.Name());
            }
            // A Gaussian followed by a Lorentzian gives "Gaussian+Lorentzian".
            return String.Join("+", names);
        }

        public override String ShortName()
        {
            List<string> names = new List<string>(m_parts.Count);
            foreach (IModelFunction part in m_parts)
            {
                names.Add(part.ShortName());
            }
            return String.Join("+", names);
        }

        public override String PrintParameters()
        {
            return String.Empty;
        }


    }
}
