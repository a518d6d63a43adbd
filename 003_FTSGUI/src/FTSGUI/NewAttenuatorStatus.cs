using RalleLin;

namespace FTSGUI
{
	/// <summary>
	/// Pending attenuator settings for one channel. Changes here reach the device only when they
	/// are copied into Original.
	/// </summary>
	public class NewAttenuatorStatus
	{
		private IChannelWithAttenuator originalReference;
		/// <summary>
		/// Captured once at construction and never re-read from the channel.
		/// </summary>
		private bool isAvailable;
		private bool isAutoMode;
		private bool isOn;
		
		public NewAttenuatorStatus(IChannelWithAttenuator attenuator, bool isAvailable, bool isAutoMode, bool isOn)
		{
			this.originalReference = attenuator;
			this.isAvailable = isAvailable;
			this.isAutoMode = isAutoMode;
			this.isOn = isOn;
		}
		public IChannelWithAttenuator Original
		{
			get { return this.originalReference; }
			set { this.originalReference = value; }
		}
		/// <summary> Property. If the attenuator is physically available or not.</summary>
		public bool IsAvailable
		{
			get { return isAvailable; }
			set { isAvailable = value; }
		}
		/// <summary> Property. If the attenuator is in Auto mode or not. </summary>
		public bool IsAutoMode
		{
			get { return isAutoMode; }
			set { isAutoMode = value; }
		}
		/// <summary> Property. If the attenuator is ON or OFF.</summary>
		public bool IsOn
		{
			get { return isOn; }
			set { isOn = value; }
		}
	}
}
