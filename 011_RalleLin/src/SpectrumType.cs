using System;

namespace RalleLin
{
    /// <summary>
    /// Contains the governing basic spectrum types internally used by the framework.
    /// </summary>
    /// <remarks>
    /// Internally this struct stores the number as an integer that is copied from the native part of the application.
    /// </remarks>
    public struct SpectrumType : IEquatable<SpectrumType>
    {
        /// <summary>
        /// The stored number is not validated, so any int is accepted; undefined numbers display as
        /// "Unknown".
        /// </summary>
        private /*SPEC_*/ int m_type;
        /// <summary>
        /// These numbers are shared with the native side; 12 is not defined here and displays as
        /// "Unknown".
        /// </summary>
        const int INTERFEROGRAM = 0;
        const int EMISSION = 1;
        const int TRANSMITTANCE = 2;
        const int ABSORBANCE = 3;
        const int KUBELKA_MUNK = 4 /*SPEC_REFLECTANCE_ASSUMED*/;
        const int REFLECTANCE = 5 /*SPEC_REFLECTANCE*/;
        const int LOG_1_R = 6;
        const int INTERFEROGRAM_ENVELOPE = 7;
        const int PHASE = 8;
        const int CROSSSECTION = 9;
        const int RAWINTERFEROGRAM = 10;
        const int OSCILLOSCOPE_SAMPLING = 11;
        const int RAWSPECTRUM = 13;
        const int RAMAN = 14;
        /// <summary>
        /// An undefined number such as 12 also shows as "Unknown" but compares unequal to Unknown,
        /// which is 99.
        /// </summary>
        const int UNKNOWN = 99;

        /// <summary>
        /// Constructor that creates a new value from an integer.
        /// </summary>
        /// <param name="number">An integer value that can be interpreted as a valid SpectrumType.</param>
        public SpectrumType(int number)
        {
            m_type = number;
        }

        /// <summary>
        /// Constructor that creates a new value as a copy of another.
        /// </summary>
        /// <param name="other">An SpectrumType value that will be used as a template for the value to be constructed.</param>
        public SpectrumType(SpectrumType other)
        {
            m_type = other.m_type;
        }

        /// <summary>
        /// Generates a Hash Code for the instance.
        /// </summary>
        /// <returns>Returns an integer hash code for the value.</returns>
        public override int GetHashCode()
        {
            // The stored number is the hash, consistent with all the equality operators.
            return m_type;
        }

        /// <summary>
        /// Compares this object with an object <c>obj</c>.
        /// </summary>
        /// <param name="obj">Another object that might be a SpectrumType.</param>
        /// <returns>True iff the object is a SpectrumType and compares equal to this type.</returns>
        public override bool Equals(object obj)
        {
            // A boxed int is not a SpectrumType, so Equals(object) returns false even where ==
            // with an int is true.
            return (obj is SpectrumType && ((SpectrumType)obj).m_type == this.m_type);
        }

        /// <summary>
        /// Checks whether this single typed number is equal to a <c>SpectrumType</c> <c>other</c>.
        /// </summary>
        /// <param name="other">The SpectrumType that is compared against this one.</param>
        /// <returns>Returns true iff both SpectrumTypes are identical.</returns>
        public bool Equals(SpectrumType other)
        {
            return other.m_type == this.m_type;
        }

        /// <summary>
        /// Compares two SpectrumTypes for equality.
        /// </summary>
        /// <param name="left">The first SpectrumType.</param>
        /// <param name="right">The second SpectrumType.</param>
        /// <returns>Returns true iff both SpectrumTypes are identical.</returns>
        public static bool operator ==(SpectrumType left, SpectrumType right)
        {
            return left.m_type == right.m_type;
        }

        /// <summary>
        /// Compares a SpectrumType with an integer for equality.
        /// </summary>
        /// <param name="left">The SpectrumType.</param>
        /// <param name="right">The integer that is compared against <c>left</c>.</param>
        /// <returns>Returns true iff left is equal to right.</returns>
        public static bool operator ==(SpectrumType left, int right)
        {
            return left.m_type == right;
        }

