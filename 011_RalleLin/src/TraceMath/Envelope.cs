/*
 * Computes the envelope of an array trace with MathLib.CalculateEnvelope, writing into a copy of
 * the input that serves as the output. The result keeps the input's spectrum type, except that an
 * interferogram is marked as an interferogram envelope. EnvelopeFromDevice reuses this calculation
 * but takes its input from the updated spectrum in the real-time settings. It recalculates only
 * when its UpdateFromDeviceHelper accepts that spectrum.
 */
using System;
using System.Linq;
using SelteTia;
using RalleLin.Data;


namespace RalleLin.TraceMath
{
	/// <summary>
	/// Envelope of an interferogram.
	/// </summary>
	public class Envelope : UnaryOperatorOnISpectrum, IArrayOutputOperation
	{
		#region Constructors

		/// <summary>
		/// Called by Parser
		/// </summary>
		public Envelope()
		{
		}

		public override string Name
		{
			get { return "Envelope"; }
		}

		public override string FullDescription()
		{
			return "the envelope of " + input.FullDescription();
		}

		public override bool IsFunction
		{
			get { return false; }
		}

		public override bool IsScalar
		{
			get { return false; }
		}
		#endregion Constructors
		protected override void DoMathWithArrayInput()
		{
			// The input is copied first so that an output array exists for CalculateEnvelope to
			// write into.
			this.CopyDataToOutput(this.GetInputAsArray());
			var input = GetRawSpectrum(this.GetInputAsArray());
			var output = GetRawSpectrum(this.GetOutputArray());
			var res = MathLib.CalculateEnvelope(input, output);
			this.CheckResultForFailure(res);
			if ((SpectrumType)input.type == SpectrumType.Interferogram)
			{
				output.type = (int)SpectrumType.InterferogramEnvelope;
			}
			else
			{
				output.type = input.type;
			}
		}
	}

	/// <summary>
	/// Envelope of the interferogram data coming directly from a device.
	/// </summary>
	public sealed class EnvelopeFromDevice : Envelope, IOperationWithDataFromDevice
	{
		/// <summary>
		/// Device serial and channel this envelope is bound to; an empty serial matches updates
		/// from any device.
		/// </summary>
		private string _serialNumber;
		private ushort _channelIndex;
		private string _channelIdentifier;
		private string _wavelengthRange;
		private UpdateFromDeviceHelper helper;

		#region Constructors

