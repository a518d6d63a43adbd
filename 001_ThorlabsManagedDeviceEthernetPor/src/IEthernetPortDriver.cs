/*
 * Defines the per-device driver contract: a mode set through SetOperationMode, then text and
 * binary request calls with millisecond timeouts and cancellation, plain writes, and an event
 * carrying received text.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;
using Thorlabs.ManagedDevice.Trace;

namespace Thorlabs.ManagedDevice.EthernetPortDriver;

public interface IEthernetPortDriver : IManagedDevice, IDisposable {
    string VendorIdCommand { get; }
    SupportedMode Mode { get; }
    int PortTcp { get; }

    /// <summary>
    /// The factory calls this right after construction, passing the line splitter and vendor id
    /// command for the mode.
    /// </summary>
    SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand);

    Task<string>
        RequestDesiredLineAsync(string                  command,
                                string                   pattern,
                                int                     timeout_ms,
                                CancellationToken cancellationToken);

    Task<string>
        RequestLineAsync(string        command,
                         int           timeout_ms,
                         CancellationToken cancellationToken);

    /// <summary>
    /// Binary replies come back as a ulong paired with the received bytes, read according to the
    /// given message format.
    /// </summary>
    Task<KeyValuePair<ulong, byte[]>>
        RequestBinaryAsync(string        command,
                           int           timeout_ms,
                           CancellationToken cancellationToken,
                           SupportedMessageType    format);
    Task<KeyValuePair<ulong, byte[]>>
        RequestBinaryWithPayloadAsync(string        command,
                                      byte[] payload,
                                      int           timeout_ms,
                                      CancellationToken cancellationToken,
                                      SupportedMessageType    format);
    /// <summary>
    /// Write methods report only success as a bool and return no reply.
    /// </summary>
    Task<bool>
        WriteLineAsync(string        command,
                       CancellationToken cancellationToken);

    Task<bool>
        WriteBytesAsync(byte[]        commandBytes,
                       CancellationToken cancellationToken);

    event EventHandler<string> TextReceived;
}
