/*
 * Defines two Average variants. AverageFromDevice averages spectra arriving from a device channel
 * identified by serial number and channel. AverageOfTrace averages the data of another trace math
 * input. The device variant holds its identity in private fields, set by its constructors or by
 * the Configuration setter, and renders it into parsable and descriptive strings. On each
 * evaluation it asks UpdateFromDeviceHelper whether the updated spectrum in RealTimeMathSettings
 * is meant for it before passing that spectrum to the inherited Average.DoMath. That method may
 * throw AverageCompletedException once AutoFix reaches the count.
 */
using System;
using System.Linq;
using System.Text;

using System.Xml.Linq;

using SelteTia;
using RalleLin.Plugins;
using RalleLin.Data;

namespace RalleLin.TraceMath
{
	/// <summary>
	/// Most of the functionality is in Average.cs
	/// </summary>
	/// 
	public sealed class AverageFromDevice : Average, IOperationWithDataFromDevice
	{
		/// <summary>
		/// This constructor sets one average, no fix and an empty identity. An empty serial makes
		/// the descriptions refer to the input data and leaves the device part out of
		/// ParsableString.
		/// </summary>
		public AverageFromDevice() : base(1, false)
		{
			_serialNumber = string.Empty;
			_channelIndex = 0;
			_channelIdentifier = string.Empty;
			_wavelengthRange = string.Empty;
			_helper = new UpdateFromDeviceHelper(this);
		}

		/// <summary>
		/// The identifier is cleaned before it is stored. When a device manager is given,
		/// VerifyDevice returns the channel index and may rewrite _channelIdentifier through the
		/// ref. Without a manager, the index keeps its default of 0.
		/// </summary>
		public AverageFromDevice(string serial, string channelIdentifier, uint numberToAverage, bool autoFix, IDeviceManagerWithPlugins deviceManager, DisplayView displayView) : base(numberToAverage, autoFix)
		{
			channelIdentifier = TraceMathHelper.CleanChannelIdentifier(channelIdentifier);
			_serialNumber = serial;
			_channelIdentifier = channelIdentifier;
			_wavelengthRange = string.Empty;
			_helper = new UpdateFromDeviceHelper(this);
			if (deviceManager is object)
			{
				_channelIndex = deviceManager.VerifyDevice(displayView, serial, ref _channelIdentifier);
			}
		}

		/// <summary>
		/// The wavelength range is stripped from the identifier before the general cleaning. The
		/// channel index is taken as given, with no device lookup.
		/// </summary>
		public AverageFromDevice(string serial, ushort channelIndex, string channelIdentifier, string wavelengthRange, uint numberToAverage, bool autoFix) : base(numberToAverage, autoFix)
		{
			channelIdentifier = TraceMathHelper.CleanChannelIdentifierFromWavelength(channelIdentifier, wavelengthRange);
			channelIdentifier = TraceMathHelper.CleanChannelIdentifier(channelIdentifier);
			_serialNumber = serial;
			_channelIndex = channelIndex;
			_channelIdentifier = channelIdentifier;
			_wavelengthRange = string.Empty;
			_helper = new UpdateFromDeviceHelper(this);
		}

		private string _serialNumber;

		private ushort _channelIndex;

		private string _channelIdentifier;

		private string _wavelengthRange;

		private UpdateFromDeviceHelper _helper;

		/// <summary>
		/// For example, serial S1, channel Ch2, 10 averages and AutoFix give "Average(S1:Ch2, 10,
		/// Fix)". A channel named "Default" is omitted. A blank serial gives "Average(10)".
		/// </summary>
		public override string ParsableString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(50);
			sb.Append("Average(");
			if (!string.IsNullOrWhiteSpace(Serial))
			{
				sb.AppendFormat("{0:S}", Serial);
				if (!string.IsNullOrEmpty(ChannelIdentifier) && !ChannelIdentifier.Equals("Default"))
				{
					sb.AppendFormat(":{0}", ChannelIdentifier);
				}
				sb.AppendFormat(", ");
			}
			sb.AppendFormat("{0:S}", NumberOfAverages.ToString());
			if (AutoFix)
			{
				sb.AppendFormat(", Fix");
			}
			sb.Append(")");
			return sb.ToString();
		}

		public override string FullDescription()
		{
			if (string.IsNullOrEmpty(this.Serial))
			{
				return "Average of the Input data";
			}
			else if (string.IsNullOrEmpty(this.ChannelIdentifier))
			{
				return "Average of the Input data from Device " + this.Serial;
			}
			else
			{
				return "Average of the Input data from Device " + this.Serial + " " + this.ChannelIdentifier;
			}
		}

		public override string CompactDescription()
		{
			if (string.IsNullOrEmpty(this.Serial))
			{
				return string.Format("Average({0})", NumberOfAverages.ToString());
			}
			else if (string.IsNullOrEmpty(this.ChannelIdentifier))
			{
				return string.Format("Average({0} {1})", Serial, NumberOfAverages.ToString());
			}
			else
			{
				return string.Format("Average({0}:{1} {2})", Serial, ChannelIdentifier, NumberOfAverages.ToString());
			}
		}

