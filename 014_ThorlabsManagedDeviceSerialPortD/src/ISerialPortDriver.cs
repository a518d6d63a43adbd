/*
 * Declares the contract shared by every serial port driver, along with the constants and message
 * formats its callers use. A driver is configured through SetOperationMode, which the factory
 * calls with a line-split character and a vendor-id command. It then serves text requests, binary
 * requests with a chosen SupportedMessageType, and raw writes. It raises TextReceived for incoming
 * text.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Thorlabs.ManagedDevice.SerialPortDriver.Connect;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
    public interface ISerialPortDriver : IManagedDevice, IDisposable
    {
        string VendorIdCommand { get; }
        SupportedMode Mode { get; }
        /// <summary>
        /// The lineSplit character passed here is the one the factory takes from MessageReference,
        /// or '\n' for Shutter.
        /// </summary>
        SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand);
        /// <summary>
        /// Requests all text lines until requested pattern is matched
        /// </summary>
        /// <param name="command"></param>
        /// <param name="pattern"></param>
        /// <param name="timeout_ms"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> RequestDesiredLineAsync(string command, string pattern, int timeout_ms, CancellationToken cancellationToken);

        /// <summary>
        /// Requests only one text line
        /// </summary>
        /// <param name="command"></param>
        /// <param name="timeout_ms"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> RequestLineAsync(string command, int timeout_ms, CancellationToken cancellationToken);

        /// <summary>
        /// The result pairs a UInt64 with the received bytes, and format selects how the reply is
        /// handled.
        /// </summary>
        Task<KeyValuePair<UInt64, byte[]>> RequestBinaryAsync(string command, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format);
        Task<KeyValuePair<UInt64, byte[]>> RequestBinaryWithPayloadAsync(string command, byte[] payload, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format);
        /// <summary>
        /// Returns a bool result rather than throwing, according to this signature.
        /// </summary>
        Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken);

        Task<bool> WriteBytesAsync(byte[] commandBytes, CancellationToken cancellationToken);


        event EventHandler<string> TextReceived;
    }


    /// <summary>
    /// These line splitters are passed to drivers by FactorySerialPortDriver.SwitchOperationMode.
    /// </summary>
    public static class MessageReference
    {
        public const Char LineSplitterRaman = '\n';
        public const Char LineSplitterJeti = '\r';
        public const Byte ConfirmationSuccess = 0x6;
        public const Byte AcquisitionFinished = 0x7;
        public const Byte ConfirmationReject = 0x15;
    }


    /// <summary>
    /// The members have explicit, spaced numeric values, so casts to or from int stay stable if
    /// members are added between them.
    /// </summary>
    public enum SupportedMessageType
    {
        Unknown = 0,
        Skip = 1,
        FormatA = 10,
        FormatAtime = 11,
        FormatB = 20,
        FormatC = 30,
        MMemFile = 40,
        ByteConfirmation = 50,
        Textual = 60,
    }
}
