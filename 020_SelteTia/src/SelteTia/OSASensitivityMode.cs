/*
 * Wraps an integer sensitivity code in a struct that converts to and from display names. Lookup by
 * name lowercases the input and compares it against the lowercased ToString() of each ListAll
 * entry, falling back to -1 when nothing matches. The int constructor keeps any number as given,
 * and ToString() prints "Unknown" for any code outside 0 to 3.
 */
using System;

namespace SelteTia
{
    public struct OSASensitivityMode
    {
        private int m_mode;
        /// <summary>
        /// Codes do not follow sensitivity order: low is 1 and medium-low is 0. So
        /// default(OSASensitivityMode) reads as Medium Low Sensitivity.
        /// </summary>
        public const int OSA_SENSITIVITY_LOW = 1;
        public const int OSA_SENSITIVITY_MEDIUM_LOW = 0;
        public const int OSA_SENSITIVITY_MEDIUM_HIGH = 2;
        public const int OSA_SENSITIVITY_HIGH = 3;
        public const int OSA_SENSITIVITY_UNKNOWN = -1;
        public OSASensitivityMode(string modeName)
        {
            // Example: "HIGH SENSITIVITY" lowercases to match mode 3. "Unknown" matches no listed
            // mode and gives -1. A null name throws NullReferenceException at ToLower().
            string lowerModeName = modeName.ToLower();
            OSASensitivityMode[] modes = ListAll();
            for (int index = 0; index < modes.Length; index++)
            {
                OSASensitivityMode mode = modes[index];
                if (mode.ToString().ToLower().Equals(lowerModeName))
                {
                    m_mode = mode.m_mode;
                    return;
                }
            }
            m_mode = -1;
        }

        public OSASensitivityMode(int number)
        {
            m_mode = number;
        }

        /// <summary>
        /// These are ordinary methods, not operator overloads; == is not defined for this struct,
        /// so call these methods or cast to int.
        /// </summary>
        public bool op_Equality(int other)
        {
            return m_mode == other;
        }

        public bool op_Equality(OSASensitivityMode other)
        {
            return m_mode == other.m_mode;
        }

        public bool op_Inequality(int other)
        {
            return m_mode != other;
        }

        public bool op_Inequality(OSASensitivityMode other)
        {
            return m_mode != other.m_mode;
        }

        public static explicit operator int(OSASensitivityMode u)
        {
            return u.m_mode;
        }

        public override string ToString()
        {
            switch (m_mode)
            {
                case 0x0:
                    return "Medium Low Sensitivity";
                case 0x1:
                    return "Low Sensitivity";
                case 0x2:
                    return "Medium High Sensitivity";
                case 0x3:
                    return "High Sensitivity";
                default:
                    break;
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns an array containing all of the available modes.
        /// </summary>
        /// <returns>OSASensitivityMode[]</returns>
        public static OSASensitivityMode[] ListAll()
        {
            // Listed in sensitivity order from low to high, which gives codes 1, 0, 2, 3 rather
            // than numeric order.
            OSASensitivityMode[] modes = new OSASensitivityMode[4];
            OSASensitivityMode SensitivityLow;
            SensitivityLow.m_mode = OSA_SENSITIVITY_LOW;
            modes[0] = SensitivityLow;

            OSASensitivityMode SensitivityMediumLow;
            SensitivityMediumLow.m_mode = OSA_SENSITIVITY_MEDIUM_LOW;
            modes[1] = SensitivityMediumLow;

            OSASensitivityMode SensitivityMediumHigh;
            SensitivityMediumHigh.m_mode = OSA_SENSITIVITY_MEDIUM_HIGH;
            modes[2] = SensitivityMediumHigh;
            OSASensitivityMode SensitivityHigh;

            SensitivityHigh.m_mode = OSA_SENSITIVITY_HIGH;
            modes[3] = SensitivityHigh;
            return modes;
        }
    }
}
