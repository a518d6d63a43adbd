// Replacement of the native FTS library (FTSLib), which is not part of this source tree: the
// instrument memory that the calibration tools read and write through their communicators
// (parameters, tables, channel properties, power calibration tables of a channel) and the list
// of its channels. Only a real instrument has this memory and none is reachable through this
// replacement: a simulated instrument answers NotImplemented, no instrument SpectrometerNotFound.
internal static unsafe partial class Module1
{
    /// <summary>
    /// Writes the indices of the instrument's channels to channelIndices (at most its length) and
    /// returns how many it wrote; 0 without an instrument.
    /// </summary>
    public static int FTS_EnumerateChannels(ushort specIdx, ushort[] channelIndices)
    {
        int count = System.Math.Min(ChannelCount(specIdx), channelIndices.Length);
        for (int ch = 0; ch < count; ch++)
        {
            channelIndices[ch] = (ushort)ch;
        }
        return count;
    }

    public static int FTS_GetInstrumentParameter_Unsigned_std(short specIdx, ushort parameterIndex, ref ushort value) { return NoHardware((ushort)specIdx); }
    public static int FTS_GetInstrumentParameter_Signed_std(short specIdx, ushort parameterIndex, ref short value) { return NoHardware((ushort)specIdx); }
    public static int FTS_ReadTable_std(short specIdx, ushort tableIndex, ushort[] table, ref ushort length) { return NoHardware((ushort)specIdx); }
    public static int FTS_WriteTable_std(short specIdx, ushort tableIndex, ushort[] table, ushort length) { return NoHardware((ushort)specIdx); }
    public static int FTS_ReadChannelProperty_std(ushort specIdx, ushort ch, ushort propertyIndex, bool isSigned, ref int value) { return NoHardware(specIdx); }
    public static int FTS_ReadPowerCalibrationTable_std(ushort specIdx, ushort ch, bool attenuated, float[] wavelengths, float[] coefficients, ref ushort length) { return NoHardware(specIdx); }
    public static int FTS_WritePowerCalibrationTable_std(ushort specIdx, ushort ch, bool attenuated, float[] wavelengths, float[] coefficients, ushort length) { return NoHardware(specIdx); }
}
