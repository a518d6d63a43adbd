/*
 * Holds the connection state of one serial device and fetches its vendor identification. The
 * constructor requires a non-empty ID. ExtractVendorIdAsync is the only method here that sets
 * VendorId and TimerSync_microsec, and it returns false on any failure or empty reply. Shutter
 * mode parses a tagged SERIAL reply, while other modes take a plain line, with Jeti sending a
 * fixed write first.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Connect;

namespace Thorlabs.ManagedDevice.SerialPortDriver.Connect
{
    internal class ConfigSerialPortDriver : IConfigSerialPortDriver
    {
        private bool _open = false;

        private readonly string _deviceId;

        public bool IsOpen { get => _open; set { if (value != _open) { _open = value; } } }

        public string DeviceId { get => _deviceId; }

        public bool IsAttached { get; set; }

        /// <summary>
        /// Indicates whether communication with the device is disabled
        /// </summary>
        public bool IsDisconnected { get; set; }

        /// <summary>
        /// Indicates whether device is virtual
        /// </summary>
        public bool IsVirtual { get; set; }

        /// <summary>
        /// Indicates whether device is mock
        /// </summary>
        public bool IsMock { get; set; }

        public SupportedMode Mode { get; internal set; }

        /// <summary>
        /// Value is the verified flag. It stays false until an instance lookup replaces the pair,
        /// so an unverified device reads as false.
        /// </summary>
        public KeyValuePair<string, bool> InstanceId { get; internal set; } = new KeyValuePair<string, bool>(string.Empty, false);

        public string VendorId { get; private set; } = string.Empty;

        /// <summary>
        /// Key is the time the stamp was captured and Value is the device's timestamp text, which
        /// is "0" until a Shutter reply is parsed.
        /// </summary>
        internal KeyValuePair<DateTime, string> TimerSync_microsec { get; private set; } = new KeyValuePair<DateTime, string>(DateTime.Now, "0");

        public string DeviceType { get; set; } = "ISerialPortDriver";

        /// <summary>
        /// Offline starts at now and handshaking at MinValue, so HandshakingTimestamp &gt;
        /// OfflineTimestamp is false at first and the device counts as offline until a handshake
        /// time is copied in.
        /// </summary>
        public DateTime OfflineTimestamp { get; set; } = DateTime.UtcNow;

        public DateTime HandshakingTimestamp { get; set; } = DateTime.MinValue;

        public ConfigSerialPortDriver(string deviceId, bool isAttached, SupportedMode mode)
        {
            // Null is rejected here as well as empty, because IsNullOrEmpty covers both.
            if (string.IsNullOrEmpty(deviceId)) { throw new ArgumentException("Cannot create device with empty Device ID", nameof(deviceId)); }

            _deviceId = deviceId;
            IsAttached = isAttached;
            Mode = mode;
        }

        /// <summary>
        /// <para>Executes a special command 'vendor identification' to get unique detail 
        /// from the device that uniquely identifies device</para>
        /// <paramref name="device"/><para> - Device to be asked about its vendor ID</para>
        /// <paramref name="cancellationToken"/><para> - Cancellation Token</para>
        /// </summary>
        internal async Task<bool> ExtractVendorIdAsync(ISerialPortDriver device,
            CancellationToken cancellationToken)
        {
            if (device == null) { return false; }

            try
            {
                string vendorId = string.Empty;

                if (Mode == SupportedMode.Shutter)
                {
                    // The closing tag is passed as the text the wanted reply line must carry, with
                    // a timeout argument of 1000.
                    string response = await device.RequestDesiredLineAsync(
                        device.VendorIdCommand, "</SERIAL>", 1000, cancellationToken);

                    if (!string.IsNullOrEmpty(response))
                    {
                        // ex: '<SERIAL TimeStamp='12465757558768'>210316030867</SERIAL>'
                        string pattern = @"<SERIAL TimeStamp='(\d+)'>(.*?)</SERIAL>";
                        // For example, "<SERIAL TimeStamp='12465757558768'>210316030867</SERIAL>"
                        // gives group 1 "12465757558768" as the timer stamp and group 2
                        // "210316030867" as the vendor ID. The lazy .*? stops at the first closing
                        // tag.
                        Match serial_match = Regex.Match(response, pattern);

                        if (serial_match.Success)
                        {
                            TimerSync_microsec = new KeyValuePair<DateTime, string>(DateTime.UtcNow,
                                serial_match.Groups[1].Value);
                            vendorId = serial_match.Groups[2].Value; 
                        }
                    }
                }
                else
                {
                    if(Mode == SupportedMode.Jeti)
                    {
                        await device.WriteLineAsync("*PARA:TRIG 0", cancellationToken);
                    }

                    vendorId = await device.RequestLineAsync(device.VendorIdCommand, 1000,
                        cancellationToken);
                }

                // An empty or unmatched reply leaves any earlier VendorId unchanged and reports
                // failure.
                if (string.IsNullOrEmpty(vendorId)) { return false; }

                VendorId = vendorId;
                return true;
            }
            catch (Exception)
            {
                // Timeouts, cancellation and write errors all end here as false rather than
                // propagating.
                return false;
            }
        }
    }
}
