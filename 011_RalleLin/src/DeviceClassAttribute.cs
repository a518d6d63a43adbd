using System;

namespace RalleLin
{
	/// <summary>
	///		Provides an attribute to describe any classes related to a device.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DeviceClassAttribute : Attribute
	{
		#region Constructors
		/// <summary>
		///		Instantiates a new instance of the <see cref="DeviceClassAttribute"/> class.
		/// </summary>
		/// <param name="deviceTypeDescription">a description of the device.</param>
		public DeviceClassAttribute(string deviceTypeDescription)
		{
			// The description is fixed at construction; the attribute is sealed and class-only.
			m_description = deviceTypeDescription;
		}
		#endregion

		#region Properties
		/// <summary>
		///		Gets the device description initially assigned to the attribute.
		/// </summary>
		public string DeviceTypeDescription
		{
			get { return m_description; }
		}
		#endregion

		#region Fields
		/// <summary>
		///		Internal storage of the device type description.
		/// </summary>
		private readonly string m_description;
		#endregion
	}
}
