namespace FTSCalibrationAssistant
{
    /// <summary>
    /// Indices of the detector (channel) properties of the instrument that the assistant writes.
    /// </summary>
    public enum TLOSA_DetectorProperties
    {
        /// <summary>Optical density of the attenuation filter, in thousandths.</summary>
        UnsignedChannelProperty_DetectorOpticalDensity = 14
    }
}
