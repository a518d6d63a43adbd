/*
 * Five device-mode classes map oscilloscope acquisition time, oscilloscope sample rate,
 * oscilloscope trigger type, resolution mode and sensitivity mode onto matching read, set and
 * asynchronous-set calls of the device interface. Each passes the interface, the owning OSA and
 * the channel index to OSADeviceMode and fills in the same set of overrides, so a change to one
 * class usually belongs in all five. Values are read as int and narrowed to ushort before being
 * written.
 */
using SelteTia;

namespace RalleLin {
	namespace Devices {
		/// <summary>
		/// Defines the OSAOscilloscopeAcquisitionTime mode of an OSA30X OSA device.
		/// </summary>
		internal class OSAOscilloscopeAcquisitionTime : OSADeviceMode {
			public OSAOscilloscopeAcquisitionTime(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
				: base(deviceInterface, owner, channelIndex) {
				// The mode list is left empty; no SingleDeviceMode entries are added here.
				m_modes = new System.Collections.Generic.List<SingleDeviceMode>();
			}

			/// <summary>
			/// Reported as enabled unconditionally, without asking the device.
			/// </summary>
			public override bool Enabled => true;

			/// <summary>
			/// Not supported.
			/// </summary>
			override public int MaximumValue() {
				// Returns 0 because a maximum is not supported, so callers cannot use it as an
				// upper bound.
				return 0;
			}

			/// <summary>
			/// ModeName is the identifier string, while UserFriendlyModeName below is the readable
			/// label.
			/// </summary>
			protected override string ModeName => "OSAOscilloscopeAcquisitionTime";

			protected override string UserFriendlyModeName => "OSA Oscilloscope Acquisition Time";

			protected override int ReadCurrentValue() {
				return _deviceInterface.GetCurrentOscilloscopeAcquisitionTime();
			}

			protected override OperationResult SetCurrentValue(int newValue) {
				// The ushort cast keeps only the low 16 bits, with no range check before the
				// device call: for example, 70000 becomes 4464 and -1 becomes 65535.
				return _deviceInterface.SetOscilloscopeAcquisitionTime((ushort)newValue);
			}

			protected override OperationResult SetCurrentValueAsynchronously(int newValue) {
				// Uses the same ushort conversion as the synchronous setter; only the interface
				// call differs.
				return _deviceInterface.SetOscilloscopeAcquisitionTimeAsynchronously((ushort)newValue);
			}
		}

		/// <summary>
		/// Defines the OSAOscilloscopeSampleRate mode of an OSA30X OSA device.
		/// </summary>
		internal class OSAOscilloscopeSampleRate : OSADeviceMode {
			public OSAOscilloscopeSampleRate(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
				: base(deviceInterface, owner, channelIndex) {
				// Same empty mode list as the acquisition-time mode.
				m_modes = new System.Collections.Generic.List<SingleDeviceMode>();
			}

			public override bool Enabled => true;

			/// <summary>
			/// Not supported.
			/// </summary>
			override public int MaximumValue() {
				return 0;
			}

			protected override string ModeName => "OSAOscilloscopeSampleRate";

			protected override string UserFriendlyModeName => "OSA Oscilloscope Sample Rate";

			protected override int ReadCurrentValue() {
				// Reads the oscilloscope sample rate directly from the device on each call;
				// nothing is cached here.
				return _deviceInterface.GetCurrentOscilloscopeSampleRate();
			}

			protected override OperationResult SetCurrentValue(int newValue) {
				return _deviceInterface.SetOscilloscopeSampleRate((ushort)newValue);
			}

			protected override OperationResult SetCurrentValueAsynchronously(int newValue) {
				return _deviceInterface.SetOscilloscopeSampleRateAsynchronously((ushort)newValue);
			}
		}

