/*
 * Callback signature carrying an identifier, config version, sample tag, elapsed milliseconds and
 * status.
 */
namespace SelteTia
{
    public delegate void ContinuousProcessingCallback(
        ushort identifier,
        ushort configVersion,
        uint sampleTag,
        uint elapsed_millis,
        ushort status);
}
