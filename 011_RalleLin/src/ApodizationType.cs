using System;
using System.Linq;

namespace RalleLin
{
	/// <summary>
	///	The class identifies the type of Fourier transform apodization.
	/// </summary>
	public struct ApodizationType : IEquatable<ApodizationType>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ApodizationType"/> structure from its integer representation.
		/// </summary>
		/// <remarks>
		/// The available options are:
		///		<list type="table">
		///			<listheader>
		///				<term>value</term>
		///				<description>description</description>
		///			</listheader>
		///			<item>
		///				<term>None</term>
		///				<description>No windowing is performed.</description>
		///			</item>
		///			<item>
		///				<term>NortonBeerWeak</term>
		///				<description>Norton-Beer (weak).</description>
		///			</item>
		///			<item>
		///				<term>NortonBeerMedium</term>
		///				<description>Norton-Beer (medium).</description>
		///			</item>
		///			<item>
		///				<term>NortonBeerStrong</term>
		///				<description>Norton-Beer (strong).</description>
		///			</item>
		///			<item>
		///				<term>Triangular</term>
		///				<description>Triangular.</description>
		///			</item>
		///			<item>
		///				<term>Cosine</term>
		///				<description>Cosine.</description>
		///			</item>
		///			<item>
		///				<term>Hann</term>
		///				<description>Hann.</description>
		///			</item>
		///			<item>
		///				<term>Hamming</term>
		///				<description>Hamming.</description>
		///			</item>
		///			<item>
		///				<term>BlackmanHarris3Term</term>
		///				<description>3-Term Blackman-Harris.</description>
		///			</item>
		///			<item>
		///				<term>BlackmanHarris4Term</term>
		///				<description>4-Term Blackman-Harris.</description>
		///			</item>
		///			<item>
		///				<term>TwoPassHann</term>
		///				<description>2-Pass Hann.</description>
		///			</item>
		///			<item>
		///				<term>Unknown</term>
		///				<description>Unknown or not stored.</description>
		///			</item>
		///		</list>
		/// </remarks>
		/// <param name="type">The integer value of the type.</param>
		public ApodizationType(int type)
		{
			// Any integer is stored as given, with no range check; values outside the named
			// constants print as "Unknown" but compare by their own number.
			this.m_type = type;
		}

		/// <summary>
		/// Builds the type from its display name, matched case-insensitively against ToString of
		/// each entry in ListAll, so "hann" and "HANN" both give Hann.
		/// </summary>
		public ApodizationType(string apodizationTypeName)
		{
			// default value if something unexpected given to us.
			m_type = value_Unknown;

			// Null or empty input leaves the value at Unknown (128).
			if (string.IsNullOrEmpty(apodizationTypeName))
			{
				return;
			}

			// ToLower uses the current culture, so both sides are lowered the same way before
			// comparing.
			var lowerCase = apodizationTypeName.ToLower();

			// try to find a match.
			foreach (var eachName in ListAll())
			{
				// Only the display names match, not the member names: "2-Pass Hann" matches
				// TwoPassHann but "TwoPassHann" falls through to Unknown.
				if (lowerCase.Equals(eachName.ToString().ToLower()))
				{
					// got a match, get the int representation and return
					m_type = eachName;
					return;
				}
			}
		}

		#endregion

		/// <summary>
		///		Internal storage of the type value.
		/// </summary>
		private int m_type;

		#region Numeric values of Types

		/// <summary>
		/// These numbers are what the implicit Int32 and Byte conversions expose, so changing one
		/// changes the stored or transmitted value.
		/// </summary>
		const Int32 value_None = 0;
		const Int32 value_NortonBeerWeak = 1;
		const Int32 value_NortonBeerMedium = 2;
		const Int32 value_NortonBeerStrong = 3;
		const Int32 value_Triangular = 4;
		const Int32 value_Cosine = 5;
		const Int32 value_Hann = 6;
		const Int32 value_Hamming = 7;
		const Int32 value_BlackmanHarris3Term = 8;
		const Int32 value_BlackmanHarris4Term = 9;
		const Int32 value_Gaussian = 10;
		const Int32 value_TwoPassHann = 11;
		/// <summary>
		/// Unknown is left out of ListAll, so the string constructor can only reach it as its
		/// fallback.
		/// </summary>
		const Int32 value_Unknown = 128;

		#endregion

		#region Public methods

		/// <summary>
		///		Creates a unique HashCode for the given instance.
		/// </summary>
		/// <returns>The hashcode for the instance.</returns>
		public override int GetHashCode()
		{
			// Hash equals the stored integer, which keeps it consistent with Equals comparing only
			// m_type.
			return m_type;
		}

