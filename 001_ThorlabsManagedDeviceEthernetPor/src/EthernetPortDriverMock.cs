/*
 * Implements the Ethernet driver interface without any network. Opening and closing only flip a
 * flag and raise Opened, text requests answer "OK" after a delay, and binary requests and writes
 * complete at once with empty or true results. The async open and close wrap the synchronous calls
 * by attaching a TaskCompletionSource handler to Opened first, so the event raised inside Open or
 * Close completes the awaited task. The device always reports itself offline.
 */
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;
using Thorlabs.ManagedDevice.Trace;


using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;


namespace Thorlabs.ManagedDevice.EthernetPortDriver
{
    public class EthernetPortDriverMock : IEthernetPortDriver
    {
        private bool _isOpen;




        private readonly string _deviceId;
        public string DeviceId => _deviceId;
        public string VendorId { get; set; } = string.Empty;

        public string VendorIdCommand => "GetMockedVendorId";
        public SupportedMode Mode => SupportedMode.Default;
        public int PortTcp => 0;

        public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;
        public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;


        public bool IsOpen => _isOpen;
        public bool IsOffline => true;

        /// <summary>
        /// A null or empty ID throws EthernetPortDriverException.
        /// </summary>
        public EthernetPortDriverMock(string deviceId)
        {
            if (String.IsNullOrEmpty(deviceId))
                throw new EthernetPortDriverException(null, "Cannot create device with empty Device ID");

            _deviceId = deviceId;
        }

        public bool IgnoreTimers { get; set; }

        internal event EventHandler<OpenCloseEventArgs>? Opened;

        /// <summary>
        /// Raises Opened synchronously with the new flag; args are ignored and the result is always
        /// true.
        /// </summary>
        public bool Open(string[] args)
        {
            _isOpen = true;
            Opened?.Invoke(this, new OpenCloseEventArgs() {Result = _isOpen});
            return _isOpen;
        }

        public async Task<bool> OpenAsync(string[] args)
        {
            string functionName = $"{ToString()}.{nameof(OpenAsync)}";

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            EventHandler<OpenCloseEventArgs> eventHandler = (o, e) =>
            {
                if (e.Error is not null)
                    tcs.TrySetException(e.Error);
                else if (e.Cancelled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(e.Result);
            };

            // The handler must be attached before Open, because Opened fires inside that call;
            // attaching afterwards would leave the task never completing.
            Opened += eventHandler;
            Open(args);

            bool result = await tcs.Task;

            // Removing the handler keeps later opens or closes from touching this already
            // completed TaskCompletionSource.
            Opened -= eventHandler;

            return result;
        }

        public bool Close()
        {
            _isOpen = false;
            Opened?.Invoke(this, new OpenCloseEventArgs() {Result = _isOpen});
            return _isOpen;
        }

        public async Task<bool> CloseAsync()
        {
            string functionName = $"{ToString()}.{nameof(CloseAsync)}";

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            EventHandler<OpenCloseEventArgs> eventHandler = (o, e) =>
            {
                if (e.Error is not null)
                    tcs.TrySetException(e.Error);
                else if (e.Cancelled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(e.Result);
            };

            // Close reports through the same Opened event, so the awaited result here is false.
            Opened += eventHandler;
            Close();

            bool result = await tcs.Task;

            Opened -= eventHandler;

            return result;
        }

        /// <summary>
        /// Echoes the requested mode back as the result without changing IsOffline.
        /// </summary>
        public Task<bool> ControlOnlineModeAsync(bool offlineMode)
        {
            return Task.FromResult(offlineMode);
        }

        /// <summary>
        /// Ignores all arguments and always reports Default.
        /// </summary>
        public SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand)
        {
            return SupportedMode.Default;
        }


        /// <summary>
        /// The pattern is ignored, so every request gets the plain "OK" reply.
        /// </summary>
        public Task<string> RequestDesiredLineAsync(string cmd, string pattern, int timeout_ms, CancellationToken cancellationToken)
        {
            return this.RequestLineAsync(cmd, timeout_ms, cancellationToken);
        }

        public async Task<string> RequestLineAsync(string command, int timeout_ms, CancellationToken cancellationToken)
        {
            var response = "OK";

            // Waits a quarter of the timeout rounded up, e.g. 1000 ms gives 250 ms and 1 ms gives
            // 1 ms. A cancelled token throws here, so TextReceived is not raised.
            await Task.Delay(TimeSpan.FromMilliseconds((int) Math.Ceiling(timeout_ms / 4M)), cancellationToken);
            TextReceived?.Invoke(this, response);

            return response;
        }

        /// <summary>
        /// Returns a default pair: key 0 and a null byte array.
        /// </summary>
        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryAsync(string command, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            KeyValuePair<ulong, byte[]> buffer = new KeyValuePair<ulong, byte[]>();
            await Task.Delay(0);
            return buffer;
        }

        public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryWithPayloadAsync(string command, byte[] payload, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
        {
            var data = await Task.FromResult(new KeyValuePair<ulong, byte[]>() );
            return data;
        }

        public async Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken)
        {
            return await Task.FromResult(true);
        }

        public async Task<bool> WriteBytesAsync(byte[] command, CancellationToken cancellationToken)
        {
            return await Task.FromResult(true);
        }

        public event EventHandler<string>? TextReceived;
        

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only explicit disposal closes the mock; any exception from Close is swallowed so
        /// disposal itself does not throw.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!bDisposing)
                return;

            try
            {
                using (new ManualResetEvent(false))
                {
                    this.Close();
                }
            }
            catch (Exception) { 
                /* ignored */ 
            }
        }
    }
}
