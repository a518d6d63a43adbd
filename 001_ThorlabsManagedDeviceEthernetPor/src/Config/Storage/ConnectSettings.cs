using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace Thorlabs.ManagedDevice.EthernetPortDriver.Config.Storage {

    [GeneratedCode("XmlSchemaClassGenerator", "2.1.1162.0")]
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ConnectSettings", Namespace = "https://thorlabs.com")]
    [XmlRoot("ConnectSettings",Namespace = "https://thorlabs.com")]
    [Description("Settings for discovery Devices via Ethernet Settings for discovery Devices via Ethernet")]
    public class ConnectSettings : IValidatableObject, ICloneable, IEquatable<ConnectSettings>{

        #region Members
        [XmlIgnore()]
        private SupportedMode _mode = SupportedMode.Jeti;
        [XmlIgnore()]
        private int _portTcp = SupportedModeReference.PortTcp_Jeti;

        [XmlIgnore()]
        private Collection<TypeMaskIp> _targetAddressIp;
        #endregion Members

        #region Construction
        public ConnectSettings() {
            _targetAddressIp = new Collection<TypeMaskIp>();
        }


        public ConnectSettings(SupportedMode mode) : this() {
            _mode = mode;
        }
        #endregion Construction

        #region Clone
        public object Clone() {
            ConnectSettings cfg = new() {
                _mode = _mode,
                _portTcp = _portTcp
            };

            foreach (var entry in _targetAddressIp) {
                if (entry is not null) {
                    cfg.TargetAddressIp.Add(entry.Clone() as TypeMaskIp);
                } else {
                    cfg.TargetAddressIp.Add(null);
                }
            }
            return cfg;
        }
        #endregion Clone


        #region IEquatable
        public bool Equals(ConnectSettings? other) {
            if (other is null)
                return false;

            return
                   _mode == other._mode
                && _portTcp == other._portTcp
                && _targetAddressIp.SequenceEqual(other._targetAddressIp)
                ;
        }
        #endregion IEquatable

        #region Validation
        IEnumerable<ValidationResult>
        System.ComponentModel.DataAnnotations.IValidatableObject.Validate(ValidationContext validationContext) {
            List<ValidationResult> results = [];

            void ValidateMember(IValidatableObject? validation) {
                IEnumerable<ValidationResult>? memberResults = validation?.Validate(validationContext);
                if (memberResults is not null) {
                    results.AddRange(memberResults);
                }
            }

            if (PortTcp != SupportedModeReference.PortTcpByMode(Mode)) {
                results.Add(
                        new ValidationResult($"TCP Port Number {PortTcp} - does not match Operating Mode specified: {Mode}",
                                              ["Mode", "PortTcp"]));
            }

            foreach (var member in _targetAddressIp) {
                if (member is not null) {
                    ValidateMember(member);
                } else {
                    results.Add(
                        new ValidationResult("Null IP Address record in collection",
                                              ["TargetAddressIp"]));
                }
            }

            return results;
        }

        public static bool ValidateObject(IValidatableObject? validation, out List<ValidationResult> issues) {

            issues = [];
            ValidationContext context = new(validation);
            IEnumerable<ValidationResult>? results = validation?.Validate(context);
            if (results is not null) {
                issues.AddRange(results);
            }
            return !issues.Any();
        }
        #endregion Validation

        #region Accessors
        [Description("Mode of Operation")]
        [XmlElement("Mode")]
        [Required(AllowEmptyStrings = true)]
        public SupportedMode Mode {
            get { return _mode; }
            set {
                _mode = value;
            }
        }

        [Description("TCP Port Number")]
        [XmlElement("PortTcp")]
        [Required(AllowEmptyStrings = true)]
        public int PortTcp {
            get { return _portTcp; }
            set {
                _portTcp = value;
            }
        }

        [Description("Target IP Address for discovering of a device, e.g. 192.168.0.160")]
        [XmlElement("TargetAddressIP")]
        [Required(AllowEmptyStrings = true)]
        public Collection<TypeMaskIp> TargetAddressIp {
            get {
                return _targetAddressIp;
            }
            private set {
                _targetAddressIp = value;
            }
        }
        #endregion Accessors
    }
}
