/*
 * Fifteen sensitivity modes, each named by two levels: High, Medium or Low first, then one of five
 * sub-levels.
 */
namespace RalleLin.Devices.OSA30X
{
    /// <summary>
    /// Sensitivit modes supported by OSA 305 200 and OSA 307 200
    /// </summary>
    public enum OSA30XSensitivityModeValue
    {
        /// <summary>
        /// Each value equals the first level's index times five plus the sub-level's index. For
        /// example, MediumLow is 1 × 5 + 3 = 8.
        /// </summary>
        HighVeryHigh = 0,
        HighHigh = 1,
        HighMedium = 2,
        HighLow = 3,
        HighVeryLow = 4,
        MediumVeryHigh = 5,
        MediumHigh = 6,
        MediumMedium = 7,
        MediumLow = 8,
        MediumVeryLow = 9,
        LowVeryHigh = 10,
        LowHigh = 11,
        LowMedium = 12,
        LowLow = 13,
        LowVeryLow = 14
    }
}
