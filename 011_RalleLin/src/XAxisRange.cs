using System;
using System.Globalization;
using System.Xml.Linq;
using RalleLin.Formatting;
using RalleLin.XML;

namespace RalleLin
{
	/// <summary>
	/// A structure to hold a range for the x axis (which has units)
	/// </summary>
	public struct XAxisRange
	{
		/// <summary>
		/// The range of values
		/// </summary>
		private ValueRange range;

		/// <summary>
		/// Can be null; GetOtherRangeInThisUnit handles ranges with null units on both sides.
		/// </summary>
		private Unit rangeUnit;

		/// <summary>
		/// The lower edge of the range
		/// </summary>
		public Double Low
		{
			get { return range.Min; }
		}

		/// <summary>
		/// The upper edge
		/// </summary>
		public Double High
		{
			get { return range.Max; }
		}

		public Unit Unit
		{
			get { return rangeUnit; }
			set { rangeUnit = value; }
		}

		/// <summary>
		/// Create a value range
		/// </summary>
		/// <param name="from">The lower edge</param>
		/// <param name="to">The upper edge</param>
		/// <param name="newUnit">The new unit</param>
		public XAxisRange(double from, double to, Unit newUnit)
		{
			range = new ValueRange(from, to);
			rangeUnit = newUnit;
		}

		/// <summary>
		/// Create an XAxisRange from two physical values
		/// </summary>
		/// <param name="from">The lower value (in the range unit)</param>
		/// <param name="to">The upper value (type defines the Unit)</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		public XAxisRange(PhysicalValue from, PhysicalValue to, double excitationWavelength)
		{
			// Different units are handled by converting the upper value into the unit of the lower
			// one, so the range always ends up in from.unit.
			if (from.unit == to.unit)
			{
				range = new ValueRange(from.value, to.value);
			}
			else
			{
				PhysicalValue physValTo = from.unit.ConvertValueTo(to, excitationWavelength);
				range = new ValueRange(from.value, physValTo.value);
			}
			rangeUnit = from.unit;
		}

		/// <summary>
		/// A copy constructor - to enable to keep naming from the old structure
		/// </summary>
		/// <param name="range">Existing value range</param>
		/// <param name="unit">The X unit of the value range</param>
		public XAxisRange(ValueRange range, Unit unit)
		{
			this.range = range;
			rangeUnit = unit;
		}

		/// <summary>
		/// A copy constructor - to enable to keep naming from the old
		/// </summary>
		/// <param name="spectrum">Existing spectrum</param>
		public XAxisRange(ISpectrum spectrum)
		{
			if (spectrum == null) 
				throw new ArgumentNullException("spectrum", "Null ISpectrum passed to constructor of XAxisRange.");
			range = new ValueRange(spectrum.XMin, spectrum.XMax);
			rangeUnit = spectrum.xAxisUnit;
		}

		/// <summary>
		/// A copy constructor - to enable to keep naming from the old structure
		/// </summary>
		/// <param name="spectrometer">Existing spectrometer</param>
		public XAxisRange(ISpectrumDevice spectrometer)
		{
			if (spectrometer == null) 
				throw new ArgumentNullException("spectrometer", "Null ISpectrumDevice passed to constructor of XAxisRange.");
			// Spectrometer limits are always taken to be in vacuum nanometers.
			range = new ValueRange(spectrometer.MinimumWavelength(), spectrometer.MaximumWavelength());
			rangeUnit = new NanometersVacuum();
		}

		/// <summary>
		/// A constructor based on an XML document
		/// </summary>
		/// <param name="document">The XML document to base this XAxisRange on</param>
		public XAxisRange(XElement document)
		{
			if (document == null)
			{
				throw new ArgumentNullException("document", "Null XElement passed to constructor of XAxisRange.");
			}
			range = new ValueRange(0,0);
			rangeUnit = (Unit) Unit.noUnit;

			// Takes either an XAxisRange element or a parent that holds one as a child, matching
			// what both Serialize overloads write.
			if (document.Name.ToString() != "XAxisRange")
			{
				XElement element = document.Element("XAxisRange");
				if (element == null)
				{
					throw new ArgumentException("Invalid XML passed to XAxisRange: " + document);
				}
				document = element;
			}

			// The attributes are low, high and unit, the same names that Serialize writes.
			range = new ValueRange(XMLUtil.ParseDoubleAttribute(document, "low", 0.0), 
				         XMLUtil.ParseDoubleAttribute(document, "high", 0.0));
			Unit = (Unit) XMLUtil.ParseInt32Attribute(document, "unit", Unit.noUnit);
		}

