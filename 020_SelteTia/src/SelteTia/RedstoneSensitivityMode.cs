/*
 * Wraps a sparse integer sensitivity code (2 low, 7 medium, 12 high, 14 high special, -1 unknown)
 * in a struct that converts to and from names. Both 12 and 14 print as "High Sensitivity". Because
 * the string constructor takes the first case-insensitive match in ListAll, and ListAll puts 14
 * first, that name always yields 14. So new RedstoneSensitivityMode(12).ToString() does not turn
 * back into 12. The int constructor stores any number unchanged.
 */
using System;

namespace SelteTia
{
    public struct RedstoneSensitivityMode
    {
        private int m_mode;
        /// <summary>
        /// default(RedstoneSensitivityMode) holds 0. It prints "Unknown Sensitivity" but is not
        /// equal to REDSTONE_SENSITIVITY_UNKNOWN (-1) under op_Equality.
        /// </summary>
        public const int REDSTONE_SENSITIVITY_LOW = 2;
        public const int REDSTONE_SENSITIVITY_MEDIUM = 7;
        public const int REDSTONE_SENSITIVITY_HIGH = 12;
        public const int REDSTONE_SENSITIVITY_HIGH_SPECIAL = 14;
        public const int REDSTONE_SENSITIVITY_UNKNOWN = -1;

        public RedstoneSensitivityMode(string modeName)
        {
            // "Unknown Sensitivity" matches no listed mode and gives -1. A null name throws
            // NullReferenceException here.
            string lowerModeName = modeName.ToLower();
            RedstoneSensitivityMode[] modes = ListAll();
            for (int index = 0; index < modes.Length; index++)
            {
                RedstoneSensitivityMode mode = modes[index];
                if (mode.ToString().ToLower().Equals(lowerModeName))
                {
                    m_mode = mode.m_mode;
                    return;
                }
            }
            m_mode = -1;
        }

        public RedstoneSensitivityMode(int number)
        {
            m_mode = number;
        }

        /// <summary>
        /// These are ordinary methods, not C# operator overloads; callers cannot use == on this
        /// struct and must call these methods or cast to int.
        /// </summary>
        public bool op_Equality(int other)
        {
            return m_mode == other;
        }

        public bool op_Equality(RedstoneSensitivityMode other)
        {
            return m_mode == other.m_mode;
        }

        public bool op_Inequality(int other)
        {
            return m_mode != other;
        }

        public bool op_Inequality(RedstoneSensitivityMode other)
        {
            return m_mode != other.m_mode;
        }

        public static explicit operator int(RedstoneSensitivityMode u)
        {
            return u.m_mode;
        }

        public override string ToString()
        {
            switch (m_mode)
            {
                case 0x2:
                    return "Low Sensitivity";
                case 0x7:
                    return "Medium Sensitivity";
                case 0xC:
                    return "High Sensitivity";
                // 14 shares 12's label, so the text cannot tell the two apart; compare codes when
                // the difference matters.
                case 0xe:
                    return "High Sensitivity";
                default:
                    break;
            }
            return "Unknown Sensitivity";
        }

        /// <summary>
        /// Returns the shorter string.
        /// e.g. "Hi Sens" for High Sensitivity.
        /// This is useful for small UI elements.
        /// </summary>
        /// <returns>A short <see cref="System.String"/> that represents this instance.</returns>
        public string ToShortString()
        {
            switch (m_mode)
            {
                case 0x2:
                    return "Lo Sens";
                case 0x7:
                    return "Med Sens";
                case 0xC:
                    return "Hi Sens";
                case 0xe:
                    return "Hi Sens";
                default:
                    break;
            }
            // Codes other than 2, 7, 12 and 14, including -1 and 0, all print this fallback.
            return "Unknown Sens";
        }

        /// <summary>
        /// Returns an array containing all of the available modes.
        /// </summary>
        /// <returns>RedstoneSensitivityMode[]</returns>
        public static RedstoneSensitivityMode[] ListAll()
        {
            // The order is 14, 12, 7, 2. The string constructor relies on 14 coming before 12 to
            // resolve "High Sensitivity".
            RedstoneSensitivityMode[] modes = new RedstoneSensitivityMode[4];
            RedstoneSensitivityMode redstoneSensitivityHighSpecial;
            redstoneSensitivityHighSpecial.m_mode = REDSTONE_SENSITIVITY_HIGH_SPECIAL;
            modes[0] = redstoneSensitivityHighSpecial;
            RedstoneSensitivityMode redstoneSensitivityHigh;
            redstoneSensitivityHigh.m_mode = REDSTONE_SENSITIVITY_HIGH;
            modes[1] = redstoneSensitivityHigh;
            RedstoneSensitivityMode redstoneSensitivityMedium;
            redstoneSensitivityMedium.m_mode = REDSTONE_SENSITIVITY_MEDIUM;
            modes[2] = redstoneSensitivityMedium;
            RedstoneSensitivityMode mode;

            mode.m_mode = REDSTONE_SENSITIVITY_LOW;
            modes[3] = mode;
            return modes;
        }
    }
}
