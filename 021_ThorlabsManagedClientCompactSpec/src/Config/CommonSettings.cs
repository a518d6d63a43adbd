/*
 * Holds the shared Ethernet connection settings and an ordered list of spectrometer identifiers,
 * and gives each registered identifier a stable index into that list. RegisterDevice looks up or
 * appends under a lock, Clone copies both parts so the copy can diverge, and Equals compares both
 * by value, with list order counting. Validate returns an empty list, so GenerateConfiguration
 * accepts any instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public sealed class CommonSettings : IValidatableObject, ICloneable, IEquatable<CommonSettings>
    {
        #region Fields (2) 

        private ConnectSettings _ethernet;

        private List<string> _spectrometers;

        #endregion Fields 

        #region Properties (2) 

        public ConnectSettings EthernetSettings
        {
            get => _ethernet;
            set => _ethernet = value;
        }

        public List<string> Spectrometers
        {
            get => _spectrometers;
            set => _spectrometers = value;
        }

        #endregion Properties 
        /// <summary>
        /// Guards the spectrometer list during registration and while SetTo replaces the list on a
        /// clone; the Spectrometers getter and setter take no lock.
        /// </summary>
        private readonly object _lockDevices = new object();

        #region Constructors (1) 

        public CommonSettings() { }

        #endregion Constructors 

        #region Methods (1)

        /// <summary>
        /// Returns the index of device in the list, reusing the slot of an equal entry or appending
        /// at the end; null or empty input returns -1 and changes nothing. Example: with ["A","B"],
        /// registering "B" returns 1, and registering "C" returns 2 and gives ["A","B","C"].
        /// </summary>
        public int RegisterDevice(string device)
        {
            var result = -1;
            if (device == null)
            {
                return result;
            }

            if (string.IsNullOrEmpty(device))
            {
                return result;
            }
            
            lock (_lockDevices)
            {
                // A null or empty list is replaced by a new one, so the first registration always
                // returns index 0.
                if (_spectrometers != null && _spectrometers.Count > 0)
                {
                    for (var i = 0; i < _spectrometers.Count; i++)
                    {
                        var ser = _spectrometers[i];
                        // Null or empty entries are skipped, and the match uses ordinal string
                        // equality, so "a" and "A" get separate indices.
                        if (ser != null && !string.IsNullOrEmpty(ser) && device.Equals(ser))
                        {
                            _spectrometers[i] = device;
                            return i;
                        }
                    }
                }
                else
                {
                    _spectrometers = new List<string>();
                }

                result = _spectrometers.Count;
                _spectrometers.Add(device);
            }

            return result;
        }

        #endregion Methods 
        #region ICloneable

        public object Clone()
        {
            var clone = new CommonSettings();
            SetTo(clone);
            return clone;
        }

        private void SetTo(CommonSettings target)
        {
            if (target == null)
            {
                return;
            }

            // The Ethernet settings and the spectrometer list are copied, so registering a device
            // on a clone leaves the original unchanged.
            target._ethernet = _ethernet == null ? null : _ethernet.Clone() as ConnectSettings;
            lock (target._lockDevices)
            {
                target._spectrometers = _spectrometers == null ? null : new List<string>(_spectrometers);
            }
        }

        #endregion
        #region Equality

        /// <summary>
        /// Equal only when both Ethernet settings are null or equal and both lists are null or hold
        /// the same strings in the same order; ["A","B"] and ["B","A"] are not equal.
        /// </summary>
        public bool Equals(CommonSettings other)
        {
            if (other == null)
            {
                return false;
            }

            var result = true;
            if (_ethernet == null)
            {
                result &= (other._ethernet == null);
            }
            else
            {
                result &= _ethernet.Equals(other._ethernet);
            }

            if (_spectrometers == null)
            {
                result &= (other._spectrometers == null);
            }
            else
            {
                result &= other._spectrometers != null && _spectrometers.SequenceEqual(other._spectrometers);
            }

            return result;
        }

        #endregion
        #region Implementation of IValidatableObject

        /// <summary>
        /// Reports no results, so validation of this type always succeeds.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            return new List<ValidationResult>();
        }

        #endregion Implementation of IValidatableObject
    }
}
