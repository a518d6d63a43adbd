using System;

namespace RalleLin
{
	/// <summary>
	///		Provides arguments for raising a data updated event related to any device (reflecting a refresh).
	/// </summary>
	public class DataUpdateEventArgs : EventArgs
	{
		#region Constructors
		/// <summary>
		///		Instantiates a new instance of the <see cref="DataUpdateEventArgs"/> class with the given device and number of traces updated.
		/// </summary>
		/// <param name="device">the device that generated the update event.</param>
		/// <param name="numberOfUpdatedTraces">the number of traces that were updated.</param>
		public DataUpdateEventArgs(IDevice device, UInt32 numberOfUpdatedTraces)
		{
			this.Device = device;
			this.NumberOfTracesUpdated = numberOfUpdatedTraces;
			this.UpdatedChannelIndex = 0;

			// For OSA300 devices the channel index is fixed at 6 instead of 0.
			RalleLin.Devices.OSA30X.OSA300Device osa300 = device as RalleLin.Devices.OSA30X.OSA300Device;

			if (osa300 != null)
			{
				this.UpdatedChannelIndex = 6;
			}
		}

		/// <summary>
		///		Instantiates a new instance of the <see cref="DataUpdateEventArgs"/> class with the given device, number of traces updated, and updated channel index.
		/// </summary>
		/// <param name="device">the device that generated the update event.</param>
		/// <param name="numberOfUpdatedTraces">the number of traces that were updated.</param>
		/// <param name="updatedChannelIndex">the index of the updated channel</param>
		public DataUpdateEventArgs(IDevice device, UInt32 numberOfUpdatedTraces, UInt32 updatedChannelIndex)
		{
			// No device-specific override here; the given index is used as is.
			this.Device = device;
			this.NumberOfTracesUpdated = numberOfUpdatedTraces;
			this.UpdatedChannelIndex = updatedChannelIndex;
		}
		#endregion

		#region Properties
		/// <summary>
		///		Gets or sets the device that generated the update.
		/// </summary>
		public IDevice Device { get; set; }

		/// <summary>
		///		Gets or sets the number of data traces that were updated.
		/// </summary>
		public UInt32 NumberOfTracesUpdated { get; set; }

		/// <summary>
		///		Gets or sets the index of the last updated channel in OSA Switch mode.
		/// </summary>
		public UInt32 UpdatedChannelIndex { get; set; }
		#endregion
	}
}
