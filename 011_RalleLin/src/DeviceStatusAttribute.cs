using System;

namespace RalleLin
{
	/// <summary>
	///	Provides an attribute to identify parameters that relate to device status; and can be monitored .
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public sealed class DeviceStatusAttribute : MonitorableParameterAttribute
	{
		#region Constructors
		/// <summary>
		///		Instantiates a new instance of the <see cref="DeviceStatusAttribute"/> class with the given description and unit state code.
		/// </summary>
		/// <param name="description">a description of the device.</param>
		/// <param name="unit">a unit state code for the parameter.</param>
		public DeviceStatusAttribute(string description, UInt32 unit) : base(description) { m_unit = unit; }
		#endregion

		#region Properties
		/// <summary>
		///	Gets the devie status parameter unit state code.
		/// </summary>
		public uint Unit
		{
			// Returns the unit state code given to the constructor; it cannot change afterwards.
			get { return m_unit; }

		}
		#endregion

		#region Fields
		/// <summary>
		///		Internal storage for the unit state code.
		/// </summary>
		private readonly uint m_unit;
		#endregion
	}
}
