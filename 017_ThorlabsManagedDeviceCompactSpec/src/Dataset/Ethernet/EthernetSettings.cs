using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;
using Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Ethernet
{
	[Serializable()]
	[Description(@"Settings for connecting Compact Spectrometer via Ethernet")]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlType(AnonymousType = false, Namespace = @"https://thorlabs.com")]
	[XmlRoot("EthernetSettings", Namespace = @"https://thorlabs.com")]
	[GeneratedCode("XmlSchemaClassGenerator", "2.1.1162.0")]
	public class EthernetSettings : IEthernetSettings, IValidatableObject, ICloneable, IEquatable<IEthernetSettings>, IEquatable<EthernetSettings>
	{
		[XmlIgnore]
		private Boolean _preferEthernetOverUsb;
		[XmlIgnore]
		private Boolean _modeDhcp = true;
		[XmlIgnore]
		private Boolean _isDynamicAddress;
		public EthernetSettings()
		{
		}
		public EthernetSettings(IEthernetSettings other)
		{
			_preferEthernetOverUsb = false;
			CopyFrom(other);
		}
		[Description("Whether to prefer connection via Ethernet even if device is connected via USB (true); default is false - ignore Ethernet connection when device is available via USB")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("PreferEthernetOverUSB")]
		public Boolean PreferEthernetOverUsb
		{
			get => _preferEthernetOverUsb;
			set => _preferEthernetOverUsb = value;
		}
		[Description("Whether DHCP is ON (true) or OFF (false)")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("ModeDHCP")]
		public Boolean ModeDhcp
		{
			get => _modeDhcp;
			set => _modeDhcp = value;
		}
		[Description("MAC Address, e.g. 98-27-82-D0-90-00")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("AddressMAC")]
		public TypeMaskMac AddressMac { get; set; }
		[Description("IP Address, e.g. 192.168.0.160")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("AddressIP")]
		public TypeMaskIp AddressIp { get; set; }
		[Description("Gateway Address, e.g. 192.168.0.1")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("AddressGateaway")]
		public TypeMaskIp AddressGateaway { get; set; }
		[Description("Subnetwork Mask, e.g. 255.255.255.0")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("AddressSubnetworkMask")]
		public TypeMaskIp AddressSubnetworkMask { get; set; }
		[Description("Whether the Network Addresses are Dynamically assigned (true) or Statically defined (false)")]
		[RequiredAttribute(AllowEmptyStrings = true)]
		[XmlElement("IsDynamicAddress")]
		public Boolean IsDynamicAddress
		{
			get => _isDynamicAddress;
			set => _isDynamicAddress = value;
		}
		[XmlIgnore]
		public String MacAddress => AddressMac?.ToString() ?? String.Empty;
		[XmlIgnore]
		public String IpAddress => AddressIp?.ToString() ?? String.Empty;
		[XmlIgnore]
		public String GatewayAddress => AddressGateaway?.ToString() ?? String.Empty;
		[XmlIgnore]
		public String SubnetworkMaskAddress => AddressSubnetworkMask?.ToString() ?? String.Empty;
		public Object Clone()
		{
			return new EthernetSettings(this);
		}
		public void CopyFrom(IEthernetSettings other)
		{
			if (other == null) throw new ArgumentNullException(nameof(other), "Cannot clone from null Ethernet Settings");
			ModeDhcp = other.ModeDhcp;
			IsDynamicAddress = other.IsDynamicAddress;
			AddressMac = new TypeMaskMac(other.MacAddress);
			AddressIp = new TypeMaskIp(other.IpAddress);
			AddressGateaway = new TypeMaskIp(other.GatewayAddress);
			AddressSubnetworkMask = new TypeMaskIp(other.SubnetworkMaskAddress);
		}
		public Boolean Equals(EthernetSettings other)
		{
			if (other == null) return false;
			Boolean result = true;
			result &= (_modeDhcp == other._modeDhcp);
			if (AddressMac == null)
			{
				result &= (other.AddressMac == null);
			}
			else
			{
				result &= AddressMac.Equals(other.AddressMac);
			}
			if (AddressIp == null)
			{
				result &= (other.AddressIp == null);
			}
			else
			{
				result &= AddressIp.Equals(other.AddressIp);
			}
			if (AddressGateaway == null)
			{
				result &= (other.AddressGateaway == null);
			}
			else
			{
				result &= AddressGateaway.Equals(other.AddressGateaway);
			}
			if (AddressSubnetworkMask == null)
			{
				result &= (other.AddressSubnetworkMask == null);
			}
			else
			{
				result &= AddressSubnetworkMask.Equals(other.AddressSubnetworkMask);
			}
			return result;
		}

		public Boolean Equals(IEthernetSettings other)
		{
			if (other == null) return false;
			Boolean result = true;
			result &= (ModeDhcp == other.ModeDhcp);
			if (MacAddress == null)
			{
				result &= (other.MacAddress == null);
			}
			else
			{
				result &= MacAddress.Equals(other.MacAddress);
			}
			if (IpAddress == null)
			{
				result &= (other.IpAddress == null);
			}
			else
			{
				result &= IpAddress.Equals(other.IpAddress);
			}
			if (GatewayAddress == null)
			{
				result &= (other.GatewayAddress == null);
			}
			else
			{
				result &= GatewayAddress.Equals(other.GatewayAddress);
			}
			if (SubnetworkMaskAddress == null)
			{
				result &= (other.SubnetworkMaskAddress == null);
			}
			else
			{
				result &= SubnetworkMaskAddress.Equals(other.SubnetworkMaskAddress);
			}
			return result;
		}

		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var results = new List<ValidationResult>();
			Test(AddressMac, ref validationContext, ref results);
			Test(AddressIp, ref validationContext, ref results);
			Test(AddressGateaway, ref validationContext, ref results);
			Test(AddressSubnetworkMask, ref validationContext, ref results);
			return results;
		}
		private static void Test(IValidatableObject validation,ref ValidationContext validationContext, ref List<ValidationResult> results)
		{
			var partialResults = validation?.Validate(validationContext);
			if (partialResults != null)
			{
				results.AddRange(partialResults);
			}
		}
	}
}
