/*
 * Maps values linearly onto pixel rows between ScreenBegin and ScreenEnd, and maps rows back to
 * values.
 */
using System;

namespace DynaSlider
{
	public class LinearConverter : GraphicLogicConverter
	{
		public override uint GetScreenPosition(double value)
		{
			uint thumbPosition;
			double err;
			double screenSpan = (double)ScreenEnd - (double)ScreenBegin;
			err = (value - MinAllowedValue) * screenSpan;
			err = err / (MaxAllowedValue - MinAllowedValue);
			err = (double)ScreenBegin + 1.0 + err;
			// Begin 17, end 182 and range 0 to 100 turn 50 into 17+1+82.5, rounded up to 101.
			thumbPosition = (uint)Math.Ceiling(err);
			return thumbPosition;
		}


		public override double GetValue(uint thumbPosition)
		{
			double value;
			double err;
			// Rows above ScreenBegin are clamped so the subtraction below cannot go negative
			// before the uint cast.
			if (thumbPosition < (uint)ScreenBegin)
			{
				thumbPosition = (uint)ScreenBegin + 1;
			}

			double valueSpan = MaxAllowedValue - MinAllowedValue;
			err = (uint)((int)thumbPosition - ScreenBegin) * valueSpan;
			err = err / (ScreenEnd - ScreenBegin);
			value = MinAllowedValue - 1.0 + err;
			return value;
		}
	}
}
