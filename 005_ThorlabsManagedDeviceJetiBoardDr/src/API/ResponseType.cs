/*
 * Reply payload kinds, 0 to 14; ResponseFirmware parses FloatValue text into a number and uses
 * Date or Time to pick where a timestamp goes.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum ResponseType {
        NotImplemented = 0,
        NoOutput = 1,
        SingleLine = 2,
        MultiLine = 3,
        BinaryWord = 4,
        BinaryInt = 5,
        BinaryFloat = 6,
        ArrayWavelengthPixel = 7,
        ArrayWavelengthOnly = 8,
        Date = 9,
        Time = 10,
        BinaryFile = 11,
        BinaryChunkFile = 12,
        BinaryConfirmation = 13,
        FloatValue = 14
    }
}
