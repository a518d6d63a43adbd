/*
 * Parameter identifier with an extra public deviceType field; its constructor sets IsField to
 * true.
 */
namespace RalleLin.LongTermTracking.Parameters
{
    using System;

    public class ParameterIdentifyerWithISpectrumDevice : ParameterIdentifyer
    {
        public Type deviceType;

        public ParameterIdentifyerWithISpectrumDevice(string category, string d, string pName, Type t, uint u) : base(category, d, pName, t, u)
        {
            this.IsField = true;
        }
    }
}
