/*
 * Describes a laser driver: identity strings, firmware, one temperature and two raw ADC readings
 * held as RawADC objects. The setters for the three identity strings and both ADCs pass values
 * through ToolValidation before storing them. Clone and Equals work on the backing fields instead
 * of the setters. Clone copies each ADC through RawADC.Clone, and Equals delegates to
 * RawADC.Equals, so copying and comparison of the readings depend on how RawADC implements them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.SpectraData.Spectrometer
{
    public class LaserDriver : IValidatableObject, ICloneable, IEquatable<LaserDriver>
    {
        string _formatVersion = "TRS1";
        public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }
        string _modelName = null;
        public string ModelName { get => _modelName; set => _modelName = ToolValidation.ValidateString(value, "ModelName"); }
        string _typeName = null;
        public string TypeName { get => _typeName; set => _typeName = ToolValidation.ValidateString(value, "TypeName"); }
        string _serialNumber = null;
        public string SerialNumber { get => _serialNumber; set => _serialNumber = ToolValidation.ValidateString(value, "SerialNumber"); }
        string _firmware = null;
        public string Firmware { get => _firmware; set => _firmware = value; }
        double _temperature;
        public double Temperature { get => _temperature; set => _temperature = value; }
        /// <summary>
        /// Either ADC may stay null, and both Clone and Equals test for null before calling into
        /// RawADC.
        /// </summary>
        RawADC _primaryADC = null;
        public RawADC PrimaryADC { get => _primaryADC; set => _primaryADC = ToolValidation.ValidateRawADC(value, "PrimaryADC"); }
        RawADC _secondaryADC = null;
        public RawADC SecondaryADC { get => _secondaryADC; set => _secondaryADC = ToolValidation.ValidateRawADC(value, "SecondaryADC"); }
        public object Clone()
        {
            // The strings are shared, because String.Clone returns the same instance. Each ADC is
            // copied through RawADC.Clone, and the as cast yields null instead of throwing if that
            // call returns another type.
            var result = new LaserDriver()
            {
                _formatVersion = this._formatVersion,
                _modelName = this._modelName == null ? null : (string)this._modelName.Clone(),
                _typeName = this._typeName == null ? null : (string)this._typeName.Clone(),
                _serialNumber = this._serialNumber == null ? null : (string)this._serialNumber.Clone(),
                _firmware = this._firmware == null ? null : (string)this._firmware.Clone(),
                Temperature = this.Temperature,
                _primaryADC = this._primaryADC == null ? null : this._primaryADC.Clone() as RawADC,
                _secondaryADC = this._secondaryADC == null ? null : this._secondaryADC.Clone() as RawADC,
            };
            return result;
        }
        public bool Equals(LaserDriver other)
        {  // validate the input
            // A null argument gives false. All comparisons run through &= without
            // short-circuiting. A null string or ADC equals only null, and a non-null ADC is
            // compared by RawADC.Equals with this object's ADC as the receiver.
            if (other == null) return false;
            // validate the fields
            bool v = true;
            if (_formatVersion == null) { v &= other._formatVersion == null; }
            else { v &= _formatVersion.Equals(other._formatVersion); }
            // Exact == on doubles means a NaN temperature never compares equal, not even to a
            // clone.
            v &= Temperature == other.Temperature;
            if (_modelName == null) { v &= other._modelName == null; }
            else { v &= _modelName.Equals(other._modelName); }
            if (_typeName == null) { v &= other._typeName == null; }
            else { v &= _typeName.Equals(other._typeName); }
            if (_serialNumber == null) { v &= other._serialNumber == null; }
            else { v &= _serialNumber.Equals(other._serialNumber); }
            if (_firmware == null) { v &= other._firmware == null; }
            else { v &= _firmware.Equals(other._firmware); }
            if (_primaryADC == null) { v &= other._primaryADC == null; }
            else { v &= _primaryADC.Equals(other._primaryADC); }
            if (_secondaryADC == null) { v &= other._secondaryADC == null; }
            else { v &= _secondaryADC.Equals(other._secondaryADC); }
            return v;
        }
        /// <summary>
        /// Validation through this interface finds no errors, because a fresh empty list is
        /// returned every time.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            return new List<ValidationResult>();
        }
    }
}
