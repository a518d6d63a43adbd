/*
 * Describes Ethernet configuration, with DHCP mode and MAC, IP, gateway and subnet mask addresses,
 * as a validatable, cloneable, equatable read-only value.
 */
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset;

public interface IEthernetSettings : IValidatableObject, ICloneable, IEquatable<IEthernetSettings>
{
    bool ModeDhcp { get; }

    string MacAddress { get; }

    string IpAddress { get; }

    string GatewayAddress { get; }

    string SubnetworkMaskAddress { get; }

    bool IsDynamicAddress { get; }
}
