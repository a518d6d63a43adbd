using System;

namespace OSACalibrationTool
{
    class OSA20X_InternalDateTimeFormat
    {
        /// <summary>
        /// Converts the .NET DateTime to the internal format used by the OSA20X
        /// The internal format is 5-4-7
        /// that is 5 bits for the day, 4 bits for the month and 7 bits for the year
        /// The 7 bits for the year define the number of years since 2010.
        /// </summary>
        public static ushort ToOSA20XInternalDateTimeFormat(DateTime dotNetTime)
        {
            // Each field is masked into its own bits, so a year before 2010 or after 2137 wraps
            // into 0 to 127 rather than spilling into the month. For example, 15 March 2021 gives
            // 15 | (3 << 5) | (11 << 9) = 15 + 96 + 5632 = 5743.
            return (UInt16)(
                (UInt16)(((UInt16)(0)) | (dotNetTime.Day & 0x001F)) |
                ((UInt16)((dotNetTime.Month << 5) & 0x01E0)) |
                ((UInt16)(((dotNetTime.Year - 2010) << 9) & 0xFE00))
                );
        }

        /// <summary>
        /// Converts the internal fomrat of the OSA20X to a .NET DateTime
        /// The internal format is 5-4-7
        /// that is 5 bits for the day, 4 bits for the month and 7 bits for the year
        /// The 7 bits for the year define the number of years since 2010.
        /// </summary>
        public static DateTime FromOSA20XInternalDateTimeFormat(ushort dateValue)
        {
            int day = dateValue & 0x001F;
            int month = (dateValue >> 5) & 0x000F;
            int year = (dateValue >> 9) & 0x007F;

            // Out-of-range fields are clamped rather than rejected, so a corrupt stored value
            // still yields a usable date. A month of 0 or 13 to 15 becomes January.
            if (month > 12 || month == 0)
                month = 1;

            // Year values from 101 to 127 fall back to 2010, so decoding never returns a date
            // after 2110.
            if (year > 100)
                year = 0;

            int daysInMonth = DateTime.DaysInMonth(2010 + year, month);
            // An overlong day becomes the second-to-last day of the month, not the last. A day of
            // 0 is not clamped here and is caught below.
            if (day > daysInMonth)
                day = daysInMonth - 1;

            // The clamps above do not cover a day of 0, so construction can still fail. Any such
            // failure maps to 1 January 2010.
            try
            {
                return new DateTime(2010 + year, month, day);
            }
            catch (ArgumentOutOfRangeException)
            {
                // cannot deal with it so return the earliest
                // possible DateTime
                return new DateTime(2010, 1, 1);
            }

        }
    }
}
