namespace SelteTia
{
    /// <summary>
    /// Which status word an acquisition callback carries.
    /// </summary>
    public enum CallbackMessageStatusType
    {
        FTSStatus = 0,
        InstrumentStatus = 1,
        StageStatus = 2,
        DetectorStatus = 3,
    }
}
