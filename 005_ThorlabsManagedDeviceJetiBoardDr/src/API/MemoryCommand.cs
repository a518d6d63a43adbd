/*
 * Memory commands numbered 0 to 5; CAT is the default value.
 */
namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public enum MemoryCommand {
        CAT = 0,
        COPY = 1,
        DATA = 2,
        DEL = 3,
        MOVE = 4,
        CLEAR = 5
    }
}