		/// <summary>
		///		Returns a string containing the Rallelin name for a given instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Any value without a case, including out-of-range integers, prints as "Unknown".
			switch (m_type)
			{
				case value_None: return "None";
				case value_NortonBeerWeak: return "Norton-Beer (weak)";
				case value_NortonBeerMedium: return "Norton-Beer (medium)";
				case value_NortonBeerStrong: return "Norton-Beer (strong)";
				case value_Triangular: return "Triangular";
				case value_Cosine: return "Cosine";
				case value_Hann: return "Hann";
				case value_Hamming: return "Hamming";
				case value_BlackmanHarris3Term: return "3-Term Blackman-Harris";
				case value_BlackmanHarris4Term: return "4-Term Blackman-Harris";
				case value_Gaussian: return "Gaussian";
				case value_TwoPassHann: return "2-Pass Hann";
				case value_Unknown: return "Unknown";
				default: return "Unknown";
			}
		}

		#endregion

		#region Static factory methods

		/// <summary>
		///		Gives the list of all possible Apodizations.
		/// </summary>
		/// <returns></returns>
		public static ApodizationType[] ListAll()
		{
			// A new array on every call; entries are in numeric order 0 to 11 and exclude Unknown.
			return new[] {
				None,
				NortonBeerWeak,
				NortonBeerMedium,
				NortonBeerStrong,
				Triangular,
				Cosine,
				Hann,
				Hamming,
				BlackmanHarris3Term,
				BlackmanHarris4Term,
				Gaussian,
				TwoPassHann };
		}

		/// <summary>
		///		Provides access to the object for no windowing.
		/// </summary>
		/// <returns>No apodization.</returns>
		public static ApodizationType None
		{
			// Each static property returns a fresh value; equality is by number, so instances from
			// different calls compare equal.
			get { return new ApodizationType(value_None); }
		}

		/// <summary>
		///		Return the description for the 'Norton-Beer (weak)' apodization.
		/// </summary>
		/// <returns>Weak apodization.</returns>
		public static ApodizationType NortonBeerWeak
		{
			get { return new ApodizationType(value_NortonBeerWeak); }
		}
		/// <summary>
		///		Return the description for the 'Norton-Beer (medium)' apodization.
		/// </summary>
		/// <returns>Medium apodization.</returns>
		public static ApodizationType NortonBeerMedium
		{
			get { return new ApodizationType(value_NortonBeerMedium); }
		}
		/// <summary>
		///		Return the description for the 'Norton-Beer (strong)' apodization.
		/// </summary>
		/// <returns>Strong apodization.</returns>
		public static ApodizationType NortonBeerStrong
		{
			get { return new ApodizationType(value_NortonBeerStrong); }
		}
		/// <summary>
		///		Return the object for the 'Triangular' apodization.
		/// </summary>
		/// <returns>Triangular apodization.</returns>
		public static ApodizationType Triangular
		{
			get { return new ApodizationType(value_Triangular); }
		}
		/// <summary>
		///		Return the object for the 'Cosine' apodization.
		/// </summary>
		/// <returns>Cosine apodization.</returns>
		public static ApodizationType Cosine
		{
			get { return new ApodizationType(value_Cosine); }
		}
		/// <summary>
		///		Return the object for the <see cref="Hann"/> apodization.
		/// </summary>
		/// <returns>Hann apodization.</returns>
		public static ApodizationType Hann
		{
			get { return new ApodizationType(value_Hann); }
		}
		/// <summary>
		///		Return the object for the <see cref="Hamming"/> apodization.
		/// </summary>
		/// <returns>Hamming apodization</returns>
		public static ApodizationType Hamming
		{
			get { return new ApodizationType(value_Hamming); }
		}
		/// <summary>
		///		Return the object for the <see cref="BlackmanHarris3Term"/> apodization.
		/// </summary>
		/// <returns>Blackman-Harris apodization.</returns>
		public static ApodizationType BlackmanHarris3Term
		{
			get { return new ApodizationType(value_BlackmanHarris3Term); }
		}
		/// <summary>
		///		Return the description for the <see cref="BlackmanHarris4Term"/> apodization.
		/// </summary>
		/// <returns>4-Term Blackman-Harris apodization.</returns>
		public static ApodizationType BlackmanHarris4Term
		{
			get { return new ApodizationType(value_BlackmanHarris4Term); }
		}
		/// <summary>
		///		Return the object to specify <see cref="Gaussian"/> apodization.
		/// </summary>
		/// <returns>Gaussian apodization.</returns>
		public static ApodizationType Gaussian
		{
			get { return new ApodizationType(value_Gaussian); }
		}
		/// <summary>
		///		Return the object to specify <see cref="TwoPassHann"/> apodization.
		/// </summary>
		/// <returns>2-Pass Hann apodization.</returns>
		public static ApodizationType TwoPassHann
		{
			get { return new ApodizationType(value_TwoPassHann); }
		}
		/// <summary>
		///		Gives the <see cref="Unknown"/> apodization.
		/// </summary>
		/// <returns>Unknown apodization.</returns>
		public static ApodizationType Unknown
		{
			get { return new ApodizationType(value_Unknown); }
		}

		#endregion

		#region Comparison Operator Overloads

		/// <summary>
		/// Provides support for testing if a member of an collection is equal to the object.
		/// </summary>
		/// <param name="other">The argument for comparison.</param>
		/// <returns>true if this equals other, false otherwise.</returns>
		public bool Equals(ApodizationType other)
		{
			return this.m_type == other.m_type;
		}
		/// <summary>
		/// Equality operator.
		/// </summary>
		/// <param name="value1">The first value to be checked.</param>
		/// <param name="value2">The second value to be checked.</param>
		/// <returns>true if the right hand side is equal to left hand side, false otherwise.</returns>
		public static bool operator ==(ApodizationType value1, ApodizationType value2)
		{
			return value1.Equals(value2);
		}
		/// <summary>
		/// Not Equality operator.
		/// </summary>
		/// <param name="value1">The first value to be checked.</param>
		/// <param name="value2">The second value to be checked.</param>
		/// <returns>true if the right hand side is not equal to left hand side, false otherwise.</returns>
		public static bool operator != (ApodizationType value1, ApodizationType value2)
		{
			return !value1.Equals(value2);
		}
		/// <summary>
		/// Equality operator for comparing an int against ApodizationType.
		/// </summary>
		/// <param name="value1">The value to be checked against.</param>
		/// <param name="value2">The value that is promoted to ApodizationType and then checked against.</param>
		/// <returns>true if the right hand side is equal to left hand side, false otherwise.</returns>
		public static bool operator ==(ApodizationType value1, int value2)
		{
			// Compares the raw integer, so Unknown == 128 is true.
			return value1.m_type == value2;
		}
		/// <summary>
		/// Not Equality operator for comparing an int against ApodizationType.
		/// </summary>
		/// <param name="value1">The value to be checked against.</param>
		/// <param name="value2">The value that is promoted to ApodizationType and then checked against.</param>
		/// <returns>true if the right hand side is not equal to left hand side, false otherwise.</returns>
		public static bool operator != (ApodizationType value1, int value2)
		{
			return !(value1.m_type == value2);
		}

		#endregion

		#region Conversion Operator Overloads

		/// <summary>
		///		Convesion operator to convert ApodizationType into Int32.
		/// </summary>
		/// <param name="other">The ApodizationType to convert to.</param>
		/// <returns>the value of the ApodizationType.</returns>
		public static implicit operator Int32 (ApodizationType other)
		{
			return other.m_type;
		}
		/// <summary>
		///		Convesion operator to convert ApodizationType into Byte.
		/// </summary>
		/// <param name="other">The ApodizationType to convert to.</param>
		/// <returns>the value of the ApodizationType.</returns>
		public static implicit operator Byte (ApodizationType other)
		{
			// The cast to Byte keeps only the low 8 bits; every named value, Unknown (128)
			// included, fits in a byte.
			return (Byte)other.m_type;
		}
		/// <summary>
		///		Convesion operator to convert an Int32 into a ApodizationType.
		/// </summary>
		/// <param name="other">The value to convert from.</param>
		/// <returns>the value of the convesion.</returns>
		public static implicit operator ApodizationType(Int32 other)
		{
			// Lets a plain int be used wherever an ApodizationType is expected, with no
			// validation.
			var result = new ApodizationType(other);
			return result;
		}

		#endregion

		#region IEquatable<ApodizationType> Members

		/// <summary>
		///		Provides an object based comparison for the purpose of casting.
		/// </summary>
		/// <param name="obj">An object.</param>
		/// <returns>true if the types are the same and have the same m_type, false otherwise.</returns>
		public override bool Equals(object obj)
		{
			// A boxed int is not an ApodizationType, so Equals(object) with an int is false even
			// though the int operator == would be true.
			return (obj is ApodizationType && m_type == ((ApodizationType)obj).m_type);
		}

		#endregion
	}
}
