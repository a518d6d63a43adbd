using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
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
    /// Reads four dotted decimal octets 0..255 into the form of <see cref="Pattern"/>; blanks and
    /// leading zeros, as a masked entry "000.000.000.000" leaves them, are dropped.
    /// </summary>
    public static bool TryParseIntoAddress(string text, out string address) {
        address = string.Empty;
        string[] parts = (text ?? string.Empty).Split('.');
        if (parts.Length != 4) {
            return false;
        }
        var octets = new string[4];
        for (int i = 0; i < 4; i++) {
            string part = parts[i].Trim();
            if (part.Length == 0 || part.Length > 3 || !int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out int octet) || octet > 255) {
                return false;
            }
            octets[i] = octet.ToString(CultureInfo.InvariantCulture);
        }
        address = string.Join(".", octets);
        return true;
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