		/// <summary>
		/// Defines the OSAOscilloscopeTriggerType mode of an OSA30X OSA device.
		/// </summary>
		internal class OSAOscilloscopeTriggerType : OSADeviceMode {
			public OSAOscilloscopeTriggerType(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
				: base(deviceInterface, owner, channelIndex) {
				// Same empty mode list and fixed overrides as the other oscilloscope modes.
				m_modes = new System.Collections.Generic.List<SingleDeviceMode>();
			}

			public override bool Enabled => true;

			/// <summary>
			/// Not supported.
			/// </summary>
			override public int MaximumValue() {
				return 0;
			}

			protected override string ModeName => "OSAOscilloscopeTriggerType";

			protected override string UserFriendlyModeName => "OSA Oscilloscope Trigger Type";

			protected override int ReadCurrentValue() {
				// Trigger type is passed through as a raw number; no named values are defined
				// here.
				return _deviceInterface.GetCurrentOscilloscopeTriggerType();
			}

			protected override OperationResult SetCurrentValue(int newValue) {
				return _deviceInterface.SetOscilloscopeTriggerType((ushort)newValue);
			}

			protected override OperationResult SetCurrentValueAsynchronously(int newValue) {
				return _deviceInterface.SetOscilloscopeTriggerTypeAsynchronously((ushort)newValue);
			}
		}

		/// <summary>
		/// Defines the ResolutionMode mode of an OSA30X OSA device.
		/// </summary>
		internal class OSAResolutionMode : OSADeviceMode {
			public OSAResolutionMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
				: base(deviceInterface, owner, channelIndex) {
				// Same empty mode list as the other modes.
				m_modes = new System.Collections.Generic.List<SingleDeviceMode>();
			}

			public override bool Enabled => true;

			/// <summary>
			/// Not supported.
			/// </summary>
			override public int MaximumValue() {
				return 0;
			}

			protected override string ModeName => "ResolutionMode";

			protected override string UserFriendlyModeName => "Resolution mode";

			protected override int ReadCurrentValue() {
				// OSA300Utility declares six resolution modes, but nothing here limits the value
				// that is read or written.
				return _deviceInterface.GetCurrentResolutionMode();
			}

			protected override OperationResult SetCurrentValue(int newValue) {
				return _deviceInterface.SetResolutionMode((ushort)newValue);
			}

			protected override OperationResult SetCurrentValueAsynchronously(int newValue) {
				return _deviceInterface.SetResolutionModeAsynchronously((ushort)newValue);
			}
		}

		/// <summary>
		/// Defines the SensitivityMode mode of an OSA30X OSA device.
		/// </summary>
		internal class OSASensitivityMode : OSADeviceMode {
			public OSASensitivityMode(IDeviceInterface deviceInterface, OSA owner, ushort channelIndex)
				: base(deviceInterface, owner, channelIndex) {
				// Same empty mode list as the other modes.
				m_modes = new System.Collections.Generic.List<SingleDeviceMode>();
			}

			public override bool Enabled => true;

			/// <summary>
			/// Not supported.
			/// </summary>
			override public int MaximumValue() {
				return 0;
			}

			protected override string ModeName => "SensitivityMode";

			protected override string UserFriendlyModeName => "Sensitivity mode";

			protected override int ReadCurrentValue() {
				// This value is the combined sensitivity index that OSA300Utility splits into
				// motor speed = value / 5 and sample rate = value % 5; for example, 13 gives motor
				// speed 2 and sample rate 3.
				return _deviceInterface.GetCurrentSensitivityMode();
			}

			protected override OperationResult SetCurrentValue(int newValue) {
				// A combined index can be built with OSA300Utility.GetSensitivityMode, which
				// computes motor speed * 5 + sample rate before the ushort cast.
				return _deviceInterface.SetSensitivityMode((ushort)newValue);
			}

			protected override OperationResult SetCurrentValueAsynchronously(int newValue) {
				// Asynchronous variant that applies the same ushort conversion as the synchronous
				// setter.
				return _deviceInterface.SetSensitivityModeAsynchronously((ushort)newValue);
			}
		}
	}
}
