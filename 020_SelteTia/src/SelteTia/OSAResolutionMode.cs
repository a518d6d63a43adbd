/*
 * Wraps an integer resolution code (0 low, 1 high, -1 unknown) in a struct that converts to and
 * from display names. The string constructor lowercases its input and compares it with the
 * lowercased ToString() of each mode from ListAll. So it accepts only "Low Resolution" or "High
 * Resolution", in any casing, and anything else gives -1. The int constructor stores any number
 * unchanged.
 */
using System;

namespace SelteTia
{
    public struct OSAResolutionMode
    {
        /// <summary>
        /// default(OSAResolutionMode) holds 0, which reads as Low Resolution rather than unknown.
        /// </summary>
        private int m_mode;
        public const int OSA_RESOLUTION_LOW = 0;
        public const int OSA_RESOLUTION_HIGH = 1;
        public const int OSA_RESOLUTION_UNKNOWN = -1;
        public OSAResolutionMode(string modeName)
        {
            // A null name throws NullReferenceException here.
            string lowerModeName = modeName.ToLower();
            OSAResolutionMode[] modes = ListAll();
            for (int index = 0; index < modes.Length; index++)
            {
                OSAResolutionMode mode = modes[index];
                if (mode.ToString().ToLower().Equals(lowerModeName))
                {
                    m_mode = mode.m_mode;
                    return;
                }
            }
            m_mode = -1;
        }

        public OSAResolutionMode(int number)
        {
            m_mode = number;
        }

        /// <summary>
        /// These are ordinary methods, not C# operator overloads. == and != are not defined for
        /// this struct, so callers compare through these methods or the explicit int cast.
        /// </summary>
        public bool op_Equality(int other)
        {
            return m_mode == other;
        }

        public bool op_Equality(OSAResolutionMode other)
        {
            return m_mode == other.m_mode;
        }

        public bool op_Inequality(int other)
        {
            return m_mode != other;
        }

        public bool op_Inequality(OSAResolutionMode other)
        {
            return m_mode != other.m_mode;
        }

        public static explicit operator int(OSAResolutionMode u)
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
                    return "High Resolution";
                default:
                    break;
            }
            return "Unknown";
        }

        /// <summary>
        /// Returns an array containing all of the available modes.
        /// </summary>
        /// <returns>OSAResolutionMode[]</returns>
        public static OSAResolutionMode[] ListAll()
        {
            // Returns a fresh array on each call, ordered low then high, so each index equals its
            // code.
            OSAResolutionMode[] modes = new OSAResolutionMode[2];
            OSAResolutionMode OSAResolutionLow;
            OSAResolutionLow.m_mode = OSA_RESOLUTION_LOW;
            modes[0] = OSAResolutionLow;
            OSAResolutionMode OSAResolutionHigh;

            OSAResolutionHigh.m_mode = OSA_RESOLUTION_HIGH;
            modes[1] = OSAResolutionHigh;
            return modes;
        }
    }
}
