/*
 * Wraps an integer resolution code (0 to 3, low to high, with -1 for unknown) in a struct that
 * converts to and from names. There are two label sets: ToString() gives long names, and
 * ToShortString() gives short ones. The string constructor lowercases its input and matches only
 * the long names from ListAll, so "high resolution" gives 3 while "Hi Res" gives -1. The int
 * constructor stores any number unchanged, and codes outside 0 to 3 print as "Unknown" in both
 * label sets.
 */
using System;

namespace SelteTia
{
    public struct RedstoneResolutionMode
    {
        private int m_mode;
        /// <summary>
        /// default(RedstoneResolutionMode) holds 0 and reads as Low Resolution, not unknown.
        /// </summary>
        public const int REDSTONE_RESOLUTION_LOW = 0;
        public const int REDSTONE_RESOLUTION_MEDIUM_LOW = 1;
        public const int REDSTONE_RESOLUTION_MEDIUM_HIGH = 2;
        public const int REDSTONE_RESOLUTION_HIGH = 3;
        public const int REDSTONE_RESOLUTION_UNKNOWN = -1;
        public RedstoneResolutionMode(string modeName)
        {
            // A null name throws NullReferenceException at ToLower().
            string lowerModeName = modeName.ToLower();
            RedstoneResolutionMode[] modes = ListAll();
            for (int index = 0; index < modes.Length; index++)
            {
                RedstoneResolutionMode mode = modes[index];
                if (mode.ToString().ToLower().Equals(lowerModeName))
                {
                    m_mode = mode.m_mode;
                    return;
                }
            }
            m_mode = -1;
        }

        public RedstoneResolutionMode(int number)
        {
            m_mode = number;
        }

        /// <summary>
        /// These are ordinary methods, not C# operators. == and != are not defined for this struct,
        /// so compare with these methods or through the explicit int cast.
        /// </summary>
        public bool op_Equality(int other)
        {
            return m_mode == other;
        }

        public bool op_Equality(RedstoneResolutionMode other)
        {
            return m_mode == other.m_mode;
        }

        public bool op_Inequality(int other)
        {
            return m_mode != other;
        }

        public bool op_Inequality(RedstoneResolutionMode other)
        {
            return m_mode != other.m_mode;
        }

        public static explicit operator int(RedstoneResolutionMode u)
        {
            return u.m_mode;
        }

        public override string ToString()
        {
            switch (m_mode)
            {
                case 0x0:
                    return "Low Resolution";
                case 0x1:
                    return "Medium Low Resolution";
                case 0x2:
                    return "Medium High Resolution";
                case 0x3:
                    return "High Resolution";
                default:
                    break;
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns the shorter string.
        /// e.g. "Hi Res" for High Resolution.
        /// This is useful for small UI elements.
        /// </summary>
        /// <returns>A short <see cref="System.String"/> that represents this instance.</returns>
        public string ToShortString()
        {
            // Unknown codes, including -1, fall through to "Unknown", the same fallback that
            // ToString() uses.
            switch (m_mode)
            {
                case 0x0:
                    return "Lo Res";
                case 0x1:
                    return "MedLo Res";
                case 0x2:
                    return "MedHi Res";
                case 0x3:
                    return "Hi Res";
                default:
                    break;
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns an array containing all of the available modes.
        /// </summary>
        /// <returns>RedstoneResolutionMode[]</returns>
        public static RedstoneResolutionMode[] ListAll()
        {
            // Returns a new array on every call, ordered low to high so that each index equals its
            // code; the string constructor walks it in this order.
            RedstoneResolutionMode[] modes = new RedstoneResolutionMode[4];
            RedstoneResolutionMode redstoneResolutionLow;
            redstoneResolutionLow.m_mode = REDSTONE_RESOLUTION_LOW;
            modes[0] = redstoneResolutionLow;

            RedstoneResolutionMode redstoneResolutionMediumLow;
            redstoneResolutionMediumLow.m_mode = REDSTONE_RESOLUTION_MEDIUM_LOW;
            modes[1] = redstoneResolutionMediumLow;
            RedstoneResolutionMode redstoneResolutionMediumHigh;
            redstoneResolutionMediumHigh.m_mode = REDSTONE_RESOLUTION_MEDIUM_HIGH;
            modes[2] = redstoneResolutionMediumHigh;
            RedstoneResolutionMode mode;

            mode.m_mode = REDSTONE_RESOLUTION_HIGH;
            modes[3] = mode;
            return modes;
        }
    }
}
