/*
 * Keeps a running minimum hold of spectra streamed from one device channel. The channel is
 * identified by serial number, channel index, channel identifier and wavelength range. The
 * inherited Minimum comparison does the arithmetic. This class supplies the device identity, the
 * text forms and an UpdateFromDeviceHelper that checks parameters and decides which incoming
 * spectra count. Data arrives through RealTimeMathSettings.UpdatedSpectrum rather than through an
 * input operation. For that reason DoMath always takes the array path, and the operation reports
 * no trace dependency and needs no argument.
 */
using SelteTia;
using RalleLin.Data;
using RalleLin.Plugins;

namespace RalleLin.TraceMath
{
    public sealed class MinimumFromDevice : Minimum, IOperationWithDataFromDevice
    {
        /// <summary>
        /// Device identity. The parameterless constructor sets the strings to empty and the index
        /// to zero.
        /// </summary>
        private string _serialNumber;
        private ushort _channelIndex;
        private string _channelIdentifier;
        private string _wavelengthRange;

        /// <summary>
        /// Bound to this instance in every constructor; CheckParameters and DoMathWithArrayInput
        /// both delegate to it.
        /// </summary>
        private UpdateFromDeviceHelper helper;

        public MinimumFromDevice() : base()
        {
            _serialNumber = string.Empty;
            _channelIndex = 0;
            _channelIdentifier = string.Empty;
            _wavelengthRange = string.Empty;
            helper = new UpdateFromDeviceHelper(this);
        }

        public MinimumFromDevice(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
        {
            // The identifier is first stripped of its wavelength part and then passed through the
            // general cleaner before it is stored.
            channelIdentifier = TraceMathHelper.CleanChannelIdentifierFromWavelength(channelIdentifier, wavelengthRange);
            channelIdentifier = TraceMathHelper.CleanChannelIdentifier(channelIdentifier);
            _serialNumber = serial;
            _channelIndex = channelIndex;
            _channelIdentifier = channelIdentifier;
            _wavelengthRange = wavelengthRange;
            helper = new UpdateFromDeviceHelper(this);
        }

        /// <summary>
        /// Here the channel index is resolved through the device manager instead of being passed
        /// in. VerifyDevice gets _channelIdentifier by reference and may rewrite it. With no device
        /// manager the index is 0.
        /// </summary>
        public MinimumFromDevice(string serial, string channelIdentifier, string wavelengthRange, IDeviceManagerWithPlugins deviceManager, DisplayView displayView)
        {
            channelIdentifier = TraceMathHelper.CleanChannelIdentifier(channelIdentifier);
            _serialNumber = serial;
            _channelIdentifier = channelIdentifier;
            _wavelengthRange = wavelengthRange;
            helper = new UpdateFromDeviceHelper(this);
            _channelIndex = (deviceManager == null) ? (ushort)0 : deviceManager.VerifyDevice(displayView, serial, ref _channelIdentifier);
        }

        /// <summary>
        /// Three cases: with no serial the text is generic; with a serial but no identifier only
        /// the device is named; with both, device and channel are named. For example, serial X and
        /// identifier A give "the Minimum hold of Input data from Device X A".
        /// </summary>
        public override string FullDescription()
        {
            if (string.IsNullOrEmpty(Serial))
                return "Minimum hold";
            else if (string.IsNullOrEmpty(ChannelIdentifier))
                return "the Minimum hold of Input data from Device " + Serial;
            return "the Minimum hold of Input data from Device " + Serial + " " + ChannelIdentifier;
        }

        /// <summary>
        /// Same three cases as FullDescription in short form, e.g. Name(X:A) when both serial and
        /// identifier are set.
        /// </summary>
        public override string CompactDescription()
        {
            if (string.IsNullOrEmpty(Serial))
                return Name;
            else if (string.IsNullOrEmpty(ChannelIdentifier))
                return Name + "(" + Serial + ")";
            return Name + "(" + Serial + ":" + ChannelIdentifier + ")";
        }

        #region IOperationWithDataFromDevice Members

        /// <summary>
        /// Gets the serial number of the device from which this operation receives data.
        /// </summary>
        public string Serial
        {
            get
            {
                return _serialNumber;
            }
        }

        /// <summary>
        /// Gets the channel index of the device from which this operation receives data.
        /// </summary>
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

        /// <summary>
        /// Returns true unconditionally, matching the device-fed data path.
        /// </summary>
        public override bool IsDirectlyUpdated()
        {
            return true;
        }

        public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
        {
            // An unset serial on either side matches every update. Otherwise both the serial and
            // the channel index must equal this operation's, e.g. the same serial on channel 1
            // does not match an operation bound to channel 0.
            if (string.IsNullOrEmpty(Serial) || string.IsNullOrEmpty(serial))
                return true;
            return Serial.Equals(serial) && ChannelIndex == channelIndex;
        }

        #endregion

        #region ITraceMathOperation Members

        public override bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region IOperation Members

        /// <inheritdoc />
        public override bool DependsOn(uint traceIndex)
        {
            return false;
        }

        public override bool NeedsArgument()
        {
            return false;
        }

        #endregion

        #region IParsableString Members

        /// <summary>
        /// Yields Name, Name(serial) or Name(serial:identifier). Unlike the description methods, a
        /// serial made only of whitespace also counts as no serial here.
        /// </summary>
        public override string ParsableString()
        {
            if (string.IsNullOrWhiteSpace(Serial))
                return Name;
            else if (string.IsNullOrEmpty(ChannelIdentifier))
                return string.Format("{0:S}({1:S})", Name, Serial);
            return string.Format("{0:S}({1:S}:{2})", Name, Serial, ChannelIdentifier);
        }

        #endregion

        protected override void CheckParameters()
        {
            // Validation of the output and the settings is left entirely to the shared helper.
            helper.CheckParameters(operationOutput, Settings);
        }

        protected override void DoMath()
        {
            /// call DoMathWithArrayInput since there is no scalar or function as input for RealTime Operations
            DoMathWithArrayInput();
        }

        protected override void DoMathWithArrayInput()
        {
            // Settings must be a RealTimeMathSettings. For any other type the as-cast gives null,
            // and settings.UpdatedSpectrum is still read.
            RealTimeMathSettings settings = Settings as RealTimeMathSettings;

            // The output settings are refreshed on every call, even when the helper then rejects
            // the spectrum.
            operationOutput.Settings = Settings;

            // Only a spectrum the helper accepts is folded into the hold through the inherited
            // DoMath.
            if (helper.ShouldUpdate(settings.UpdatedSpectrum))
                DoMath(settings.UpdatedSpectrum);
        }
    }
}
