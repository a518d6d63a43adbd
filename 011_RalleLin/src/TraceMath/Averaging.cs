using System;
using System.Linq;

using SelteTia;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	[System.Serializable]
	public class AverageCompletedException : Exception
    {
		public AverageCompletedException() { }
		public AverageCompletedException(string message) : base(message) { }
		public AverageCompletedException(string message, Exception inner) : base(message, inner) { }
		protected AverageCompletedException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }
    }

	/// <summary>
	/// Keeps a specified number of rolling averages of its input data. Can be configured so that it
	/// "locks in" its data making further averaging impossible.
	/// </summary>
	public abstract class Average : Comparison
	{
		protected Average(uint number, bool autoFix)
		{
			NumberOfAverages = number;
			AutoFix = autoFix;
		}

		public uint NumberOfAverages { get; set; }

		public bool AutoFix { get; set; }

		public override string Name
		{
			get { return "Average(" + NumberOfAverages.ToString() + ")"; }
		}

		public override string ParsableString()
		{
			if (AutoFix)
				return string.Format("Average({0:S}, {1:D}, Fix)", input.ParsableString(), NumberOfAverages.ToString());
			else
				return string.Format("Average({0:S}, {1:D})", input.ParsableString(), NumberOfAverages.ToString());
		}

		/// <summary>
		/// The first sample, or one that cannot be compared with the current output, restarts the
		/// average by copying the new data to the output.
		/// </summary>
		protected override void DoMath(TraceDataWithArray newData)
		{
			TraceDataWithArray output = (TraceDataWithArray)operationOutput.GetData();
			if (output.IsEmpty() || !AreComparable(newData, output))
			{
				CopyDataToOutput(newData);
			}
			else
			{
				// Units of the new data are converted to the output's units before the average is
				// updated.
				ConvertUnitsOfTrace(newData, output);
				// Otherwise we're computing the average. We use a math library which modifies the data in one array and uses a second
				// array for input. Since we might want to keep the input from being changed, we use the output as the only array to modify.
				DoMath_OutputIsInput(operationOutput, newData);
			}

			// update to the data we're seeing right now.
			output = (TraceDataWithArray)operationOutput.GetData();

			// if auto-averaging, signal that we're done.
			if (AutoFix && output.IsInterferogram() && // OSA accounts for averaging interferograms separately than the spectra.
				output.GetSpectrum().InterferogramAverageNum >= NumberOfAverages)
			{
				// Throwing is how averaging signals it is done; callers must catch this to fix the
				// result.
				throw new AverageCompletedException();
			}
			if (AutoFix && output.GetSpectrum().AverageNum >= NumberOfAverages)
			{
				throw new AverageCompletedException();
			}
		}

		private void DoMath_OutputIsInput(ITraceMathArgument arg1, TraceDataWithArray arg2)
		{
			TraceDataWithArray output = (TraceDataWithArray)arg1.GetData();
			// Updates the rolling average over NumberOfAverages in the output array, leaving the
			// new data unchanged.
			OperationResult result = MathLib.UpdateRollingSpectrumAverage(GetRawSpectrum(output), GetRawSpectrum(arg2), NumberOfAverages);
			CheckResultForFailure(result);
		}
	}
}