		/// <summary>
		/// Get an empty range
		/// </summary>
		/// <returns>An empty range</returns>
		public static XAxisRange EmptyRange()
		{
			// The unit is the code 0 cast to Unit, not null.
			return new XAxisRange(Double.NaN, Double.NaN, (Unit) Unit.noUnit);
		}

		/// <summary>
		/// Get a range encompassing all values (this may very much
		/// produce absurd results that cannot be rendered)
		/// </summary>
		/// <returns>A range eccompassing all numeric values</returns>
		public static XAxisRange FullRange()
		{
			return new XAxisRange(Double.NegativeInfinity, 
				Double.PositiveInfinity, (Unit) Unit.noUnit);
		}

		/// <summary>
		/// Get the width of the axis in units
		/// </summary>
		public double Width
		{
			get { return (range.Max - range.Min); }
		}

		/// <summary>
		/// Determine whether the range is empty
		/// </summary>
		/// <returns>Whether the range is empty</returns>
		public bool IsEmpty
		{
			// Single.Epsilon is used here, while ValueRange uses Double.Epsilon, so the two
			// IsEmpty checks can disagree on very small widths.
			get { return (Double.IsNaN(Low) && Double.IsNaN(High)) ||
			             (Math.Abs(High - Low) < Single.Epsilon); }
		}

		/// <summary>
		/// Return the low value (with units)
		/// </summary>
		/// <returns>A physical value</returns>
		public PhysicalValue LowValue()
		{
			return new PhysicalValue(Low, Unit);
		}

		/// <summary>
		/// Return the high value (with units)
		/// </summary>
		/// <returns>A physical value</returns>
		public PhysicalValue HighValue()
		{
			return new PhysicalValue(High, Unit);
		}

		/// <summary>
		/// Will convert a range (of a different kind) to the units of this range
		/// </summary>
		/// <param name="other">Another XAxisRange</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>A new XAxisRange in this range's unit system</returns>
		/// <exception cref="ArgumentException">If the unit systems are incompatible</exception>
		private XAxisRange GetOtherRangeInThisUnit(XAxisRange other, double excitationWavelength)
		{
			// Two ranges without units are compared as they are; only one side without a unit is
			// an error.
			if (Unit == null && other.Unit == null)
			{
				return other;
			}
			if (Unit != null && other.Unit == null || 
			    Unit == null && other.Unit != null)
			{
				throw new ArgumentException(
					"Invalid comparison of ranges, cannot compare " + 
					"two ranges with incompatible units.");
			}

			if (!rangeUnit.CanConvertTo(other.rangeUnit))
			{
				throw new ArgumentException(
					"Invalid comparison of ranges, cannot compare " + 
					"two ranges with incompatible units.");
			}

			// Converts both edges of the other range into this unit; the exact result depends on
			// excitationWavelength.
			return Unit.ConvertValueTo(other, excitationWavelength);
		}

		/// <summary>
		/// Determine whether the other range is fully contained in this range
		/// </summary>
		/// <param name="other">The other XAxisRange</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>Whether the range is contained</returns>
		/// <exception cref="ArgumentException">If the unit systems are incompatible</exception>
		public bool Contains(XAxisRange other, double excitationWavelength)
		{
			if (IsEmpty) return false;
			XAxisRange otherRange = GetOtherRangeInThisUnit(other, excitationWavelength);

			bool highOk = false;
			bool lowOk = false;
			// Each edge may overshoot by under 1 % of this edge. For a 400 to 1000 range, a high
			// of 1009 passes and 1011 fails.
			if (High >= otherRange.High)
			{
				highOk = true;
			}
			else if (Math.Abs(otherRange.High - High) <
			         Math.Abs(0.01 * High))
			{
				// We're only outside +/- 1 % of the range here, which we consider
				// acceptable
				highOk = true;
			}
			if (Low <= otherRange.Low)
			{
				lowOk = true;
			}
			else if (Math.Abs(otherRange.Low - Low) <
			         Math.Abs(0.01 * Low))
			{
				// We're only outside +/- 1 % of the range here, which we consider
				// acceptable
				lowOk = true;
			}

			return highOk && lowOk;
		}

