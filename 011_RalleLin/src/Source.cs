using System;
using System.Collections.Generic;
using Root = SelteTia;

namespace RalleLin
{
    /// <summary>
    /// A struct implementing the <see cref="IEquatable&lt;T&gt;"/> interface to be used as unique key in a <see cref="Dictionary&lt;S,T&gt;"/> collection.
    /// </summary>
    public struct Source : IEquatable<Source>
    {
        private string _serial;
        private ushort _channelIndex;
        private string _channelIdentifier;
        private string _wavelengthRange;

        /// <summary>
        /// Constructor for a source based on the Serial number, channel index, channel identifier and wavelength range.
        /// </summary>
        /// <param name="serial">Serial number of the device.</param>
        /// <param name="channelIndex">Index of the channel on the device.</param>
        /// <param name="channelIdentifier">Identification string of the channel.</param>
        /// <param name="wavelengthRange">Channel wavelength range identifier.</param>
        public Source(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
        {
            _serial = serial;
            _channelIndex = channelIndex;
            _channelIdentifier = channelIdentifier;
            _wavelengthRange = wavelengthRange;
        }

        /// <summary>
        /// Copy constructor of <see cref="Source"/>
        /// </summary>
        /// <param name="other">The <see cref="Source"/> to copy</param>
        public Source(Source other)
        {
            // Copies all four fields, including the wavelength range that equality ignores.
            _serial = other._serial;
            _channelIndex = other._channelIndex;
            _channelIdentifier = other._channelIdentifier;
            _wavelengthRange = other._wavelengthRange;
        }

        /// <summary>
        /// Serial number of the device.
        /// </summary>
        public String Serial
        {
            get { return _serial; }
        }

        /// <summary>
        /// 0-based channel index.
        /// </summary>
        public UInt16 ChannelIndex
        {
            get { return _channelIndex; }
        }

        /// <summary>
        /// Channel identification string.
        /// </summary>
        public String ChannelIdentifier
        {
            get { return _channelIdentifier; }
        }

        /// <summary>
        /// Wavelength range of channel .
        /// </summary>
        public String WavelengthRange
        {
            get { return _wavelengthRange; }
        }

        /// <summary>
        /// Returns true if paramater object is of type Source and not null and has the same values for its Serial, ChannelIndex and ChannelIdentifier as this, false otherwise.
        /// </summary>
        /// <param name="obj">The object to compare with.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The type test also rejects boxed values of other types before the unboxing cast.
            if (obj == null || !(obj is Source))
            {
                return false;
            }

            return Equals((Source)obj);
        }

        /// <summary>
        /// Returns true if <see cref="Serial"/>, <see cref="ChannelIndex"/> and <see cref="ChannelIdentifier"/> of both this instance and the provided parameter are the same, false otherwise.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(Source other)
        {
            // Equality compares serial, channel index and channel identifier only; two sources
            // differing just in wavelength range count as equal and collide as dictionary keys.
            return string.Equals(_serial, other._serial) && _channelIndex == other._channelIndex && _channelIdentifier == other._channelIdentifier;
        }

        /// <summary>
        /// Returns true if the serials and channel indices of both instances equal.
        /// </summary>
        /// <param name="value1">A <see cref="Source"/>.</param>
        /// <param name="value2">A <see cref="Source"/>.</param>
        /// <returns></returns>
        public static bool operator ==(Source value1, Source value2)
        {
            // Delegates to Equals, so the operators follow the same three-field rule as the
            // dictionary key.
            return value1.Equals(value2);
        }

        /// <summary>
        /// Return true if the serials and/or channel indices of both instances do not equal.
        /// </summary>
        /// <param name="value1">A <see cref="Source"/>.</param>
        /// <param name="value2">A <see cref="Source"/>.</param>
        /// <returns></returns>
        public static bool operator !=(Source value1, Source value2)
        {
            return !value1.Equals(value2);
        }

        /// <summary>
        /// Returns a string representing this instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Without a channel identifier the text is the serial alone, otherwise
            // "serial:identifier".
            if (string.IsNullOrEmpty(ChannelIdentifier))
            {
                return string.Format("{0}", _serial);
            }

            return string.Format("{0}:{1}", _serial, ChannelIdentifier);
        }

        /// <summary>
        /// Returns a hashcode for this instance that is only channel based, meaning that a spectrometer's different channel will have different hashcodes.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Only the channel index feeds the hash, so equal sources always hash alike; sources
            // on different devices with the same index share a bucket but still compare unequal.
            return _channelIndex;
        }

        /// <summary>
        /// A source counts as empty only when both the channel identifier and the serial are null
        /// or empty; the channel index is ignored.
        /// </summary>
        public static bool IsEmptySource(Source src)
        {
            return string.IsNullOrEmpty(src.ChannelIdentifier) && string.IsNullOrEmpty(src.Serial);
        }
    }
}
