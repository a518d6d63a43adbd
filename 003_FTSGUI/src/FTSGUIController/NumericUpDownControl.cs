/*
 * Wraps a WinForms NumericUpDown so that callers work in double while the control keeps decimal.
 * Minimum and Maximum convert on each access. When the decimal conversion overflows, they fall
 * back to decimal.MinValue or decimal.MaxValue. The Value setter clamps into the current
 * Minimum..Maximum before writing, so the bounds set earlier decide how later values are limited.
 * Every accessor ends with GC.KeepAlive(this), which keeps the wrapper reachable until the control
 * access has finished.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
namespace FTSGUIController
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1633:FileMustHaveHeader", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "This suppression was needed because the MC++ EDG actives C# alias syntax (C# 7.0) which produces an unnecessary warning 'VS Issue 239257'.")]
    internal class NumericUpdownControl
    {
        private System.Windows.Forms.NumericUpDown m_nud;

        public NumericUpdownControl(System.Windows.Forms.NumericUpDown numericUpDown)
        {
            m_nud = numericUpDown;
        }

        public virtual double Minimum
        {
            get
            {
                double result = (double)m_nud.Minimum;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                try
                {
                    m_nud.Minimum = (decimal)value;
                }
                catch (System.OverflowException)
                {
                    // When the cast to decimal overflows, Minimum falls back to decimal.MinValue.
                    m_nud.Minimum = decimal.MinValue;
                }

                GC.KeepAlive(this);
            }
        }

        public virtual double Maximum
        {
            get
            {
                double result = (double)m_nud.Maximum;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                try
                {
                    m_nud.Maximum = (decimal)value;
                }
                catch (System.OverflowException)
                {
                    // When the cast to decimal overflows, Maximum falls back to decimal.MaxValue.
                    m_nud.Maximum = decimal.MaxValue;
                }

                GC.KeepAlive(this);
            }
        }

        public virtual double Value
        {
            get
            {
                try
                {
                    double result = (double)m_nud.Value;
                    GC.KeepAlive(this);
                    return result;
                }
                catch (System.OverflowException)
                {
                    // An OverflowException while reading or converting the control's value is
                    // reported as 0 instead of propagating.
                    return 0;
                }
            }

            set
            {
                try
                {
                    // The bounds are checked before writing because NumericUpDown rejects values
                    // outside Minimum..Maximum. With Minimum 0.0001 and Maximum 2000, 5000 becomes
                    // 2000 and 0 becomes 0.0001. A value equal to a bound is written as that
                    // bound.
                    decimal decimalValue = (decimal)value;
                    if (decimalValue < m_nud.Maximum)
                    {
                        if (decimalValue > m_nud.Minimum)
                        {
                            m_nud.Value = new decimal(value);
                        }
                        else
                        {
                            m_nud.Value = m_nud.Minimum;
                        }
                    }
                    else
                    {
                        m_nud.Value = m_nud.Maximum;
                    }
                }
                catch (System.OverflowException)
                {
                    // The cast overflows for doubles beyond decimal's range and for NaN. Positive
                    // ones go to Maximum; anything else, NaN included, goes to Minimum.
                    if (value > 0)
                    {
                        m_nud.Value = m_nud.Maximum;
                    }
                    else
                    {
                        m_nud.Value = m_nud.Minimum;
                    }
                }
                catch (System.ArgumentOutOfRangeException)
                {
                    // Reached if the control still rejects the write: values below Maximum go to
                    // Minimum, all others to Maximum.
                    decimal decimalValue = new decimal(value);
                    if (decimalValue < m_nud.Maximum)
                    {
                        m_nud.Value = m_nud.Minimum;
                    }
                    else
                    {
                        m_nud.Value = m_nud.Maximum;
                    }
                }

                GC.KeepAlive(this);
            }
        }
    }
}
