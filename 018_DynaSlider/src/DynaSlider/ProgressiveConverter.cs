/*
 * Uses the linear mapping, but multiplies a value by the effective zoom before mapping it to a row
 * and divides by it after mapping a row back. DEBUG is defined so that the Debug.WriteLine trace
 * runs in every build.
 */
#define DEBUG
using System;

namespace DynaSlider
{
	public class ProgressiveConverter : GraphicLogicConverter
	{


		public override uint GetScreenPosition(double value)
		{
			uint thumbPosition;
			double err;
			value = CalculatedEffectiveZoom() * value;
			double screenSpan = (double)ScreenEnd - (double)ScreenBegin;
			err = (value - MinAllowedValue) * screenSpan;
			err = err / (MaxAllowedValue - MinAllowedValue);
			err = (double)ScreenBegin + 1.0 + err;
			thumbPosition = (uint)Math.Ceiling(err);
			return thumbPosition;
		}


		public override double GetValue(uint thumbPosition)
		{
			double value;
			double err;

			if (thumbPosition < (uint)ScreenBegin)
			{
				thumbPosition = (uint)ScreenBegin + 1;
			}

			double valueSpan = MaxAllowedValue - MinAllowedValue;
			err = (uint)((int)thumbPosition - ScreenBegin) * valueSpan;
			err = err / (ScreenEnd - ScreenBegin);
			value = MinAllowedValue - 1.0 + err;
			return value / CalculatedEffectiveZoom();
		}
		/// <summary>
		/// Clamps ZoomFactorByUser to at least 1, writing the clamp back to the property, then
		/// returns 2n−1: 1 gives 1, 2 gives 3 and 3 gives 5. ZoomFactor is only logged.
		/// </summary>
		protected double CalculatedEffectiveZoom()
		{
			if (ZoomFactorByUser < 1)
				ZoomFactorByUser = 1;
			double calculatedZoomFactor = ZoomFactorByUser * 2 - 1;

			System.Diagnostics.Debug.WriteLine("ProgressiveConverter::CalculatedEffectiveZoom(), calculatedZoomFactor = " +
			calculatedZoomFactor + ",  ZoomFactor = " + ZoomFactor + ",  ZoomFactorByUser = " + ZoomFactorByUser);
			if (calculatedZoomFactor < 1.0)
				calculatedZoomFactor = 1.0;
			return calculatedZoomFactor;
		}
	}
}
