namespace Thorlabs.SpectraData.Exchange
{
    /// <summary>
    /// Categories of sources of exceptions
    /// </summary>
    public enum CodeSpectrometerException : ushort
    {
        /// <summary>Generic common error</summary>
        Common = 0,

        /// <summary>Internal SpectraData library event.</summary>
        SpectraData = 1 << 8,

        /// <summary>One of internal firmware subsystems of the instrument raised an exception</summary>
        CodedAperture = 1 << 9,

        /// <summary>DeviceManger raised an error</summary>
        DeviceManager = 1 << 10,

        /// <summary>Instrument business logic error</summary>
        SpectrometerModel = 1 << 11,

        /// <summary>Client software generated error</summary>
        ClientApp = 1 << 12,

        /// <summary>Communication failure</summary>
        RemoteCall = 1 << 13,

        /// <summary>Full 4 kB space is reserved for Thorlabs internal usage</summary>
        Reserved = 1 << 14,

        /// <summary>Customer space</summary>
        ThirdParty = 1 << 15,

        /// <summary>Client software was given an argument it cannot use</summary>
        kInvalidArgument = ClientApp + 1,

        /// <summary>The master USB interface of the instrument does not answer</summary>
        NoCommunicationWithMasterUSBInterface = RemoteCall + 1,

        /// <summary>Unspecified error (same as Common)</summary>
        Default = Common,

        /// <summary>A value cannot be written or computed from the given data</summary>
        Write_value_error = SpectraData + 1,

        /// <summary>A spectrometer API call was given data it cannot process</summary>
        SpectrometerApiException = SpectrometerModel + 1
    }
}