        /// <summary>
        /// Compares two SpectrumTypes for inequality.
        /// </summary>
        /// <param name="left">The first SpectrumType.</param>
        /// <param name="right">The second SpectrumType.</param>
        /// <returns>Returns true iff both SpectrumTypes are not identical.</returns>
        public static bool operator !=(SpectrumType left, SpectrumType right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Compares a SpectrumType with an integer for inequality.
        /// </summary>
        /// <param name="left">The SpectrumType.</param>
        /// <param name="right">The integer that is compared against <c>left</c>.</param>
        /// <returns>Returns true iff left is not equal to right.</returns>
        public static bool operator !=(SpectrumType left, int right)
        {
            return left.m_type != right;
        }

        /// <summary>
        /// Converts this instance into an integer value.
        /// </summary>
        /// <param name="type">The value to convert.</param>
        /// <returns>The integer value of the type of this instance.</returns>
        public static implicit operator int(SpectrumType type)
        {
            return type.m_type;
        }

        /// <summary>
        /// Converts an integer value into an instance of the SpectrumType Type.
        /// </summary>
        /// <param name="value">The number to be used for this instance.</param>
        /// <returns>Returns an instance of SpectrumType.</returns>
        public static implicit operator SpectrumType(int value)
        {
            SpectrumType temp;
            // Assigning the only field fully initialises the struct, so it can be returned without
            // calling a constructor.
            temp.m_type = value;

            return temp;
        }

        /// <summary>
        /// Name of the singleton value of this instance.
        /// </summary>
        public string Name
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Gets a reference to this current instance of the SpectrumType struct.
        /// </summary>
        public SpectrumType CurrentSpectrumType
        {
            get
            {
                // The struct is returned by value, so the caller gets a copy, not a reference.
                return this;
            }
        }

        /// <summary>
        /// Converts the spectrum type into a human readable string.
        /// </summary>
        /// <returns>The name of the spectrum type, or "Unknown" for an unknown type.</returns>
        public override string ToString()
        {
            string result;
            switch (m_type)
            {
                case INTERFEROGRAM:
                    result = "Interferogram";
                    break;

                case EMISSION:
                    // EMISSION displays as "Spectrum", not "Emission".
                    result = "Spectrum";
                    break;

                case TRANSMITTANCE:
                    result = "Transmittance spectrum";
                    break;

                case ABSORBANCE:
                    result = "Absorbance spectrum";
                    break;

                case KUBELKA_MUNK:
                    result = "Kubelka-Munk";
                    break;

                case REFLECTANCE:
                    result = "Reflectance spectrum";
                    break;

                case LOG_1_R:
                    result = "Log(1/R)";
                    break;

                case INTERFEROGRAM_ENVELOPE:
                    result = "Interferogram Envelope";
                    break;

                case PHASE:
                    result = "Phase Spectrum";
                    break;

                case RAWINTERFEROGRAM:
                    result = "RawInterferogram";
                    break;

                case OSCILLOSCOPE_SAMPLING:
                    result = "Oscilloscope Sampling";
                    break;

                case RAWSPECTRUM:
                    result = "RawSpectrum";
                    break;

                case RAMAN:
                    result = "Raman Spectrum";
                    break;

                case CROSSSECTION:
                    result = "Absorption Cross Section";
                    break;

                default:
                    result = "Unknown";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Represents an interferogram recorded by the instrument.
        /// </summary>
        public static SpectrumType Interferogram
        {
            get { return new SpectrumType(INTERFEROGRAM); }
        }

        /// <summary>
        /// Represents an emission spectrum.
        /// </summary>
        public static SpectrumType EmissionSpectrum
        {
            get { return new SpectrumType(EMISSION); }
        }

        /// <summary>
        /// Represents a transmission spectrum calculated from the emission spectrum and a background.
        /// </summary>
        public static SpectrumType TransmissionSpectrum
        {
            get { return new SpectrumType(TRANSMITTANCE); }
        }

        /// <summary>
        /// Represents an absorbance spectrum (mainly useful for a OSA).
        /// </summary>
        public static SpectrumType AbsorbanceSpectrum
        {
            get { return new SpectrumType(ABSORBANCE); }
        }

        /// <summary>
        /// Represents a Kubelka-Munk spectrum calculated from the emission spectrum and a background.
        /// </summary>
        public static SpectrumType KubelkaMunkSpectrum
        {
            get { return new SpectrumType(KUBELKA_MUNK); }
        }

        /// <summary>
        /// Represents a reflectance spectrum calculated from the emission spectrum and a background.
        /// </summary>
        public static SpectrumType ReflectanceSpectrum
        {
            get { return new SpectrumType(REFLECTANCE); }
        }

        /// <summary>
        /// Represents a log(1/R) spectrum calculated from the emission spectrum and a background.
        /// </summary>
        public static SpectrumType Log1RSpectrum
        {
            get { return new SpectrumType(LOG_1_R); }
        }

        /// <summary>
        /// Represents an interferogram envelope spectrum.
        /// </summary>
        public static SpectrumType InterferogramEnvelope
        {
            get { return new SpectrumType(INTERFEROGRAM_ENVELOPE); }
        }

        /// <summary>
        /// Represents a phase spectrum calculated from the emission spectrum and a background.
        /// </summary>
        public static SpectrumType PhaseSpectrum
        {
            get { return new SpectrumType(PHASE); }
        }

        /// <summary>
        /// Represents an absorption cross section spectrum calculated from the emission spectrum and a background.
        /// </summary>
        public static SpectrumType CrossSection
        {
            get { return new SpectrumType(CROSSSECTION); }
        }

        /// <summary>
        /// Represents an unclocked interferogram.
        /// </summary>
        public static SpectrumType OscilloscopeSampling
        {
            get { return new SpectrumType(OSCILLOSCOPE_SAMPLING); }
        }

        /// <summary>
        /// Represents the raw, non-interleaved and unclocked data as received from a single sampling detector.
        /// </summary>
        public static SpectrumType RawInterferogram
        {
            get { return new SpectrumType(RAWINTERFEROGRAM); }
        }

        /// <summary>
        /// Represents the raw, non-interleaved and unclocked single-beam spectrum.
        /// </summary>
        public static SpectrumType RawSpectrum
        {
            get { return new SpectrumType(RAWSPECTRUM); }
        }

        /// <summary>
        /// Represents a Raman spectrum.
        /// </summary>
        public static SpectrumType Raman
        {
            get { return new SpectrumType(RAMAN); }
        }

        /// <summary>
        /// Represents an unknown spectrum type that has not yet been measured.
        /// </summary>
        public static SpectrumType Unknown
        {
            get { return new SpectrumType(UNKNOWN); }
        }
    }
}
