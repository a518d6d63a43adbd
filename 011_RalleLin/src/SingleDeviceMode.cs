namespace RalleLin
{
    /// <summary>
    /// Represents a possible mode of a device, e.g. measurement mode.
    /// </summary>
    /// <remarks>
    /// To make this struct useful in an enumeration, its value property is public.
    /// </remarks>
    public struct SingleDeviceMode
    {
        /// <summary>
        /// Identifier for an unknown mode.
        /// </summary>
        public const int UnknownMode = 99;

        /// <summary>
        /// Fields are public so modes can be built as constants and enumerated; nothing checks them
        /// after construction.
        /// </summary>
        public DiscreteSelectableDeviceMode type;
        public int value;
        public string name;
        public string shortName;

        /// <summary>
        /// Constructor to create singleton constants for modes.
        /// </summary>
        /// <param name="modeType">The type of this mode.</param>
        /// <param name="name">The name of this mode.</param>
        /// <param name="value">The mode's value as defined by the native part.</param>
        public SingleDeviceMode(DiscreteSelectableDeviceMode modeType, string name, int value)
        {
            this.type = modeType;
            this.name = name;
            this.value = value;
            // An empty short name is set rather than null, so ToShortString returns "" for modes
            // built with this constructor.
            shortName = "";
        }

        /// <summary>
        /// This constructor is suitable to create modes an option has available.
        /// </summary>
        /// <param name="modeType">The type of this mode.</param>
        /// <param name="name">The name of the mode.</param>
        /// <param name="value">The mode's value as defined by the native part.</param>
        /// <param name="shortName">The short name of this mode ID. You can request the mode using this name.</param>
        public SingleDeviceMode(DiscreteSelectableDeviceMode modeType, string name, int value, string shortName)
        {
            this.type = modeType;
            this.name = name;
            this.value = value;
            this.shortName = shortName;
        }

        /// <summary>
        /// Implicit conversion to an int value to facilitate the use of SingleDeviceMode inside of switch blocks.
        /// </summary>
        /// <param name="mode">The mode to convert to an integer value.</param>
        /// <returns>The integer value of this device mode.</returns>
        public static implicit operator int(SingleDeviceMode mode)
        {
            // Only the value is used, so two modes of different types with the same value convert
            // to the same int.
            return mode.value;
        }

        /// <summary>
        /// Converts this device mode into a human readable string.
        /// </summary>
        /// <returns>The name of the device mode, if possible. Otherwise the result of base.ToString().</returns>
        public override string ToString()
        {
            if (name != null)
            {
                return name;
            }

            // Name is null only for a default struct, where the base struct's type name is
            // returned.
            return base.ToString();
        }

        /// <summary>
        /// Converts this device mode into a human readable, short string description (if possible).
        /// </summary>
        /// <returns>The short name of the device mode, if possible. This string is not necessarily unique among other devices. Otherwise the result of base.ToString().</returns>
        public string ToShortString()
        {
            // Only a null short name falls back; an empty one is returned as is.
            if (this.shortName != null)
            {
                return this.shortName;
            }

            return base.ToString();
        }
    }
}
