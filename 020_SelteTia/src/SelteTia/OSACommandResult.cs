namespace SelteTia
{
    /// <summary>
    /// Result of a command sent to an instrument; the values are the FTSFlag numbers.
    /// </summary>
    public enum OSACommandResult
    {
        Success = FTSFlag.SUCCESS,
        NotImplemented = FTSFlag.NotImplemented,
        Timeout = FTSFlag.Timeout,
        CommunicationNotOpened = FTSFlag.CommunicationNotOpened,
        SpectrometerNotFound = FTSFlag.SpectrometerNotFound,
        ParameterError = FTSFlag.ParameterError,
        NoData = FTSFlag.NoData,
    }
}