		/// <summary>
		/// Determine whether a value is contained in range
		/// </summary>
		/// <param name="value">The value in the same units as this</param>
		/// <returns>Whether the value is contained</returns>
		/// <exception cref="ArgumentException">If the unit systems are incompatible</exception>
		public bool Contains(double value)
		{
			// The default tolerance is 0.01 % of |High|; for High = 1000 that is 0.1.
			return Contains(value, 0.0001 * Math.Abs(High));
		}

		/// <summary>
		/// Determine whether a value is contained in range
		/// </summary>
		/// <param name="value">The value in the same units as this</param>
		/// <param name="tolerance">The numeric tolerance (not percentage)</param>
		/// <returns>Whether the value is contained</returns>
		/// <exception cref="ArgumentException">If the unit systems are incompatible</exception>
		public bool Contains(double value, double tolerance)
		{
			if (IsEmpty) return false;
			// For spectrometer ranges, it is often very useful to have a slightly larger
			// tolerance, so we include a tolerance - mostly to avoid problems with
			// rounding errors
			if (value < Low - tolerance) return false;
			if (value > High + tolerance) return false;
			return true;
		}

		/// <summary>
		/// Determine whether two ranges overlap
		/// </summary>
		/// <param name="A">One range</param>
		/// <param name="B">The other range</param>
		/// <returns>Whether the ranges overlap</returns>
		private static bool RangesDoesOverlap(ValueRange A, ValueRange B)
		{
			// The overlap test is strict, so ranges that only touch at an edge do not overlap.
			if (A.Min < B.Min)
			{
				return A.Max > B.Min;
			}
			return B.Max > A.Min;
		}

		/// <summary>
		/// Determine whether the ranges overlap
		/// </summary>
		/// <param name="other">The other range to check for overlap</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>Whether the other range overlaps with this range at all</returns>
		/// <exception cref="ArgumentException">If the unit systems are incompatible</exception>
		public bool DoesOverlap(XAxisRange other, double excitationWavelength)
		{
			return RangesDoesOverlap(GetOtherRangeInThisUnit(other, excitationWavelength).range, range);
		}

		/// <summary>
		/// Calculate the intersection with another X-axis range
		/// </summary>
		/// <param name="other">The other range to compare with</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>The new range</returns>
		/// <exception cref="ArgumentException">If the unit systems are incompatible</exception>
		public XAxisRange IntersectionWith(XAxisRange other, double excitationWavelength)
		{
			XAxisRange otherRange = GetOtherRangeInThisUnit(other, excitationWavelength);
			// Needs real overlap; ranges that only touch give EmptyRange, whose unit is 0, not
			// this unit.
			if (!RangesDoesOverlap(otherRange.range, range)) 
				return EmptyRange();

			return new XAxisRange(Math.Max(Low, otherRange.Low),
				                   Math.Min(High, otherRange.High),
				                   Unit);
		}

		/// <summary>
		/// Calculate the union of two ranges (assumes all values between are valid/any is
		/// determined valid).
		/// </summary>
		/// <param name="other">The other range to unify with</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>A new range</returns>
		/// <exception cref="ArgumentException">If the unit systems are incompatible or the ranges
		/// do not overlap</exception>
		public XAxisRange UnionWith(XAxisRange other, double excitationWavelength)
		{
			XAxisRange otherRange = GetOtherRangeInThisUnit(other, excitationWavelength);
			// Unlike IntersectionWith, ranges that do not overlap throw instead of giving an empty
			// result, since a gap cannot be filled.
			if (!RangesDoesOverlap(otherRange.range, range))
				throw new ArgumentException("The cannot calculate the union between two ranges which does not overlap.",
					"other");

			return new XAxisRange(Math.Min(Low, otherRange.Low),
				                   Math.Max(High, otherRange.High),
				                   Unit);
		}

