/*
 * Rounds an axis range in place so that its span splits into gridDensity+1 equal steps of a tidy
 * size, using the X component of the grid density for row 2 and the Y component for any other row.
 * Decimal stepping scales the step to a mantissa, picks a rung from a fixed ladder along with the
 * next larger rung, and CalculateNewRange snaps the minimum to a multiple of the step, switching
 * to the larger rung when the range would not be covered. Integer and centred stepping adjust the
 * same array without that helper. A grid density below 1 leaves the range unchanged.
 */
namespace LinePlot
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;

	public class PlotScaleCalculator
	{
		public PlotScaleCalculator()
		{
		}

		public virtual void MakeReasonableDivisionSpacing(double[,] newRange, int axis, Point ptGridDensity)
		{
			int gridDensity = (axis == 2) ? ptGridDensity.X : ptGridDensity.Y;
			if (gridDensity >= 1)
			{
				// For 0..37 with a density of 4 there are 5 divisions and a step of 7.4; exp is 0,
				// so the mantissa stays 7.4 and the rungs tried are 7.5 and 10.
				double unitSpan = (newRange[axis,1] - newRange[axis,0]) / (gridDensity + 1);
				// The span must be positive, because Log10 of zero gives negative infinity and of
				// a negative value gives NaN.
				double exp = Math.Floor(Math.Log10(unitSpan));
				unitSpan = Math.Pow(10.0, -exp) * unitSpan;
				double prePerDiv, nextPerDiv;
				if (unitSpan <= 1.0)
				{
					prePerDiv = 1.0;
					nextPerDiv = 1.5;
				}
				else if (unitSpan <= 1.1)
				{
					prePerDiv = 1.1;
					nextPerDiv = 1.2;
				}
				else if (unitSpan <= 1.2)
				{
					prePerDiv = 1.2;
					nextPerDiv = 1.3;
				}
				else if (unitSpan <= 1.3)
				{
					prePerDiv = 1.3;
					nextPerDiv = 1.4;
				}
				else if (unitSpan <= 1.4)
				{
					prePerDiv = 1.4;
					nextPerDiv = 1.5;
				}
				else if (unitSpan <= 1.5)
				{
					prePerDiv = 1.5;
					nextPerDiv = 2.0;
				}
				else if (unitSpan <= 2.0)
				{
					prePerDiv = 2.0;
					nextPerDiv = 2.5;
				}
				else if (unitSpan <= 2.5)
				{
					prePerDiv = 2.5;
					nextPerDiv = 3.0;
				}
				else if (unitSpan <= 3.0)
				{
					prePerDiv = 3.0;
					nextPerDiv = 4.0;
				}
				else if (unitSpan <= 4.0)
				{
					prePerDiv = 4.0;
					nextPerDiv = 5.0;
				}
				else if (unitSpan <= 5.0)
				{
					prePerDiv = 5.0;
					nextPerDiv = 7.5;
				}
				else if (unitSpan <= 7.5)
				{
					prePerDiv = 7.5;
					nextPerDiv = 10.0;
				}
				else if (unitSpan <= 10.0)
				{
					prePerDiv = 10.0;
					nextPerDiv = 12.5;
				}
				else if (unitSpan <= 12.5)
				{
					prePerDiv = 12.5;
					nextPerDiv = 15.0;
				}
				else if (unitSpan <= 15.0)
				{
					prePerDiv = 15.0;
					nextPerDiv = 17.5;
				}
				else
				{
					prePerDiv = 17.5;
					nextPerDiv = 20.0;
				}
				prePerDiv = Math.Pow(10.0, exp) * prePerDiv;
				nextPerDiv = Math.Pow(10.0, exp) * nextPerDiv;

				this.CalculateNewRange(newRange, axis, gridDensity, prePerDiv, nextPerDiv);
			}
		}

		public virtual void MakeIntegerDivisionSpacing(double[,] newRange, int axis, Point ptGridDensity)
		{
			int gridDensity = (axis == 2) ? ptGridDensity.X : ptGridDensity.Y;

			if (gridDensity >= 1)
			{
				newRange[axis, 1] = Math.Ceiling(newRange[axis, 1]);
				newRange[axis, 0] = Math.Floor(newRange[axis, 0]);

				int divisions = gridDensity + 1;
				// For 0.3..7.2 with a density of 4 the range first becomes 0..8; 8 is not a
				// multiple of 5, so the minimum drops to -1 (span 9) and the maximum rises to 9,
				// which gives -1..9.
				if ((int)(newRange[axis, 1] - newRange[axis, 0]) % divisions != 0)
				{
					int temp;
					do
					{
						newRange[axis, 0] = newRange[axis, 0] - 1;
						if ((temp = (int)(newRange[axis, 1] - newRange[axis, 0])) % divisions != 0)
							newRange[axis, 1] = newRange[axis, 1] + 1;
					}
					while ((temp = (int)(newRange[axis, 1] - newRange[axis, 0])) % divisions != 0);
				}
			}
		}

		public virtual void MakeRoundDivisionSpacing_Centered(double[,] newRange, int axis, Point ptGridDensity,[In,MarshalAs(UnmanagedType.U1)] bool zoomingIn)
		{
			int gridDensity = (axis == 2) ? ptGridDensity.X : ptGridDensity.Y;
			if (gridDensity >= 1)
			{
				double center = (newRange[axis, 1] + newRange[axis, 0]) * 0.5;
				
				double divisions = (double)(gridDensity + 1);
				double unitSpan = (newRange[axis, 1] - newRange[axis, 0]) / divisions;
				
				double exp = Math.Floor(Math.Log10(unitSpan));
				unitSpan = Math.Pow(10.0, -exp) * unitSpan;
				double perDiv;
				// The mantissa is rounded down when zooming in and up otherwise, around a fixed
				// centre: 0..37 at a density of 4 gives 7.4, so 7 yields 1..36 and 8 yields
				// -1.5..38.5.
				if (zoomingIn)
				{
					perDiv = Math.Floor(unitSpan);
				}
				else
				{
					perDiv = Math.Ceiling(unitSpan);
				}
				double newSpan = Math.Pow(10.0, exp) * perDiv * divisions;
				
				double halfSpan = newSpan * 0.5;
				newRange[axis, 0] = center - halfSpan;
				newRange[axis, 1] = halfSpan + center;
			}
		}

		private int GetGridDensity(int axis, Point ptGridDensity)
		{
			return (axis == 2) ? ptGridDensity.X : ptGridDensity.Y;
		}

		private void CalculateNewRange(double[,] newRange, int axis, int gridDensity, double newPerDiv, double nextPerDiv)
		{
			double originalMin = (Math.Floor(newRange[axis, 0] / newPerDiv)) * newPerDiv;
			double divisions = gridDensity + 1;
			// Continuing 0..37: 0 is already a multiple of 7.5 and 5 × 7.5 reaches 37.5, giving
			// 0..37.5; for 3..40 the range falls short at 37.5, so the step switches to 10 and
			// gives 0..50.
			if ((divisions * newPerDiv + originalMin) < newRange[axis, 1])
			{
				newPerDiv = nextPerDiv;
				originalMin = (Math.Floor(newRange[axis, 0] / nextPerDiv)) * nextPerDiv;
			}
			newRange[axis, 0] = originalMin;
			newRange[axis, 1] = divisions * newPerDiv + originalMin;
		}
	}
}
