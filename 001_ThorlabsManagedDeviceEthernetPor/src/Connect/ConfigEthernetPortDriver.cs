/*
 * Holds the connection state of one Ethernet port device and reads its vendor ID. The device ID is
 * fixed at construction, and the other flags and timestamps are plain settable properties.
 * ExtractVendorIdAsync queries the device in a way that depends on Mode, then stores the reply in
 * VendorId. In Shutter mode it also stores a time sync value.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Connect;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Connect
{
	internal class ConfigEthernetPortDriver : IConfigEthernetPortDriver, IDeviceConnectionConfig
	{
		#region Properties
		public string VendorId { get; private set; } = string.Empty;

		/// <summary>
		/// Set by ExtractVendorIdAsync in Shutter mode to the UTC time of the reply paired with the
		/// device's TimeStamp text. It holds "0" until then.
		/// </summary>
		internal KeyValuePair<DateTime, string> TimerSync_microsec { get; private set; } = new KeyValuePair<DateTime, string>(DateTime.Now, "0");

		private bool _open = false;
		private readonly string _deviceId;

		public bool IsOpen
		{
			get
			{
				return _open;
			}
			set
			{
				if (value != _open)
				{
					_open = value;
				}
			}
		}

		public string DeviceId
		{
			get
			{
				return _deviceId;
			}
		}

		public bool IsAttached { get; set; }

		public bool IsDisconnected { get; set; }

		public bool IsVirtual { get; set; }

		public bool IsMock { get; set; }

		public string DeviceType { get; set; } = "IEthernetPortDriver";

		public DateTime OfflineTimestamp { get; set; } = DateTime.UtcNow;

		public DateTime HandshakingTimestamp { get; set; } = DateTime.MinValue;

		public SupportedMode Mode { get; internal set; }
		#endregion

		#region Construcor
		public ConfigEthernetPortDriver(string deviceId, bool isAttached, SupportedMode mode)
		{
			// A null or empty ID throws, so DeviceId is never empty after construction.
			if (string.IsNullOrEmpty(deviceId))
			{
				throw new ArgumentException("Cannot create device with empty Device ID", nameof(deviceId));
			}
			_deviceId = deviceId;
			IsAttached = isAttached;
			Mode = mode;
		}
		#endregion

		/// <summary>
		/// Returns true only when a non-empty vendor ID was read and stored. A null device, an
		/// empty or unmatched reply, a connection type other than "2", or any exception gives false
		/// and leaves VendorId unchanged.
		/// </summary>
		internal async Task<bool> ExtractVendorIdAsync(IEthernetPortDriver device, CancellationToken cancellationToken)
		{
			if (device == null)
			{
				return false;
			}
			try
			{
				var result = string.Empty;

				if (Mode == SupportedMode.Shutter)
				{
					var vendorIdTimeStampedStr = await device.RequestDesiredLineAsync(device.VendorIdCommand, "</SERIAL>", 1000, cancellationToken);

					if (!string.IsNullOrEmpty(vendorIdTimeStampedStr))
					{
						// Example: "<SERIAL TimeStamp='12345'>ABC</SERIAL>" yields "12345" as the
						// time sync text and "ABC" as the vendor ID.
						var regexTimeSync = @"<SERIAL TimeStamp='(\d+)'>(.*?)</SERIAL>";
						var matchTimeSync = System.Text.RegularExpressions.Regex.Match(vendorIdTimeStampedStr, regexTimeSync);

						if (matchTimeSync.Success)
						{
							TimerSync_microsec = new KeyValuePair<DateTime, string>(DateTime.UtcNow, matchTimeSync.Groups[1].Value);
							result = matchTimeSync.Groups[2].Value;
						}
					}
				}
				else
				{
					// check connection type
					// the jeti needs a couple of milliseconds for responding to a connection type request. It is expecting 2=Ethernet
					// otherwise the requestline might timeout
					var conn = await device.RequestLineAsync("*CONTR:CONNTYPE?", 1000, cancellationToken);
					// Any other reply stops here, before the vendor ID is requested.
					if (conn != "2")
					{
						return false;
					}

					if (Mode == SupportedMode.Jeti)
					{
						//jeti ties the sync trigger output to the ledseperator in newer firmwares, thus ledOff turns that off, we need it on.
						await device.WriteLineAsync("*PARA:TRIG 0", cancellationToken);
					}

					result = await device.RequestLineAsync(device.VendorIdCommand, 1000, cancellationToken);
				}

				if (string.IsNullOrEmpty(result))
				{
					return false;
				}
				VendorId = result;

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
