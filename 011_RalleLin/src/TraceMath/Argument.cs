using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// This is a top-level class that represents the functionality of an argument to a math expression.
	/// </summary>
	/// <seealso cref="ITraceMathArgument">Arguments are devices to compose arithmetic expressions.</seealso>
	public abstract class Argument : InputArgument, ITraceMathArgument
	{
		public abstract ITraceData CopyDataFromTrace(ITraceData source);

		/// <summary>
		/// Picks the displayed or the stored spectrum, depending on UseDisplayedData.
		/// </summary>
		protected ISpectrum GetSpectrum(TraceDataWithArray traceDataWithArray)
		{
			if (UseDisplayedData)
				return traceDataWithArray.GetDisplayedSpectrum();
			return traceDataWithArray.GetSpectrum();
		}
	}
}
