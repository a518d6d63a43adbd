using System;

namespace RalleLin.Analysis
{
	/// <summary>
	/// Base class for list of peaks/valleys found with various algorithms. This class contains the result of the analysis,
	/// but not the options used in the analysis.
	/// </summary>
	public abstract class ExtremePointAnalysisResult : AnalysisResultOfSpectrumXAxisRange, IDrawableAnalysisResult
	{
		public double[] Width;
		public double[] LeftPt;
		public double[] RightPt;

		public double threshold;
		public double minPeakHeight_dB;
		protected int m_number;


		/// <summary>
		/// Empty result to create objects that can be filled with new data.
		/// </summary>
		protected ExtremePointAnalysisResult() : base()
		{
			// An empty range in wavenumbers keeps a valid unit for a later Clear or SetXAxisUnit,
			// which read xAxisRange.Unit.
			xAxisRange = new XAxisRange(0.0, 0.0, new Wavenumbers()); // Unit of x-axis range must be valid when Clear is called.
			DisplayPositionPoints = true;
			DisplayPositionLines = true;
		}

		/// <summary>
		/// Makes a copy of a speciefied result.
		/// </summary>
		/// <param name="other">Analysis result whose values will be copied into this object.</param>
		protected ExtremePointAnalysisResult(ExtremePointAnalysisResult other) : base(other)
		{
			if (other != null)
			{
				// Arrays are sized from Number before the values are copied, so the Array.Copy
				// calls below copy at most Number values from the other result's arrays.
				AllocateArrays(other.Number);
				this.m_number = other.m_number;
				analyzedTrace.index = other.analyzedTrace.index;
				this.threshold = other.threshold;
				this.minPeakHeight_dB = other.minPeakHeight_dB;
				this.DisplayPositionLines = other.DisplayPositionLines;
				this.DisplayPositionPoints = other.DisplayPositionPoints;
				if (other.Width != null)
					Array.Copy(other.Width, this.Width, Math.Min(other.Width.Length, this.Width.Length));
				if (other.LeftPt != null)
					Array.Copy(other.LeftPt, this.LeftPt, Math.Min(other.LeftPt.Length, this.LeftPt.Length));
				if (other.RightPt != null)
					Array.Copy(other.RightPt, this.RightPt, Math.Min(other.RightPt.Length, this.RightPt.Length));
			}
		}

		/// <summary>
		/// The units are copied, so later changes to the caller's Unit objects do not reach this
		/// result.
		/// </summary>
		protected ExtremePointAnalysisResult(Unit xAxisUnit, Unit yAxisUnit)
		{
			_xAxisUnit = xAxisUnit.Copy();
			_yAxisUnit = yAxisUnit.Copy();
			xAxisRange = new XAxisRange(0.0, 0.0, _xAxisUnit);
			DisplayPositionPoints = true;
			DisplayPositionLines = true;
		}

		/// <summary>
		/// The arrays are pre-sized, but Number starts at 0, so no entries count as results until
		/// Number is set.
		/// </summary>
		protected ExtremePointAnalysisResult(int length)
		{
			AllocateArrays(length);
			m_number = 0;
			xAxisRange = new XAxisRange(0.0, 0.0, new Wavenumbers()); // Unit of x-axis range must be valid when Clear is called.
		}

		/// <summary>
		/// Clears all values in the analysis result and allocates all arrays to length 0.
		/// </summary>
		public override void Clear()
		{
			// The arrays keep their length and are only zeroed; Number = 0 hides the stale slots.
			ClearArray(Width);
			ClearArray(LeftPt);
			ClearArray(RightPt);
			this.Number = 0;
			this.Resolution = 0.0;

			// Reset the plotted region, so it is empty and based on wavenumbers.
			this.xAxisRange = new XAxisRange(0.0, 0.0, new Wavenumbers()); // x-axis range unit must always be valid.
		}

		/// <summary>
		/// Converts all x-axis values (where applicable) and the x-axis range to the newly specified unit.
		/// </summary>
		/// <param name="newUnit">The new x-axis unit for which positions are converted.</param>
		/// <param name="excitationWavelength">The excitation laser's wavelength, when converting between wavelength and Raman shift.</param>
		/// <remarks>If conversion between the desired unit and any positions or units is not possible due to references to non-physical positions
		/// such as 0 Hz, 0 K, or infinite wavelength, the value will be converted to NaN.</remarks>
		public override void SetXAxisUnit(Unit newUnit, double excitationWavelength)
		{
			// A null unit, a unit that is not an x-axis unit, or the current unit leaves all
			// positions untouched.
			if (CanChangeToThisXAxisUnit(newUnit) == false)
				return;

			// In case the optimize method is called, the wavelength at which the last call to change the x-axis
			// unit was performed, must be stored in the result to allow the result to convert between new units
			// and positions without knowing the wavelength (such as when displayed units in the options
			// (after setting the new unit) are used instead of the desired x-axis unit in the result.
			analyzedTrace.excitationWavelength = excitationWavelength;

			double leftValue, rightValue;
			for (int index = 0; index < this.Number; ++index)
			{
				leftValue = newUnit.ConvertValueTo(LeftPt[index], xAxisUnit, analyzedTrace.excitationWavelength);
				rightValue = newUnit.ConvertValueTo(RightPt[index], xAxisUnit, analyzedTrace.excitationWavelength);

				// Some conversions, for example wavenumber to wavelength, reverse the order, so
				// Min and Max keep LeftPt <= RightPt and Width non-negative.
				LeftPt[index] = Math.Min(leftValue, rightValue);
				RightPt[index] = Math.Max(leftValue, rightValue);
				Width[index] = RightPt[index] - LeftPt[index];
			}
			try
			{
				// The positions are already converted above, so a rethrow here leaves them in the
				// new unit while _xAxisUnit still names the old one.
				xAxisRange = newUnit.ConvertValueTo(this.xAxisRange, analyzedTrace.excitationWavelength);
			}
			catch (ConversionException)
			{
				// Changing from wavenumbers directly to PixelIndex (or a sample index) is a special case, where ConvertValueTo fails because
				// it tries to check for a different reference unit, but it will not find one.
				// In this case, just let the this.xAxisRange decide on the stored conversion factor.
				if ((xAxisRange.Unit != Unit.pixels) && (newUnit != Unit.pixels))
				{
					// The exception is swallowed only when the range or the new unit is a pixel or
					// sample index; any other failure propagates.
					if ((xAxisRange.Unit != Unit.index) && (newUnit != Unit.index))
						throw;
				}
			}

			// Assigned last, because the loop above converts from the old xAxisUnit.
			_xAxisUnit = newUnit;
		}

