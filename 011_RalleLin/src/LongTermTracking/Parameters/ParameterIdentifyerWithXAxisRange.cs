/*
 * Parameter identifier with public XMin, XMax and XLimitUnit fields, which the constructor leaves
 * at their defaults; it also sets IsField to true.
 */
using System;

namespace RalleLin.LongTermTracking.Parameters
{
    public class ParameterIdentifyerWithXAxisRange : ParameterIdentifyer
    {
        public double XMin;
        public double XMax;
        public Unit XLimitUnit;

        public ParameterIdentifyerWithXAxisRange(string category, string d, string pName, Type t, uint u) : base(category, d, pName, t, u)
        {
            this.IsField = true;
        }
    }
}
