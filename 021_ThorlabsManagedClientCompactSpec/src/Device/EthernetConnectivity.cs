/*
 * Manages the Ethernet discovery address list for one device id through a compact spectrometer
 * startup helper: it reads the list, registers addresses taken from typed entries and removes
 * single addresses. The open state is only a flag set by Activate, and the device always reports
 * itself offline and virtual. Disposal only marks the object as disposed and releases nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.ManagedClient.CompactSpectrograph.Config;
using Thorlabs.ManagedDevice.CompactSpectrographDriver.Workflow;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Device
{
    public class EthernetConnectivity : IDisposable
    {
        private readonly StartupHelperCompactSpectrometer _startupHelper;

        private readonly string _deviceId;

        public string DeviceId
        {
            get
            {
                return _deviceId;
            }
        }

        public string DeviceLabel
        {
            get;
            set;
        }

        public bool IsOpen
        {
            get;
            private set;
        }

        public bool IsOffline => true;

        public bool IsVirtual => true;

        public EthernetConnectivity(string deviceId,
                                    string label,
                                    StartupHelperCompactSpectrometer startupHelper)
        {
            // Any null argument throws ArgumentNullException, so all three values are set once
            // construction succeeds.
            this._deviceId      = deviceId ?? throw new ArgumentNullException(nameof(deviceId));
            this.DeviceLabel    = label ?? throw new ArgumentNullException(nameof(label));
            this._startupHelper = startupHelper ?? throw new ArgumentNullException(nameof(startupHelper));
        }

        public IEnumerable<string> GetListAddresses()
        {
            return this._startupHelper.EthernetDiscoveryIpAddresses;
        }

        public bool TransferListAddresses(IEnumerable<AddressIpData> list)
        {
            // A null or empty list returns false without calling the helper.
            if (list is null || false == list.Any())
            {
                return false;
            }

            var result = false;

            foreach (var item in list)
            {
                // Null entries, and entries whose Address is not a TypeMaskIp, are skipped.
                if (item?.Address is TypeMaskIp ip)
                {
                    // The non-short-circuit |= still runs every registration, and the result stays
                    // true once any call succeeds; for example, results false, true, false give
                    // true.
                    result |= this._startupHelper.RegisterEthernetIpAddress(ip.Address);
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the address out of the discovery list; false when it was not there.
        /// </summary>
        public bool RemoveAddress(string address)
        {
            return this._startupHelper.UnregisterEthernetIpAddress(address);
        }

        /// <summary>
        /// Only the flag changes; no connection is opened or closed here.
        /// </summary>
        public void Activate(bool onOff)
        {
            this.IsOpen = onOff;
        }

        #region IDispose

        bool disposedValue = false;
        protected virtual void Dispose(bool disposing)
        {
            if (false == this.disposedValue)
            {
                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
