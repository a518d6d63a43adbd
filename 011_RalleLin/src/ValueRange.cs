using System;

namespace RalleLin
{
	/// <summary>
	/// A structure to hold a range of values (unit free)
	/// </summary>
	public struct ValueRange : IEquatable<ValueRange>
	{
		/// <summary>
		/// The lower edge of the range
		/// </summary>
		private Double lowerEdge;

		/// <summary>
		/// The upper edge of the range
		/// </summary>
		private Double upperEdge;

		/// <summary>
		/// Create a value range
		/// </summary>
		/// <param name="minValue">The lower edge</param>
		/// <param name="maxValue">The upper edge</param>
		public ValueRange(double minValue, double maxValue)
		{
			// The edges are sorted, so (5, 2) is stored as 2 to 5 and Min <= Max always holds for
			// non-NaN input.
			lowerEdge = Math.Min(minValue, maxValue);
			upperEdge = Math.Max(minValue, maxValue);
		}

		/// <summary>
		/// A copy constructor - to enable to keep naming from the old structure
		/// </summary>
		/// <param name="existingRange">The value range to copy</param>
		public ValueRange(XAxisRange existingRange)
		{
			// Copies the edges as they are; XAxisRange already keeps them sorted.
			lowerEdge = existingRange.Low;
			upperEdge = existingRange.High;
		}

		/// <summary>
		/// Get the lower edge value
		/// </summary>
		public Double Min
		{
			get { return lowerEdge; }
		}

		/// <summary>
		/// Get The upper edge
		/// </summary>
		public Double Max
		{
			get { return upperEdge; }
		}

		/// <summary>
		/// Get an empty range
		/// </summary>
		/// <returns>An empty range</returns>
		public static ValueRange EmptyRange()
		{
			// Both edges are NaN; IsEmpty treats this as empty, and Equals never matches it
			// because NaN differences fail the compare.
			return new ValueRange(Double.NaN, Double.NaN);
		}

		/// <summary>
		/// Get a range encompassing all values (this may very much
		/// produce absurd results that cannot be rendered)
		/// </summary>
		/// <returns>A range encompassing all numeric values</returns>
		public static ValueRange FullRange()
		{
			return new ValueRange(Double.NegativeInfinity, Double.PositiveInfinity);
		}

		/// <summary>
		/// Determine whether the value range is empty
		/// </summary>
		/// <returns>Whether the value range is empty</returns>
		public bool IsEmpty
		{
			// A zero-width range such as 3 to 3 also counts as empty, so a single point is never
			// contained.
			get { return (Double.IsNaN(lowerEdge) && Double.IsNaN(upperEdge)) ||
			             (Math.Abs(upperEdge - lowerEdge) < double.Epsilon); }
		}

		/// <summary>
		/// Determine whether this range contains another range
		/// </summary>
		/// <param name="other">The other range to check for containment</param>
		/// <returns>Whether this range contains the other range</returns>
		public bool Contains(ValueRange other)
		{
			// An empty other range is never contained, even in FullRange.
			if (other.IsEmpty) return false;
			return lowerEdge <= other.lowerEdge && 
			       upperEdge >= other.upperEdge;
		}

		/// <summary>
		/// Determine whether this range contains the value
		/// </summary>
		/// <param name="value">The value to check for containment</param>
		/// <returns>Whether this range contains the value</returns>
		public bool Contains(double value)
		{
			if (IsEmpty) return false;
			return lowerEdge <= value &&
			       upperEdge >= value;
		}

		/// <summary>
		/// Calculate the intersection with another value range
		/// </summary>
		/// <param name="other">The other range to compare with</param>
		/// <returns>The new range</returns>
		public ValueRange IntersectionWith(ValueRange other)
		{
			// Ranges that only touch, for example 1 to 2 and 2 to 3, give a zero-width result,
			// which IsEmpty reports as empty.
			if ((other.lowerEdge > upperEdge) ||
			    (other.upperEdge < lowerEdge))
			{
				return EmptyRange(); // No intersection
			}
			return new ValueRange(Math.Max(lowerEdge, other.lowerEdge),
			                 Math.Min(upperEdge, other.upperEdge));
		}

		/// <summary>
		/// Compute a hash code
		/// </summary>
		/// <returns>A hash code</returns>
		public override Int32 GetHashCode()
		{
			unchecked
			{
				// The arithmetic is unchecked so that overflow wraps instead of throwing.
				return (19 * lowerEdge.GetHashCode() * 23) + upperEdge.GetHashCode();
			}
		}

		/// <summary>
		/// Check whether it equals another value range
		/// </summary>
		/// <param name="obj">The other value range to check against</param>
		public override Boolean Equals(Object obj)
		{
			if (!(obj is ValueRange)) return false;
			ValueRange other = (ValueRange) obj;
			// Double.Epsilon is the smallest denormal, so this is in practice an exact compare;
			// ranges that are equal here always give the same hash.
			return (other.lowerEdge == lowerEdge || Math.Abs(other.lowerEdge - lowerEdge) < double.Epsilon) &&
			       (other.upperEdge == upperEdge || Math.Abs(other.upperEdge - upperEdge) < double.Epsilon);
		}

		/// <summary>
		/// Check whether two value ranges are equal
		/// </summary>
		/// <param name="other">Another value range</param>
		/// <returns>Whether they are equal or not</returns>
		public bool Equals(ValueRange other)
		{
			return (other.lowerEdge == lowerEdge || Math.Abs(other.lowerEdge - lowerEdge) < double.Epsilon) &&
			       (other.upperEdge == upperEdge || Math.Abs(other.upperEdge - upperEdge) < double.Epsilon);
		}

		/// <summary>
		/// Determine whether two value ranges are equal (==)
		/// </summary>
		/// <param name="left">Left value range</param>
		/// <param name="right">Right value range</param>
		/// <returns>Whether the two ranges are equal</returns>
		public static bool operator ==(ValueRange left, ValueRange right)
		{
			return left.Equals(right);
		}

		/// <summary>
		/// Determine whether two value ranges are inequal (!=)
		/// </summary>
		/// <param name="left">Left value range</param>
		/// <param name="right">Right value range</param>
		/// <returns>Whether the two ranges are inequal</returns>
		public static bool operator !=(ValueRange left, ValueRange right)
		{
			return !left.Equals(right);
		}

		/// <summary>
		/// Produce a string representation of this range
		/// </summary>
		/// <returns>A string representation using the "R" format</returns>
		public override String ToString()
		{
			// The "R" format round-trips the doubles but uses the current culture.
			return lowerEdge.ToString("R") + " to " + upperEdge.ToString("R");
		}
	}
}
