using System;

namespace RalleLin
{
	/// <summary>
	///		Provides arguments for in regards to a change in device mode.
	///		This was originally created to accomodate the polarimeter.
	/// </summary>
	public class DeviceModeChangeEventArgs : EventArgs
	{
		#region Constructors
		/// <summary>
		///		Instantiates a new instance of the <see cref="DeviceModeChangeEventArgs"/> class.
		/// </summary>
		/// <param name="device">The device that was changed.</param>
		/// <param name="deviceModeName">The name of the device mode that changed.</param>
		/// <param name="newValue">The new value for the device mode.</param>
		public DeviceModeChangeEventArgs(IDevice device, String deviceModeName, Int32 newValue)
		{
			// Values are stored unchecked; the device and name may be null.
			Device = device;
			NameOfDeviceModeChanged = deviceModeName;
			// The meaning of the integer depends on the mode named in NameOfDeviceModeChanged.
			NewDeviceModeValue = newValue;
		}
		#endregion

		#region Properties
		/// <summary>
		///		Gets or sets the device that was changed.
		/// </summary>
		/// <value>The device.</value>
		/// <returns>The device that was changed.</returns>
		public IDevice Device { get; set; }

		/// <summary>
		///		Gets or sets the name of the device mode that changed.
		/// </summary>
		/// <value>The device mode name.</value>
		/// <returns>The name of the device mode that was changed.</returns>
		public string NameOfDeviceModeChanged { get; set; }

		/// <summary>
		///		Gets or sets the new value of the mode given by <see cref="DeviceModeChangeEventArgs.NameOfDeviceModeChanged"/>
		/// </summary>
		/// <value>The new device mode value.</value>
		/// <returns>The new value of the device mode.</returns>
		public int NewDeviceModeValue { get; set; }
		#endregion
	}
}
