/*
 * Holds the connection settings and state flags for one compact spectrograph: its device ID, its
 * hardware port, its attach, open and disconnect flags, and two timestamps.
 * ExtractFirmwareVersionAsync fills VendorId from the device that is passed in.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Connect
{
	internal class ConfigCompactSpectrographDriver : ICompactSpectrographConnectionConfig
	{
		private readonly string _deviceId;
		public string VendorId { get; private set; } = String.Empty;
		public string DeviceType { get; set; } = nameof(ICompactSpectrographDriver);
		public DateTime OfflineTimestamp { get; set; } = DateTime.UtcNow;
		public DateTime HandshakingTimestamp { get; set; } = DateTime.MinValue;
		private readonly string _hwPort;

		internal SupportedMode Mode { get; private set; }

		public string DeviceId => _deviceId;

		public bool IsAttached { get; set; }

		public bool IsOpen { get; set; }

		public bool IsDisconnected { get; set; }

		public bool IsVirtual { get; set; }

		public bool IsMock { get; set; }

		public string HardwareAddress => _hwPort;

		public ConfigCompactSpectrographDriver(string deviceId, bool isAttached, string hwPort)
		{
			// A null or empty device ID throws ArgumentException before any field is set.
			if (string.IsNullOrEmpty(deviceId)) throw new ArgumentException("Cannot create device with empty Device ID", nameof(deviceId));
			// A null port becomes String.Empty, so HardwareAddress never returns null.
			if ((hwPort == null) || string.IsNullOrEmpty(hwPort))
			{
				hwPort = String.Empty;
			}
			
			_deviceId = deviceId;
			IsAttached = isAttached;
			_hwPort = hwPort;
		}

		public async Task<Boolean> ExtractFirmwareVersionAsync(ICompactSpectrographDriver device, CancellationToken cancellationToken)
		{
			if (device == null) return false;
			try
			{
				await Task.Delay(0/*ms*/);
				// VendorId is built from the device's text plus its HardwareStarted time, written
				// in round-trip "O" format.
				VendorId = $"{device?.ToString() ?? string.Empty} powered up at " +
				           $"{device.HardwareStarted.ToString("O")}";
				return !string.IsNullOrEmpty(VendorId);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
