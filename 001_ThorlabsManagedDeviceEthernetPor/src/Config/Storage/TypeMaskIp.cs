using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage;

/// <summary>
/// IPv4 address in dotted notation, e.g. 192.168.0.160
/// </summary>
[Serializable()]
[Description("IPv4 Address in dotted notation")]
[XmlType(TypeName = "TypeMaskIp", Namespace = "https://thorlabs.com")]
public class TypeMaskIp : IValidatableObject, ICloneable, IEquatable<TypeMaskIp> {

    /// <summary>
    /// Four decimal octets 0..255 without leading zeros
    /// </summary>
    public const string Pattern = @"^(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\.(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\.(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])\.(25[0-5]|2[0-4][0-9]|1[0-9]{2}|[1-9]?[0-9])$";

    private static readonly Regex s_pattern = new(Pattern);

    public TypeMaskIp() {
        Address = string.Empty;
    }

    public TypeMaskIp(string address) {
        Address = address ?? string.Empty;
    }

    [XmlText]
    public string Address { get; set; }

    /// <summary>
    /// Checks the text as an IP address; surrounding blanks are dropped from the result.
    /// </summary>
    public static bool TryParseIntoAddress(string text, out string address) {
        address = text?.Trim() ?? string.Empty;
        return s_pattern.IsMatch(address);
    }

    public object Clone() {
        return new TypeMaskIp(Address);
    }

    public bool Equals(TypeMaskIp? other) {
        return other is not null && string.Equals(Address, other.Address, StringComparison.Ordinal);
    }

    public override bool Equals(object? obj) {
        return Equals(obj as TypeMaskIp);
    }

    public override int GetHashCode() {
        return Address?.GetHashCode() ?? 0;
    }

    public override string ToString() {
        return Address;
    }

    IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext) {
        if (!s_pattern.IsMatch(Address ?? string.Empty)) {
            yield return new ValidationResult($"Invalid IP Address '{Address}'", ["Address"]);
        }
    }
}
