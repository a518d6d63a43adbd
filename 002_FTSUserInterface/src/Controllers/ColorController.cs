namespace FTSUserInterface.Controllers
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;

	/// <summary>
	/// A static class to generate the colors used by traces.
	/// </summary>
	/// <remarks>These default colors will be used:
	/// 0 Navy
	/// 1 DarkGreen
	/// 2 DeepSkyBlue
	/// 3 Black
	/// 4 MediumOrchid
	/// 5 SaddleBrown
	/// 6 DarkSlateBlue
	/// 7 DarkMagenta
	/// 8 DarkGreen
	/// 9 CadetBlue
	/// 10 Crimson
	/// 11 Olive
	/// 12 BlueViolet
	/// 13 BurlyWood
	/// 14 Brown
	/// 15 CornflowerBlue
	/// 16 DarkKhaki
	/// 17 DarkOrange
	/// 18 DarkSalmon
	/// 19 DarkViolet
	/// 20 DimGray
	/// 21 ForestGreen
	/// 22 Goldenrod
	/// 23 IndianRed
	/// 24 LightSeaGreen
	/// 25 Maroon
	/// 26 MediumVioletRed
	/// 27 Teal default Blue
	/// </remarks>
	public static class ColorController
	{
		/// <summary>
		/// Look up the color based on the index of a trace and the array of created traces. Checks if a different trace contains the same color, and changes the color.
		/// </summary>
		/// <param name="traceIndex"></param>
		/// <param name="colorsOfTraces"></param>
		/// <returns>The color the trace will have</returns>
		public static Color GetSuitableColorForTrace(uint traceIndex,
													IList<Color> colorsOfTraces)
		{
			if (colorsOfTraces == null)
			{
				throw new System.ArgumentNullException(paramName: "colorsOfTraces",
														message: "An error occurred in the code, the trace colors must never be null.");
			}

			// Walks forward from the trace's own slot to the first default colour not already used
			// by an earlier trace. For example, with index 2 and earlier traces Navy and
			// DeepSkyBlue, slot 2 is taken and slot 3 gives Black.
			Color color = DefaultTraceColor(traceIndex);
			// The search stops at index 27, so once the defaults run out a duplicate colour may be
			// returned rather than looping further.
			while (ContainsColor(colorsOfTraces, traceIndex, color)
					&& traceIndex < 27)
			{
				++traceIndex;
				color = DefaultTraceColor(traceIndex);
			}

			return color;
		}

		/// <summary>
		/// Default colors for traces 0 - 27,
		/// for traces after that, blue will be used.
		/// </summary>
		/// <param name="traceIndex"></param>
		/// <returns></returns>
		public static Color DefaultTraceColor(uint traceIndex)
		{
			// Indices above 27 all share Blue, so colours repeat from there on.
			switch (traceIndex)
			{
				case 0:
					return Color.Navy;
				case 1:
					return Color.DarkGreen;
				case 2:
					return Color.DeepSkyBlue;
				case 3:
					return Color.Black;
				case 4:
					return Color.MediumOrchid;
				case 5:
					return Color.SaddleBrown;
				case 6:
					return Color.DarkSlateBlue;
				case 7:
					return Color.DarkMagenta;
				case 8:
					return Color.DarkGreen;
				case 9:
					return Color.CadetBlue;
				case 10:
					return Color.Crimson;
				case 11:
					return Color.Olive;
				case 12:
					return Color.BlueViolet;
				case 13:
					return Color.BurlyWood;
				case 14:
					return Color.Brown;
				case 15:
					return Color.CornflowerBlue;
				case 16:
					return Color.DarkKhaki;
				case 17:
					return Color.DarkOrange;
				case 18:
					return Color.DarkSalmon;
				case 19:
					return Color.DarkViolet;
				case 20:
					return Color.DimGray;
				case 21:
					return Color.ForestGreen;
				case 22:
					return Color.Goldenrod;
				case 23:
					return Color.IndianRed;
				case 24:
					return Color.LightSeaGreen;
				case 25:
					return Color.Maroon;
				case 26:
					return Color.MediumVioletRed;
				case 27:
					return Color.Teal;
				default:
					return Color.Blue;
			}
		}

		/// <summary>
		/// Only traces before traceIndex are checked, capped at the list length, so a trace never
		/// conflicts with its own stored colour or with later traces.
		/// </summary>
		private static bool ContainsColor(IList<Color> colorsOfTraces,
											uint traceIndex,
											Color queriedColor)
		{
			uint traceCount = (uint)colorsOfTraces.Count;
			int upperIndex = (int)Math.Min(Math.Max(0, (int)traceIndex),
											traceCount);
			for (int i = 0; i < upperIndex; ++i)
			{
				// Compared by ARGB value, so a named colour and an equal unnamed colour count as
				// the same.
				if (colorsOfTraces[i].ToArgb() == queriedColor.ToArgb())
				{
					return true;
				}
			}
			return false;
		}
	}
}
