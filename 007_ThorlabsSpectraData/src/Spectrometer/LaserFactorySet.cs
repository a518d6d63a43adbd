/*
 * Records a laser's factory settings: a creation timestamp, model and serial number, and a primary
 * and a secondary TECDriver set. The setters send the two strings and both sets through
 * ToolValidation, while Clone and Equals work on the backing fields. Equals compares the format
 * tag, the timestamp and both sets, but not the model name or serial number. As a result, two
 * objects that differ only in those strings are equal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.SpectraData.Spectrometer
{
    public class LaserFactorySet : IValidatableObject, ICloneable, IEquatable<LaserFactorySet>
    {
        string _formatVersion = "TRS1";
        public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }
        public DateTime TimeStampCreated { get; set; }
        string _modelName = null;
        public string ModelName { get => _modelName; set => _modelName = ToolValidation.ValidateString(value, "ModelName"); }
        string _serialNumber = null;
        public string SerialNumber { get => _serialNumber; set => _serialNumber = ToolValidation.ValidateString(value, "SerialNumber"); }
        TECDriver _primarySet = null;
        public TECDriver PrimarySet { get => _primarySet; set => _primarySet = ToolValidation.ValidateTECDriver(value, "PrimarySet"); }
        TECDriver _secondarySet = null;
        public TECDriver SecondarySet { get => _secondarySet; set => _secondarySet = ToolValidation.ValidateTECDriver(value, "SecondarySet"); }

        /// <summary>
        /// Strings are copied by reference, and each TECDriver set is copied through its own Clone.
        /// Writing fields directly skips the validation that the setters perform.
        /// </summary>
        public object Clone() => new LaserFactorySet()
        {
            _formatVersion = this._formatVersion,
            TimeStampCreated = this.TimeStampCreated,
            _modelName = this._modelName,
            _serialNumber = this._serialNumber,
            _primarySet = this._primarySet == null ? null : this._primarySet.Clone() as TECDriver,
            _secondarySet = this._secondarySet == null ? null : this._secondarySet.Clone() as TECDriver,
        };
        public bool Equals(LaserFactorySet other)
        {  // validate the input
            if (other == null) return false;
            // validate the fields
            bool v = true;
            if (_formatVersion == null) { v &= other._formatVersion == null; }
            else { v &= _formatVersion.Equals(other._formatVersion); }
            // DateTime.Equals compares ticks only, so a Utc value and a Local value with the same
            // ticks count as equal.
            v &= TimeStampCreated.Equals(other.TimeStampCreated);
            if (_primarySet == null) { v &= other._primarySet == null; }
            else { v &= _primarySet.Equals(other._primarySet); }
            if (_secondarySet == null) { v &= other._secondarySet == null; }
            else { v &= _secondarySet.Equals(other._secondarySet); }
            return v;
        }
        /// <summary>
        /// No errors are reported, because the returned list is always empty.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            return new List<ValidationResult>();
        }
    }
}
