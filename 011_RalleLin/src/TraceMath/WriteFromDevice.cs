/*
 * Update option that replaces its output with the next spectrum acquired in real-time mode,
 * optionally limited to one instrument serial and channel. The constructors fix serial and channel
 * in different ways: explicitly, by looking up a connected device, or through the device manager.
 * DoMath then asks the helper whether the spectrum carried by the real-time settings matches; if
 * so, it clones the spectrum into a new output or copies it into the existing one. Descriptions
 * and direct-update answers are built from the same serial and channel.
 */
namespace RalleLin.TraceMath
{
    using Data;
    using Devices;
    using Plugins;
    using System.Xml.Linq;

    public sealed class WriteFromDevice : SpecialUpdateOption, IOperationWithDataFromDevice
    {
        private string _serial;
        private ushort _channelIndex;
        /// <summary>
        /// Created in each constructor with this object as owner; it reads Serial, ChannelIndex and
        /// Name back through the interface.
        /// </summary>
        private UpdateFromDeviceHelper _helper;
        private string _channelIdentifier;
        private string _wavelengthRange;

        /// <summary>
        /// With an empty serial, the helper accepts a spectrum from any instrument.
        /// </summary>
        public WriteFromDevice()
        {
            _serial = string.Empty;
            _channelIndex = 0;
            _channelIdentifier = string.Empty;
            _wavelengthRange = string.Empty;
            _helper = new UpdateFromDeviceHelper(this);
        }

