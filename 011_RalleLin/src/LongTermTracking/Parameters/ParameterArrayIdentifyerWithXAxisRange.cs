/*
 * Array form of ParameterIdentifyerWithXAxisRange: IsArray returns true. It stores a string under
 * lengthParameterName and a MaxParamNum count, which starts at 1. Its constructor clears the
 * IsField flag that the base constructor set to true.
 */
using System;

namespace RalleLin.LongTermTracking.Parameters
{
    public class ParameterArrayIdentifyerWithXAxisRange : ParameterIdentifyerWithXAxisRange, ParameterArrayIdentifyer
    {
        public ParameterArrayIdentifyerWithXAxisRange(string category, string d, string methodName, Type t, uint u, string lengthParam) : base(category, d, methodName, t, u)
        {
            _lengthParameterName = lengthParam;
            _maxParamNum = 1;
            // Runs after the base constructor, so this false replaces the true set there.
            IsField = false;
        }

        public override Boolean IsArray()
        {
            return true;
        }

        public string lengthParameterName
        {
            get { return _lengthParameterName; }
            set { _lengthParameterName = value; }
        }

        public uint MaxParamNum
        {
            get { return _maxParamNum; }
            set { _maxParamNum = value; }
        }

        private string _lengthParameterName;
        private uint _maxParamNum;
    }
}
