/*
 * Restricts a function or array trace to an x-axis region. For a function only the displayed x
 * limits are narrowed. For an array the region is converted into the trace's units and then into
 * indices, the y, phase and x arrays are shifted down in place, the stored x limits in the native
 * unit and in wavenumbers are recomputed, and the length and y limits are updated last. Scalars
 * are rejected.
 */
using System;
using System.Collections.Generic;
using SelteTia;
using RalleLin.Data;


namespace RalleLin.TraceMath
{
	public sealed class CutTrace : UnaryOperatorOnXAxisRegion
	{
		public CutTrace(XAxisRange range)
			: base(range)
		{ }

		public override string Name 
		{ 
			get 
			{
				return "Cut";
			} 
		}

		protected override void CheckParameters()
		{
			base.CheckParameters();
			if (this.input.IsScalar)
			{
				throw new CalculationFailureException("Cannot cut the x-axis range of a scalar value.");
			}
			SetupArgumentParameter();
		}

		public override string CompactDescription()
		{
			return this.ParsableString();
		}

		public override string ParsableString()
		{
			return this.Name + "(" + this.input.ParsableString() + 
				", " + this.RegionAsParsableString() + 
				")";
		}

		protected override void DoMathWithFunctionInput()
		{
			TraceDataFunction output = this.PrepareOutputFunction();
			XAxisRange limits = this.GetLimitsInUnitOfTrace(output.GetXAxisUnit(), output.ExcitationWavelengthRaman);
			// Limits only move inward: a cut region wider than the function's range leaves that
			// side unchanged.
			if (limits.Low > output.XMin)
			{
				output.SetXMin(limits.Low);
			}
			if (limits.High < output.XMax)
			{
				output.SetXMax(limits.High);
			}
		}

		protected override void DoMathWithArrayInput()
		{
			SpectrumStruct output = this.GetOutputSpectrum();
			// Make sure we use the same excitation wavelength as the input. It might be changed wihtin a calculation
			output.TransferSetting_RamanExcitation();

			Unit xUnit = input.GetData().GetXAxisUnit();
			this.RegionUsedInLastCalculation = GetLimitsInUnitOfTrace(xUnit, input.GetData().ExcitationWavelengthRaman);

			// In a former dll this was done within the ChooseRegion. Now calculate it here
			XAxisRange regionInN = ((Unit)output.XAxisUnit).ConvertValueTo(this.RegionUsedInLastCalculation, (float)output.excitationWavelength_nm);
			XAxisRange limitInIndex = UnaryOperatorOnXAxisRegion.GetLimitInIndexIntoTrace(output, regionInN);
			uint oldLen = output.Length;
			int lowI = (int)limitInIndex.Low;
			int highI = (int)limitInIndex.High;
			uint newLen = (uint)limitInIndex.Width;
			// Nothing to cut when the index range spans the whole trace; the y limits are then
			// left as they were.
			if (oldLen == newLen)
				return;
			CutSpectralData(ref output, newLen, lowI);
			CutPhaseData(ref output, newLen, lowI);
			if (output.XAxisValuesInArray)
			{
				CutXAxisDataInArray(ref output, newLen, lowI);
			}
			else
			{
				if (output.IsInterferogram() || output.IsRawInterferogram())
				{
					// X values are linear in the index here, so the step is (x_max -
					// x_min)/(oldLen - 1), with highI - 1 as the last kept index. Example: x from
					// 0 to 1 over 11 points with lowI 2 and highI 8 gives x_low 0.2 and x_high
					// 0.7.
					float x_low = output.x_min + lowI * (output.x_max - output.x_min) / (oldLen - 1);
					float x_high = output.x_min + (highI - 1) * (output.x_max - output.x_min) / (oldLen - 1);
					output.x_min = x_low;
					output.x_max = x_high;
					output.minOPD_cm = x_low;
					output.maxOPD_cm = x_high;
				}
				else if (UnitProperties.IsWavelengthUnit((Unit)output.XAxisUnit))
				{
					float x_low_n = output.x_min + lowI * (output.x_max - output.x_min) / (oldLen - 1);
					float x_high_n = output.x_min + (highI - 1) * (output.x_max - output.x_min) / (oldLen - 1);
					output.x_min = x_low_n;
					output.x_max = x_high_n;
					// Wavelength axes are linear in the native unit, so that unit is interpolated
					// and the wavenumber limits are derived by conversion.
					XAxisRange wavenumbers = new Wavenumbers().ConvertValueTo(
						new XAxisRange(x_low_n, x_high_n, (Unit)output.XAxisUnit), (float)output.excitationWavelength_nm);
					output.x_minWnr = (float)wavenumbers.Low;
					output.x_maxWnr = (float)wavenumbers.High;
				}
				else
				{
					// Other units are linear in wavenumbers, so those limits are interpolated and
					// the native-unit limits are derived from them.
					float x_low_wnr = output.x_minWnr + lowI * (output.x_maxWnr - output.x_minWnr) / (oldLen - 1);
					float x_high_wnr = output.x_minWnr + (highI - 1) * (output.x_maxWnr - output.x_minWnr) / (oldLen - 1);
					output.x_minWnr = x_low_wnr;
					output.x_maxWnr = x_high_wnr;
					XAxisRange nm = ((Unit)output.XAxisUnit).ConvertValueTo(
						new XAxisRange(output.x_minWnr, output.x_maxWnr, new Wavenumbers()), (float)output.excitationWavelength_nm);
					output.x_min = (float)nm.Low;
					output.x_max = (float)nm.High;
				}
			}
			output.Length = newLen;
			// Update the y-limits
			float tempY1 = 0.0f;
			float tempY2 = 0.0f;
			// Y limits are recomputed from the shifted values; if the library reports failure the
			// old limits stay.
			OperationResult opRes = MathLib.CalculateMinMax(output.Value, ref tempY1, ref tempY2);
			if (opRes.Success)
			{
				output.y_min = tempY1;
				output.y_max = tempY2;
			}
		}

        private static void CutXAxisDataInArray(ref SpectrumStruct spec, uint newLen, int lowIndex)
		{
            IList<float> xArray = spec.X;
			// Copying forward in place works because each read index lowIndex + i is never before
			// the write index i.
			for(int i = 0; i < newLen; i++)
			{
				xArray[i] = xArray[lowIndex + i];
			}
			// X limits come straight from the first and last kept x values, and the wavenumber
			// limits are converted from them.
			spec.x_min = xArray[0];
			spec.x_max = xArray[(int)newLen - 1];
			// Convert to wavenumbers
			XAxisRange regionInWavenumbers = new Wavenumbers().ConvertValueTo(
				new XAxisRange(spec.x_min, spec.x_max, (Unit)spec.XAxisUnit), spec.excitationWavelength_nm);
			spec.x_minWnr = (float)regionInWavenumbers.Low;
			spec.x_maxWnr = (float)regionInWavenumbers.High;
		}

        private static void CutSpectralData(ref SpectrumStruct spec, uint newLen, int lowIndex)
		{
            IList<float> yArray = spec.Value;
			for(int i = 0; i < newLen; i++)
			{
				yArray[i] = yArray[lowIndex + i];
			}
		}

        private static void CutPhaseData(ref SpectrumStruct spec, uint newLen, int lowIndex)
		{
			// Phase and imaginary data share the Phi array and are cut only when one of them is
			// present.
			if (spec.PhiValuesInArray || spec.ImaginaryValuesInArray)
			{
                IList<float> yArray = spec.Phi;
				for(int i=0; i<newLen; i++)
				{
					yArray[i] = yArray[lowIndex + i];
				}
			}
		}
	}
}