		public EnvelopeFromDevice()
		{
			this._serialNumber = string.Empty;
			this._channelIndex = 0;
			this._channelIdentifier = string.Empty;
			this._wavelengthRange = string.Empty;
			this.helper = new UpdateFromDeviceHelper(this);
		}
		public EnvelopeFromDevice(string serial, ushort channelIndex)
		{
			this._serialNumber = serial;
			this._channelIndex = channelIndex;
			this._channelIdentifier = string.Empty;
			this._wavelengthRange = string.Empty;
			this.helper = new UpdateFromDeviceHelper(this);
		}
		/// <summary>
		/// Only allowed in the two interferogram views; any other view throws ArgumentException.
		/// The identifier is stripped of a wavelength suffix and cleaned, and the wavelength range
		/// is stored empty. The channel index comes from the device manager, which may also rewrite
		/// the identifier through the ref argument. Without a device manager the index is 0.
		/// </summary>
		public EnvelopeFromDevice(string serial, string channelIdentifier, string wavelengthRange, RalleLin.Plugins.IDeviceManagerWithPlugins deviceManager, DisplayView displayView)
		{
			if ((displayView != DisplayView.Interferogram) && (displayView != DisplayView.RawInterferogram))
			{
				throw new ArgumentException(string.Format("{0}(..) is only available in Interferogram view", Name));
			}	
			// In case the name is complete e.g. Envelope(SN-A:T0), Envelope(SN-A:T0@850nm, 100nm) or Envelope(SN-A:T1@1100nm), Envelope(SN-A:T1@1100nm, 200nm)
			channelIdentifier = TraceMathHelper.CleanChannelIdentifierFromWavelength(channelIdentifier, wavelengthRange);
			channelIdentifier = TraceMathHelper.CleanChannelIdentifier(channelIdentifier);

			this._serialNumber = serial;
			this._channelIdentifier = channelIdentifier;
			this._wavelengthRange = string.Empty; //not allowed until now
			this.helper = new UpdateFromDeviceHelper(this);

			this._channelIndex = deviceManager != null ? deviceManager.VerifyDevice(displayView, serial, ref this._channelIdentifier) : (ushort)0;
		}	
		/// <summary>
		/// Unlike the constructor above, this one takes the channel index as given and keeps the
		/// wavelength range; only the identifier is stripped of its wavelength.
		/// </summary>
		public EnvelopeFromDevice(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange)
		{
			// In case the name is complete e.g. Envelope(SN-A:T0), Envelope(SN-A:T0@850nm, 100nm) or Envelope(SN-A:T1@1100nm), Envelope(SN-A:T1@1100nm, 200nm)
			channelIdentifier = TraceMathHelper.CleanChannelIdentifierFromWavelength(channelIdentifier, wavelengthRange);

			this._serialNumber = serial;
			this._channelIndex = channelIndex;
			this._channelIdentifier = channelIdentifier;
			this._wavelengthRange = wavelengthRange;
			this.helper = new UpdateFromDeviceHelper(this);
		}
		#endregion Constructors
		public string Serial
		{
			get
			{
				return this._serialNumber;
			}
		}
		public ushort ChannelIndex
		{
			get
			{
				return this._channelIndex;
			}
		}
		public string ChannelIdentifier
		{
			get
			{
				return this._channelIdentifier;
			}
		}
		public string WavelengthRange
		{
			get
			{
				return this._wavelengthRange;
			}
		}
		public override bool IsDirectlyUpdated()
		{
			return true;
		}
		/// <summary>
		/// An empty serial on either side matches. Otherwise both serial and channel index must
		/// match, so a trace bound to channel 1 ignores an update for channel 2.
		/// </summary>
		public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
		{
			if (string.IsNullOrEmpty(this.Serial) || string.IsNullOrEmpty(serial))
			{
				return true;
			}
			return (this.Serial.Equals(serial) && (this.ChannelIndex == channelIndex));
		}
		public override bool IsEmpty
		{
			get { return false; }
		}
		public override string Name
		{
			get { return "Envelope"; }
		}
		/// <summary>
		/// Gives the name alone, name with serial, or name with serial:channel, depending on which
		/// parts are set; ParsableString returns the same text.
		/// </summary>
		public override string CompactDescription()
		{
			if (string.IsNullOrEmpty(this.Serial))
			{
				return this.Name;
			}
			if (string.IsNullOrEmpty(this.ChannelIdentifier))
			{
				return this.Name + "(" + this.Serial + ")";
			}
			return this.Name + "(" + this.Serial + ":" + this.ChannelIdentifier + ")";
		}
		public override string FullDescription()
		{
			if (string.IsNullOrEmpty(this.Serial))
			{
				return this.Name;
			}
			if (string.IsNullOrEmpty(this.ChannelIdentifier))
			{
				return "the " + this.Name + " of Input data from Device " + this.Serial;
			}
			return "the " + this.Name + " of Input data from Device " + this.Serial + " " + this.ChannelIdentifier;
		}
		public override string ParsableString()
		{
			return this.CompactDescription();
		}
		public override bool IsFunction
		{
			get { return false; }
		}
		public override bool IsScalar
		{
			get { return false; }
		}

		protected override void CheckParameters()
		{
			helper.CheckParameters(Settings);
		}
		/// <summary>
		/// Input is the updated spectrum in the settings rather than an input term, so Settings
		/// must be a RealTimeMathSettings here.
		/// </summary>
		protected override TraceDataWithArray GetInputAsArray()
		{
			return (Settings as RealTimeMathSettings).UpdatedSpectrum;
		}
		/// <summary>
		/// Output settings are refreshed on every call. The envelope is recalculated only when the
		/// helper accepts the updated spectrum; otherwise the previous output stays.
		/// </summary>
		protected override void DoMath()
		{
			var rtmSettings = (Settings as RealTimeMathSettings);
			this.operationOutput.Settings = this.Settings;
			if (helper.ShouldUpdate(rtmSettings.UpdatedSpectrum))
			{
				this.DoMathWithArrayInput();
			}
		}
	}
}
