/*
 * Holds a MAC address string for XML serialization, compares it without regard to letter case, and
 * reports it through IValidatableObject when it fails the six-pair pattern.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Thorlabs.ManagedDevice.CompactSpectrographDriver.Dataset.Ethernet
{
	/// <summary>
	/// MAC address as six hexadecimal pairs, e.g. 98-27-82-D0-90-00
	/// </summary>
	[Serializable()]
	[Description(@"MAC Address as six hexadecimal pairs")]
	[XmlType(TypeName = "TypeMaskMac", Namespace = @"https://thorlabs.com")]
	public class TypeMaskMac : IValidatableObject, ICloneable, IEquatable<TypeMaskMac>
	{
		/// <summary>
		/// Each of the first five pairs picks its own separator, so mixed hyphens and colons still
		/// match; the anchors reject surrounding text.
		/// </summary>
		public const string Pattern = @"^([0-9A-Fa-f]{2}[-:]){5}[0-9A-Fa-f]{2}$";

		private static readonly Regex s_pattern = new Regex(Pattern);

		public TypeMaskMac()
		{
			Address = String.Empty;
		}
		public TypeMaskMac(String address)
		{
			Address = address ?? String.Empty;
		}
		[XmlText]
		public String Address { get; set; }
		public Object Clone()
		{
			return new TypeMaskMac(Address);
		}
		public Boolean Equals(TypeMaskMac other)
		{
			return other != null && String.Equals(Address, other.Address, StringComparison.OrdinalIgnoreCase);
		}
		public override Boolean Equals(Object obj)
		{
			return Equals(obj as TypeMaskMac);
		}
		public override Int32 GetHashCode()
		{
			// Upper-casing before hashing keeps hashes in step with the case-insensitive Equals,
			// so "d0" and "D0" forms hash alike.
			return Address?.ToUpperInvariant().GetHashCode() ?? 0;
		}
		public override String ToString()
		{
			return Address;
		}
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			// A null address is tested as empty, which fails the pattern and yields one error for
			// Address.
			if (!s_pattern.IsMatch(Address ?? String.Empty))
			{
				yield return new ValidationResult($"Invalid MAC Address '{Address}'", new[] { "Address" });
			}
		}
	}
}