		/// <summary>
		/// Calculate a hashcode
		/// </summary>
		/// <returns>A hash code</returns>
		public override Int32 GetHashCode()
		{
			unchecked
			{
				// A null Unit contributes zero to the hash.
				return ((19 * Low.GetHashCode() * 23) + High.GetHashCode()) * 31 +
					(Unit == null ? 0 : Unit.GetHashCode());
			}
		}

		/// <summary>
		/// Determine whether this axis range is equal to another
		/// </summary>
		/// <param name="obj">The other object to compare against</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>Whether it is equal to the other</returns>
		public Boolean Equals(Object obj, double excitationWavelength)
		{
			if (!(obj is XAxisRange)) return false;
			return Equals((XAxisRange) obj, excitationWavelength);
		}

		/// <summary>
		/// Determine whether this axis range is equal to another
		/// </summary>
		/// <param name="other">The other range to compare against</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>Whether it is equal to the other</returns>
		public bool Equals(XAxisRange other, double excitationWavelength)
		{
			// Double.Epsilon makes this an exact compare after unit conversion, so a converted
			// range seldom counts as equal; use the overload with a tolerance.
			return Equals(other, Double.Epsilon, excitationWavelength);
		}

		/// <summary>
		/// Determine whether this axis range is equal to another
		/// </summary>
		/// <param name="other">The other range to compare against</param>
		/// <param name="tolerance">The tolerance to compare against (not percent)</param>
		/// <param name="excitationWavelength">The excitation wavelength in nm in vacuum</param>
		/// <returns>Whether it is equal to the other</returns>
		public bool Equals(XAxisRange other, double tolerance, double excitationWavelength)
		{
			// A struct is never equal to null, so this check always fails and the code goes on.
			if (other.Equals(null, excitationWavelength))
				return false;
			try
			{
				XAxisRange otherRange = GetOtherRangeInThisUnit(other, excitationWavelength);
				return (otherRange.Low == Low || Math.Abs(otherRange.Low - Low) < tolerance) &&
				       (otherRange.High == High || Math.Abs(otherRange.High - High) < tolerance);
			}
			catch (ArgumentException)
			{
				// Things went wrong, we cannot compare the values
				// and thus we cannot determine that they are
				// equal
				return false;
			}
		}

		/// <summary>
		/// Explicitly cast an XAxisRange to a ValueRange, dropping the units
		/// </summary>
		/// <param name="number">The XAxisRange to cast</param>
		public static explicit operator ValueRange(XAxisRange number)
		{
			return number.range;
		}

		/// <summary>
		/// Serialize to an XAxisRange element
		/// </summary>
		/// <returns>An XML element</returns>
		public XElement Serialize()
		{
			XElement parent = new XElement("XAxisRange");
			parent.Add(new XAttribute("low", Low.ToString("R",
			    CultureInfo.InvariantCulture)));
			parent.Add(new XAttribute("high", High.ToString("R",
				CultureInfo.InvariantCulture)));
			// The unit is stored as its integer code, which the XElement constructor reads back.
			parent.Add(new XAttribute("unit", ((Int32)Unit).ToString("D",
				CultureInfo.InvariantCulture)));
			return parent;
		}

		/// <summary>
		/// Serialize to an XAxisRange element
		/// </summary>
		/// <param name="name">The XML name to create</param>
		/// <returns>An XML element</returns>
		public XElement Serialize(String name)
		{
			XElement parent = new XElement(name);
			// The XAxisRange element is nested under the given name, and the XElement constructor
			// finds it as a child.
			parent.Add(Serialize());
			return parent;
		}

		/// <summary>
		/// Return the range as a string suitable for debugging, not for display
		/// </summary>
		/// <returns>A string representation of the object</returns>
		public override string ToString()
		{
			// Row 0 holds Low and the unit text, row 1 holds High.
			String[,] formattedStrings = NumberFormat.FormatValuesSeparateUnit(
				new[]{Low, High}, Unit);
			return formattedStrings[0, 0] + " to " + formattedStrings[1, 0] + " " +
				formattedStrings[0, 1];
		}
	}
}
