using SelteTia;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// Implements apodization. It doesn't modify the inpute in any way, just copies the interferogram
	/// and runs its processing function on the duplicate.
	/// </summary>
	public sealed class Apodization : UnaryOperatorOnInterferogram, IArrayOutputOperation
	{
		public Apodization()
		{ }

		public ApodizationType WindowType { get; set; }

		public override string Name
		{
			get { return "Apodization"; }
		}

		/// <summary>
		/// The window type is cast to an int index and must fall inside the list returned by
		/// ApodizationType.ListAll.
		/// </summary>
		protected override void CheckParameters()
		{
			base.CheckParameters();
			if ((int)WindowType < 0 || (int)WindowType >= ApodizationType.ListAll().Length)
			{
				throw new CalculationFailureException("The type of apodization was illegal.");
			}
		}

		protected override void DoMathWithArrayInput()
		{
			SpectrumStruct spectrum = GetOutputSpectrum();
			// The window is applied in place to the output spectrum, never to the input.
			OperationResult result = MathLib.Apodization(spectrum, (int)WindowType);
			CheckResultForFailure(result);
		}
	}
}
