/*
 * Marker attribute for classes only; it carries no data and has an empty constructor.
 */
namespace Thorlabs.ManagedDevice.Connect
{
    using System;

    [AttributeUsage(AttributeTargets.Class)]
    public class DeviceGrpcServiceAttribute : Attribute
    {
        public DeviceGrpcServiceAttribute()
        {
        }
    }
}
