/*
 * Defines four n-ary operators over MathFunction terms held by the base class in m_terms:
 * Subtraction, Multiplication, Min and Max. Each one evaluates every term at the same X and folds
 * the results left to right, and each Clone builds its new instance from cloned terms using
 * ConvertAll. Subtraction, Min and Max read m_terms[0] directly, so they need at least one term.
 * Multiplication starts from 1 and returns 1 for an empty list.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

namespace DortaTo
{
    [PublicAPI]
    public class Subtraction : Multivariate_MathOperator
    {
        public Subtraction(IEnumerable<MathFunction> terms)
            : base(terms)
        {
        }

        public Subtraction(MathFunction term1, MathFunction term2)
            : base(term1, term2)
        {
        }

        public override MathFunction Clone()
        {
            // Each term is cloned too, so the clone shares no term with this instance.
            var retValue = new Subtraction(m_terms.ConvertAll(term => term.Clone()));
            retValue.xMin = xMin;
            retValue.m_xMax = m_xMax;
            return retValue;
        }

        public override string Operator()
        {
            return "-";
        }

        public override string Name()
        {
            return "Subtraction";
        }

        /// <summary>
        /// Example: terms valued 10, 3 and 2 at X give 10 - 3 - 2 = 5; only the first term is taken
        /// positively, so term order matters.
        /// </summary>
        public override Double GetValueAt(Double X)
        {
            // Evaluate the left most term;
            Double buildUpValue = m_terms[0].GetValueAt(X);

            // Now subtract each succeeding term.
            for (Int32 i = 1; i < m_terms.Count; ++i)
            {
                buildUpValue -= m_terms[i].GetValueAt(X);
            }

            return buildUpValue;
        }

    }

    [PublicAPI]
    public class Multiplication : Multivariate_MathOperator
    {
        public Multiplication(IEnumerable<MathFunction> terms)
            : base(terms)
        {
        }

        public Multiplication(MathFunction term1, MathFunction term2)
            : base(term1, term2)
        {
        }

        public override MathFunction Clone()
        {
            // Each term is cloned too, so the clone and the original share no term object.
            var retValue = new Multiplication(m_terms.ConvertAll(term => term.Clone()));
            retValue.xMin = xMin;
            retValue.m_xMax = m_xMax;
            return retValue;
        }

        public override string Operator()
        {
            return "*";
        }

        public override string Name()
        {
            return "Multiplication";
        }

        public override Double GetValueAt(Double X)
        {
            // Start from the multiplicative identity.
            Double buildUpValue = 1;

            // Now multiply by each term.
            foreach (MathFunction m in m_terms)
            {
                // Any term that returns 0 makes the product 0, and a NaN term makes the product
                // NaN.
                buildUpValue = m.GetValueAt(X) * buildUpValue;
            }

            return buildUpValue;
        }

    }

    [PublicAPI]
    public class Min : Multivariate_MathOperator
    {
        public Min(IEnumerable<MathFunction> terms)
            : base(terms)
        {
        }

        public Min(MathFunction term1, MathFunction term2)
            : base(term1, term2)
        {
        }

        public override MathFunction Clone()
        {
            // Each term is cloned, so the copy's term list holds new objects rather than
            // references to this instance's terms.
            var retValue = new Min(m_terms.ConvertAll(term => term.Clone()));
            retValue.m_xMin = m_xMin;
            retValue.m_xMax = m_xMax;
            return retValue;
        }

        public override string Operator()
        {
            return "Min";
        }

        public override string Name()
        {
            return "Min";
        }

        public override Double GetValueAt(Double X)
        {
            // Evaluate the left most term;
            Double buildUpValue = m_terms[0].GetValueAt(X);

            // Now take the minimum with each term.
            for (Int32 i = 0; i < m_terms.Count; ++i)
            {
                // Starting at index 0 evaluates the first term a second time and compares it with
                // itself, which leaves the result unchanged; for example 4, 7, 2 gives 2. Math.Min
                // propagates NaN from any term.
                buildUpValue = Math.Min(buildUpValue, m_terms[i].GetValueAt(X));
            }

            return buildUpValue;
        }
    }

    [PublicAPI]
    public class Max : Multivariate_MathOperator
    {
        public Max(IEnumerable<MathFunction> terms)
            : base(terms)
        {
        }

        public Max(MathFunction term1, MathFunction term2)
            : base(term1, term2)
        {
        }

        public override MathFunction Clone()
        {
            // As with Min, the copy is built from cloned terms, and the range fields are then
            // copied across.
            var retValue = new Max(m_terms.ConvertAll(term => term.Clone()));
            retValue.m_xMin = m_xMin;
            retValue.m_xMax = m_xMax;
            return retValue;
        }

        public override string Operator()
        {
            return "Max";
        }

        public override string Name()
        {
            return "Max";
        }

        public override Double GetValueAt(Double X)
        {
            // Evaluate the left most term;
            Double buildUpValue = m_terms[0].GetValueAt(X);

            // Now take the maximum with each term.
            for (Int32 i = 0; i < m_terms.Count; ++i)
            {
                // The first term is compared with itself once, which does not change the outcome;
                // 4, 7, 2 gives 7, and a NaN from any term yields NaN.
                buildUpValue = Math.Max(buildUpValue, m_terms[i].GetValueAt(X));
            }

            return buildUpValue;
        }
    }
}
