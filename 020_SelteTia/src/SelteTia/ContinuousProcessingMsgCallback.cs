/*
 * Passes a message byte count and an sbyte pointer in place of the elapsed time.
 */
namespace SelteTia
{
    public unsafe delegate void ContinuousProcessingMsgCallback(
        ushort identifier,
        ushort configVersion,
        uint sampleTag,
        ushort status,
        uint messageBytes,
        sbyte* messages);
}