		// Always updated!
		public override bool IsDirectlyUpdated()
		{
			return true;
		}

		/// <summary>
		/// The trace counts as updated whenever either serial is empty. Otherwise both the serial
		/// and the channel index must match.
		/// </summary>
		public override bool IsDirectlyUpdated(string serial, ushort channelIndex)
		{
			if (string.IsNullOrEmpty(Serial) || string.IsNullOrEmpty(serial))
				return true;
			return Serial.Equals(serial) && ChannelIndex == channelIndex;
		}

		/// <summary>
		/// The data comes from the device, so this operation is never empty, takes no argument and
		/// depends on no trace index.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				return false;
			}
		}

		public override bool NeedsArgument()
		{
			return false;
		}

		public override bool DependsOn(uint traceIndex)
		{
			return false;
		}

		public string Serial
		{
			get { return _serialNumber; }
		}

		public ushort ChannelIndex
		{
			get { return _channelIndex; }
		}

		public string ChannelIdentifier
		{
			get { return _channelIdentifier; }
		}

		public string WavelengthRange
		{
			get { return _wavelengthRange; }
		}

		private static readonly string XMLConfig_Serial = "Serial";
		private static readonly string XMLConfig_AvgNum = "AvgNum";
		private static readonly string XMLConfig_AvgFix = "AvgFix";
		private static readonly string XMLConfig_AvgStop = "AvgStop";

		/// <summary>
		/// The serial is optional and becomes empty when missing. AvgNum is required and must parse
		/// as a uint. AutoFix reads AvgFix, falls back to AvgStop, and is false when neither is
		/// present. The channel fields are not read from the XML.
		/// </summary>
		public override XElement Configuration
		{
			set
			{
				if (value is null)
				{
					throw new ArgumentNullException("value", "There seems to be an error somewhere in the code, cannot set the configuration of an Operation to null.");
				}
				var Xserial = value.Element(XMLConfig_Serial);
				if (Xserial is object)
				{
					_serialNumber = Xserial.Value;
				}
				else
				{
					_serialNumber = string.Empty;
				}
				var Xaverages = value.Element(XMLConfig_AvgNum);
				if (Xaverages is object)
				{
					NumberOfAverages = uint.Parse(Xaverages.Value);
				}
				else
				{
					throw new System.ArgumentException("Sorry, there seems to be an error in the configuration in the loaded in Trace. The number of averages to make was missing.");
				}
				var Xfix = value.Element(XMLConfig_AvgFix);
				var Xstop = value.Element(XMLConfig_AvgStop);
				if (Xfix is object)
				{
					AutoFix = bool.Parse(Xfix.Value);
				}
				else if (Xstop is object)
				{
					AutoFix = bool.Parse(Xstop.Value);
				}
				else
				{
					AutoFix = false;
				}
			}
		}
		#region specialisations

		/// <summary>
		/// Parameter checking is delegated to the helper, which receives the output and the current
		/// settings.
		/// </summary>
		protected override void CheckParameters()
		{
			_helper.CheckParameters(operationOutput, Settings);
		}

		protected override void DoMath()
		{
			DoMathWithArrayInput();
		}

		/// <summary>
		/// Settings must be RealTimeMathSettings. The output receives the settings even when the
		/// helper declines the update.
		/// </summary>
		protected override void DoMathWithArrayInput()
		{
			RealTimeMathSettings settings = Settings as RealTimeMathSettings;
			operationOutput.Settings = Settings;
			if (_helper.ShouldUpdate(settings.UpdatedSpectrum))
			{
				DoMath(settings.UpdatedSpectrum);
			}
		}
		#endregion
	}


	/// <summary>
	/// Most of the functionality is in Average.cs
	/// </summary>
	public sealed class AverageOfTrace : Average
	{
		public AverageOfTrace() : base(1, false) { }

		public AverageOfTrace(uint number, bool autoFix) : base(number, autoFix) { }

		public override string FullDescription()
		{
			return "average the value of " + input.FullDescription();
		}

		public override string CompactDescription()
		{
			return string.Format("Avg[{0:S}, {1:S}]", input.CompactDescription(), NumberOfAverages.ToString());
		}

		#region specialisations

		/// <summary>
		/// On the first call there is no output yet, so it is created from the input's data. Every
		/// call then hands the input to the inherited averaging, which copies it when the output is
		/// empty or not comparable, and otherwise folds it into the rolling average.
		/// </summary>
		protected override void DoMathWithArrayInput()
		{
			if (operationOutput is null)
			{
				input.Settings = Settings;
				CopyDataToOutput(input.GetData());
			}
			operationOutput.Settings = Settings;
			DoMath((TraceDataWithArray)input.GetData());
		}
		#endregion
	}
}
