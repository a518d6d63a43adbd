using System;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;
using Thorlabs.ManagedDevice.JetiBoardDriver.Connect;

namespace Thorlabs.ManagedDevice.JetiBoardDriver.Connect
{
    /// <summary>
    /// Class to get configurations from connected devics.
    /// </summary>
    class ConfigJetiBoardDriver : IConfigJetiBoardDriver
    {
        /// <summary>
        /// Checked to be non-empty in the constructor and never changed afterwards.
        /// </summary>
        private readonly string _deviceId;
        private readonly bool _viaEthernet;
        private readonly string _hwPort;

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        public string DeviceId => _deviceId;

        /// <summary>
        /// Gets or sets if the device is attached.
        /// </summary>
        public bool IsAttached { get; set; }

        /// <summary>
        /// Gets or sets if the device is correctly open.
        /// </summary>
        public bool IsOpen { get; set; }

        /// <summary>
        /// Gets or sets if the device is disconnected.
        /// </summary>
        public bool IsDisconnected { get; set; }

        /// <summary>
        /// Gets or sets if the device is a virtual one.
        /// </summary>
        public bool IsVirtual { get; set; }

        /// <summary>
        /// Gets or sets if the device is a mock one.
        /// </summary>
        public bool IsMock { get; set; }

        /// <summary>
        /// Gets the vendor of the instrument
        /// </summary>
        public string VendorId { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the if the device is using ethernet.
        /// </summary>
        public bool ViaEthernet => _viaEthernet;

        /// <summary>
        /// Gets connection string information.
        /// </summary>
        public string HardwarePortName => _hwPort;

        /// <summary>
        /// Gets the firmware version if known, otherwise empty string.
        /// </summary>
        public string FirmwareVersion { get; private set; } = string.Empty;

        /// <summary>
        /// Fixed at construction; only code inside the assembly can read it.
        /// </summary>
        internal SupportedMode Mode { get; private set; }

        /// <summary>
        /// Gets or sets the device type.
        /// </summary>
        public string DeviceType { get; set; } = "IJetiBoardDriver";

        /// <summary>
        /// Gets or sets the timestamp the device went offline.
        /// </summary>
        public DateTime OfflineTimestamp { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// The current timestamp if already previously handshaked, otherwise <see cref="DateTime.MinValue"/>
        /// </summary>
        public DateTime HandshakingTimestamp { get; set; } = DateTime.MinValue;

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="deviceId">The device Id.</param>
        /// <param name="isAttached">Device is physically connrected at least once.</param>
        /// <param name="mode">Supported model type.</param>
        /// <param name="viaEthernet">Device is addressed via Ethernet or USB.</param>
        /// <param name="hwPort">Device is connected via Serial port.</param>
        public ConfigJetiBoardDriver(string deviceId, bool isAttached, SupportedMode mode, bool viaEthernet, string hwPort)
        {
            // Unlike the mock, this throws ArgumentException naming the parameter.
            if (string.IsNullOrEmpty(deviceId))
            {
                throw new ArgumentException("Cannot create device with empty Device ID", nameof(deviceId));
            }
            // A null port becomes an empty string, so HardwarePortName is never null.
            if (string.IsNullOrEmpty(hwPort))
            {
                hwPort = string.Empty;
            }

            _deviceId = deviceId;
            IsAttached = isAttached;
            _viaEthernet = viaEthernet;
            _hwPort = hwPort;
            Mode = mode;
        }

        /// <summary>
        /// Gets asynchronously the firmware version, if it's offline with property <see cref="IJetiBoardDriver.FirmwareVersion"/> otherwise query it directly to the device.
        /// </summary>
        /// <param name="device">The IJetiBoardDriver interface of the device.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<bool> ExtractFirmwareVersionAsync(IJetiBoardDriver device, CancellationToken cancellationToken)
        {
            // A null device returns false instead of throwing and leaves FirmwareVersion
            // unchanged.
            if (device == null)
            {
                return false;
            }
            try
            {
                // A version the driver already holds is used first, which avoids a round trip to
                // the device.
                string fw = device.FirmwareVersion;
                if (string.IsNullOrEmpty(fw))
                {   // No past communication has been made...we need to access instrument's properties
                    // Only queried when the driver has no version, for example before the first
                    // exchange with the device.
                    fw = await device.GetGeneralInformationAsync(GeneralCommand.VERS, cancellationToken);
                }
                // An empty answer counts as a failure, so FirmwareVersion is only ever replaced by
                // a non-empty value.
                if (string.IsNullOrEmpty(fw) == false)
                {
                    FirmwareVersion = fw;
                    return true;
                }
            }
            catch (Exception)
            {
                // nothing to do...FirmwareVersion keeps its previous value.
            }
            return false;
        }

        /// <summary>
        /// Gets asynchronously the vendor Id.
        /// </summary>
        /// <param name="device">The instrument's interface.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task<bool> ExtractVendorIdAsync(IJetiBoardDriver device, CancellationToken cancellationToken)
        {
            // A null device returns false and leaves VendorId unchanged.
            if (device == null)
            {
                return false;
            }
            try
            {
                // Model and serial are read one after the other; if either read throws, the catch
                // returns false and VendorId stays as it was.
                var modelId = await device.GetParameterAsStringAsync(cancellationToken, ParameterCommand.SPNUM);
                var serNum = await device.GetParameterAsStringAsync(cancellationToken, ParameterCommand.DEVNUM);
                // Both parts must be non-empty, otherwise the identity would come out incomplete,
                // such as "X-".
                if (modelId == null || string.IsNullOrEmpty(modelId) || string.IsNullOrEmpty(serNum))
                {
                    return false;
                }
                // Models that do not start with this prefix are not accepted, and VendorId is left
                // as it was.
                if (!modelId.StartsWith("cct"))
                {
                    return false;
                }
                // Upper-cased with the invariant culture and joined with a dash, for example
                // "cct1" and "ab12" give "CCT1-AB12".
                VendorId = $"{modelId?.ToUpper(System.Globalization.CultureInfo.InvariantCulture)}-{serNum?.ToUpper(System.Globalization.CultureInfo.InvariantCulture)}";
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