        public WriteFromDevice(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
        {
            _serial = serial;
            _channelIndex = channelIndex;
            _helper = new UpdateFromDeviceHelper(this);
            _channelIdentifier = channelIdentifier;
            _wavelengthRange = wavelengthRange;
        }

        public WriteFromDevice(string serial)
        {
            _serial = serial;
            _helper = new UpdateFromDeviceHelper(this);
            _wavelengthRange = "";

            OSADeviceInterfaceFactory factory = new OSADeviceInterfaceFactory();
            const ushort MAX_NUMBER_OF_CHANNELS = 6;
            var systemSettings = new SystemSettings();
            uint maxIndex = (uint)systemSettings.MaxNumberOfSpectrometers();
            // Scans device interfaces from 0 up to the maximum spectrometer count inclusive, and
            // stops at the first device whose serial matches.
            for (uint index = 0;  index <= maxIndex; ++index)
            {              
                var device = factory.GetDeviceInterface(index);
                if (serial.Equals(device.InstrumentDescription.GetSerial()))
                {
                    var instrumentSeries = device.GetInstrumentSeries();
                    // The CALL_ME series gets the "Stitched" channel with index
                    // MAX_NUMBER_OF_CHANNELS, and OSA120 gets an empty identifier and channel 0;
                    // other series leave the channel fields at their defaults. If no device
                    // matches, the constructor throws.
                    if (instrumentSeries == SelteTia.InstrumentSeries.CALL_ME)
                    {
                        _channelIdentifier = "Stitched";
                        _channelIndex = MAX_NUMBER_OF_CHANNELS;
                    }
                    else if (instrumentSeries == SelteTia.InstrumentSeries.OSA120)
                    {
                        _channelIdentifier = string.Empty;
                        _channelIndex = 0; 
                    }
                    return;
                }
            }
            throw new System.ArgumentException(string.Format("Device with serial {0} is not connected.", serial));
        }

        public WriteFromDevice(string serial, string channelIdentifier, IDeviceManagerWithPlugins deviceManager, DisplayView displayView)
        {
            // The identifier is cleaned before it is stored. The device manager may rewrite it
            // through the ref parameter while returning the channel index; without a manager the
            // index is 0.
            channelIdentifier = TraceMathHelper.CleanChannelIdentifier(channelIdentifier);
            _serial = serial;
            _channelIdentifier = channelIdentifier;
            _wavelengthRange = string.Empty;
            _helper = new UpdateFromDeviceHelper(this);
            _channelIndex = deviceManager != null ? deviceManager.VerifyDevice(displayView, serial, ref _channelIdentifier) : (ushort)0;
        }

        public string Serial
        {
            get
            {
                return _serial;
            }
        }

        public ushort ChannelIndex
        {
            get
            {
                return _channelIndex;
            }
        }

        public string ChannelIdentifier
        {
            get
            {
                return _channelIdentifier;
            }
        }

        public string WavelengthRange
        {
            get
            {
                return _wavelengthRange;
            }
        }

        public override string Name
        {
            get
            {
                return "Write";
            }
        }

        public override bool IsDirectlyUpdated()
        {
            return IsDirectlyUpdated(_serial, _channelIndex);
        }

        public override bool IsDirectlyUpdated(string serialNumber, ushort channelIndex)
        {
            // An empty serial on either side counts as a match, so an unfiltered option or an
            // unspecified query reports direct updating; otherwise both serial and channel must
            // match.
            if (string.IsNullOrEmpty(Serial) || string.IsNullOrEmpty(serialNumber))
                return true;
            else
                return Serial.Equals(serialNumber) && channelIndex == ChannelIndex;
        }

        protected override void CheckParameters()
        {
            // Only the settings are checked, because the data comes from the settings rather than
            // from an argument.
            _helper.CheckParameters(Settings);
        }

        protected override void DoMath()
        {
            // The cast relies on CheckParameters having rejected every other settings type;
            // without that check rtSettings would be null here.
            RealTimeMathSettings rtSettings = Settings as RealTimeMathSettings;

            // The output receives the settings even when no new spectrum is taken.
            if (operationOutput != null)
            {
                operationOutput.Settings = rtSettings;
            }

            if (_helper.ShouldUpdate(rtSettings.UpdatedSpectrum))
            {
                // The first accepted spectrum is cloned into a new output argument; later ones are
                // copied into that same argument.
                if (operationOutput == null)
                {
                    operationOutput = new TraceArgument(rtSettings.UpdatedSpectrum.Clone());
                }
                else
                {
                    CopyDataToOutput(rtSettings.UpdatedSpectrum);
                }
            }            
        }

        private string GetStringFromDisplayView(DisplayView view)
        {
            switch (view)
            {
                case DisplayView.Interferogram:
                    return "Interferogram";                    
                case DisplayView.RawInterferogram:
                    return "Raw Interferogram";
                    
                case DisplayView.Spectrum:
                    return "Spectrum";
                case DisplayView.RawSpectrum:
                    return "Raw Spectrum";
                case DisplayView.OscilloscopeSampling:
                    return "Oscilloscope Sampling";
                // Views not listed fall back to the interferogram wording.
                default:                
                    return "Interferogram";                    
            }
        }

        public override string FullDescription()
        {
            // Without settings, the description assumes the spectrum view.
            string traceType = GetStringFromDisplayView(DisplayView.Spectrum);
            if (Settings != null)
                traceType = GetStringFromDisplayView(Settings.View);

            if (string.IsNullOrEmpty(_serial))            
                return "updated with the Next Acquired " + traceType;
            else if (string.IsNullOrEmpty(ChannelIdentifier))
                return "updated with the Next Acquired " + traceType + " from the Instrument " + _serial;
            else
                return "updated with the Next Acquired " + traceType + " from the Instrument " + _serial + " " + _channelIdentifier;
        }

        public override string CompactDescription()
        {
            if (string.IsNullOrEmpty(_serial))
                return Name;
            else if (string.IsNullOrEmpty(_channelIdentifier))
                return Name + "(" + _serial + ")";
            else
                return Name + "(" + _serial + ":" + _channelIdentifier + ")";
        }
        
        public override XElement Configuration
        {
            set
            {
                // The serial is reset before parsing, so a configuration without a Serial element
                // clears any earlier filter. A missing ChannelIndex keeps the current index, while
                // an unparsable one sets it to 0, as TryParse does on failure. The channel
                // identifier and wavelength range are left untouched.
                _serial = string.Empty;
                if (value != null)
                {
                    XElement serialElement = value.Element("Serial");
                    if (serialElement != null)
                    {
                        _serial = serialElement.Value;
                    }

                    XElement channelIndexElement = value.Element("ChannelIndex");
                    if (channelIndexElement != null)
                    {
                        ushort.TryParse(channelIndexElement.Value, out _channelIndex);
                    }                   
                }
            }
        }
    }
}
