/*
 * Reads an argument's opaque GetValue() result as a number. It accepts a double, the value of a
 * PhysicalValue, or an int, and returns zero for any other type.
 */
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	internal static class ArgumentValue
	{
		public static double GetDoubleValue(ITraceMathInputArgument argument)
		{
			if (argument.GetValue() is double)
				return (double)argument.GetValue();
			else if (argument.GetValue() is PhysicalValue)
				return ((PhysicalValue)argument.GetValue()).value;
			else if (argument.GetValue() is int)
				return (double)((int)argument.GetValue());
			return 0.0;
		}

		public static uint GetUIntValue(ITraceMathInputArgument argument)
		{
			// The cast truncates doubles toward zero, so 3.9 yields 3.
			if (argument.GetValue() is double)
				return (uint)((double)argument.GetValue());
			else if (argument.GetValue() is PhysicalValue)
				return (uint)((PhysicalValue)argument.GetValue()).value;
			else if (argument.GetValue() is int)
				return (uint)((int)argument.GetValue());
			return 0;
		}
	}
}
