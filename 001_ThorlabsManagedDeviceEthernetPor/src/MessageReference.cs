/*
 * Gives binary message formats fixed numeric codes and holds shared line terminators and control
 * bytes.
 */
namespace Thorlabs.ManagedDevice.EthernetPortDriver;

public enum SupportedMessageType {
    Unknown = 0,

    Skip = 1,

    FormatA = 10,

    FormatAtime = 11,

    FormatB = 20,

    FormatC = 30,

    MMemFile = 40,

    ByteConfirmation = 50,

    Textual = 60
} //enum SupportedMessageType

public static class MessageReference {
    public const char LineSplitterRaman = '\n';
    public const char LineSplitterJeti = '\r';

    /// <summary>
    /// 0x06 and 0x15 are the ASCII ACK and NAK codes.
    /// </summary>
    public const byte ConfirmationSuccess = 0x06;
    public const byte AcquisitionFinished = 0x07;
    public const byte ConfirmationReject = 0x15;
}