		/// <summary>
		/// Allocates the internal arrays to contain the specified number of positions.
		/// </summary>
		/// <param name="size">The number of elements to allocate in each of the internal arrays.</param>
		public virtual void AllocateSize(int size)
		{
			AllocateArrays(size);
		}

		/// <summary>
		/// Number of maxima found. When the number grows, the arrays are reallocated and the previously set values are kept.
		/// </summary>
		public int Number
		{
			get => m_number;
			set
			{
				// Growing reallocates and keeps the old values; shrinking keeps the longer arrays,
				// so stale values stay past Number.
				if (value > m_number)
					AllocateSize(value);
				m_number = value;
			}
		}


		/// <summary>
		/// Reads the value number value from the specified array. which must have more elements than the current number of elements stored in the result.
		/// If the index is negative or outside the current number of elements, 0 is returned. If data is null, 0 is also returned.
		/// </summary>
		/// <param name="data">Data array containing a value for each of the Number positions.</param>
		/// <param name="index">The index in the array of the value to read.</param>
		/// <returns>The value of the index'th element of data, where 0 &lt;= index &lt; Number, or 0 if the index is invalid.</returns>
		protected double GetArrayValue(double[] data, int index)
		{
			if (data == null || index < 0 || index >= this.Number)
				return 0.0;
			return data[index];
		}

		/// <summary>
		/// Sets all values in the specified array to 0, provided that it is not null.
		/// </summary>
		/// <param name="data">An array of zero or more elements. If null, nothing will happen.</param>
		protected static void ClearArray(double[] data)
		{
			if (data != null)
			{
				for (int i = 0; i < data.Length; ++i)
					data[i] = 0.0;
			}
		}


		protected bool CanChangeToThisXAxisUnit(Unit newUnit)
		{
			if (null == newUnit)
				return false;
			if (!IsXAxisUnit(newUnit))
				return false;
			if (newUnit.Equals(this.xAxisUnit))
				return false;
			return true;
		}

		/// <summary>
		/// Create a new array of the specified size and copies the smallest of the sizes (of oldArray and newSize)
		/// from oldArray into it.
		/// </summary>
		/// <param name="oldArray">A previously allocated array (or null).</param>
		/// <param name="newSize">The length of the new array.</param>
		/// <returns>A new array of the specified (desired) size (which may be 0 length, if newSize was 0). If element need to copied
		/// from the oldArray then as many elements - that will occupy all the desired elements - will be copied.
		/// I.e. if the desired list is smaller (has fewer elements) than the old array then the last elements in the old array will be ommitted (discarded),
		/// but if the desired list is larger (has more elements) than the old array then the extra elements are not initialized (i.e. have their default value of 0).</returns>
		protected static double[] CreateNewArrayWithCopyOfOld(double[] oldArray, int newSize)
		{
			// Example: a 5-element old array and newSize 3 keep elements 0 to 2; newSize 7 keeps
			// all 5 and adds two zeros.
			double[] newArray = new double[newSize];                  // allocates all new elements to be 0.0.

			if (oldArray != null)
				Array.Copy(oldArray, newArray, Math.Min(oldArray.Length, newSize));

			return newArray;
		}




		#region Properties and methods of IDrawableAnalysisResult
		/// <summary>
		/// A type other than DrawablePoint or DrawableLine, or a hidden kind, yields an empty array
		/// rather than null.
		/// </summary>
		public T[] Get<T>() where T : DrawableItem
		{
			if (typeof(T) == typeof(DrawablePoint) && this.DisplayPositionPoints == true)
				return (T[])(object)GetPoints();
			if (typeof(T) == typeof(DrawableLine) && this.DisplayPositionLines == true)
				return (T[])(object)GetLines();
			return new T[0];
		}

		/// <summary>
		/// Child classes must implement this method
		/// </summary>
		protected abstract DrawableItem[] GetPoints();

		/// <summary>
		/// Child classes must implement this method
		/// </summary>
		protected abstract DrawableItem[] GetLines();

		public virtual bool IsValidInDisplayView(DisplayView view)
		{
			// Extreme points draw only in the spectrum view unless a subclass overrides this.
			return DisplayView.Spectrum == view;
		}

		public bool DisplayPositionPoints { get; set; }

		public bool DisplayPositionLines { get; set; }
		#endregion

		/// <summary>
		/// All three arrays are always resized together, so they share one length.
		/// </summary>
		private void AllocateArrays(int length)
		{
			Width = CreateNewArrayWithCopyOfOld(Width, length);
			LeftPt = CreateNewArrayWithCopyOfOld(LeftPt, length);
			RightPt = CreateNewArrayWithCopyOfOld(RightPt, length);
		}
	}
}
