/*
 * Holds a spectrometer camera's identity (model, serial number, firmware), two temperature
 * readings and the sensor's height, width and dynamic range. The ModelName and SerialNumber
 * setters pass values through ToolValidation before storing them. Clone and Equals read and write
 * the backing fields directly, so neither of them goes through that check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.SpectraData.Spectrometer
{
    public class Camera : IValidatableObject, ICloneable, IEquatable<Camera>
    {
        /// <summary>
        /// Every new instance starts with this fixed format tag. The setter stores any value,
        /// including null, and Equals handles a null tag.
        /// </summary>
        string _formatVersion = "TRS1";
        public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }
        string _modelName = null;
        public string ModelName { get => _modelName; set => _modelName = ToolValidation.ValidateString(value, "ModelName"); }
        string _serialNumber = null;
        public string SerialNumber { get => _serialNumber; set => _serialNumber = ToolValidation.ValidateString(value, "SerialNumber"); }
        string _firmware = null;
        public string Firmware { get => _firmware; set => _firmware = value; }
        public double TemperatureElectronics { get; set; }
        public double TemperatureSensor { get; set; }
        uint _sensorHeight;
        public uint SensorHeight { get => _sensorHeight; set => _sensorHeight = value; }
        uint _sensorWidth;
        public uint SensorWidth { get => _sensorWidth; set => _sensorWidth = value; }
        uint _sensorDynamicRange;
        public uint SensorDynamicRange { get => _sensorDynamicRange; set => _sensorDynamicRange = value; }
        public object Clone()
        {
            // The initializer writes backing fields rather than properties, so copying skips the
            // ToolValidation calls in the setters. String.Clone returns the same reference, so the
            // copy shares its strings with the source.
            var result = new Camera()
            {
                _formatVersion = this._formatVersion,
                _modelName = this._modelName == null ? null : (string)this._modelName.Clone(),
                _serialNumber = this._serialNumber == null ? null : (string)this._serialNumber.Clone(),
                _firmware = this._firmware == null ? null : (string)this._firmware.Clone(),
                TemperatureElectronics = this.TemperatureElectronics,
                TemperatureSensor = this.TemperatureSensor,
                _sensorHeight = this._sensorHeight,
                _sensorWidth = this._sensorWidth,
                _sensorDynamicRange = this._sensorDynamicRange,
            };
            return result;
        }
        public bool Equals(Camera other)
        {  // validate the input
            // A null argument gives false rather than an exception. Each comparison below is
            // folded into v with &=, so every field is checked even after a mismatch. Strings use
            // ordinal, case-sensitive Equals, and a null field matches only a null field.
            if (other == null) return false;
            // validate the fields
            bool v = true;
            if (_formatVersion == null) { v &= other._formatVersion == null; }
            else { v &= _formatVersion.Equals(other._formatVersion); }
            // Temperatures are compared with exact ==, so a NaN reading makes a camera unequal
            // even to its own clone.
            v &= TemperatureElectronics == other.TemperatureElectronics;
            v &= TemperatureSensor == other.TemperatureSensor;
            v &= _sensorHeight == other._sensorHeight;
            v &= _sensorWidth == other._sensorWidth;
            v &= _sensorDynamicRange == other._sensorDynamicRange;
            if (_modelName == null) { v &= other._modelName == null; }
            else { v &= _modelName.Equals(other._modelName); }
            if (_serialNumber == null) { v &= other._serialNumber == null; }
            else { v &= _serialNumber.Equals(other._serialNumber); }
            if (_firmware == null) { v &= other._firmware == null; }
            else { v &= _firmware.Equals(other._firmware); }
            return v;
        }
        /// <summary>
        /// No errors are reported for any state, because a new empty list is returned on each call.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            return new List<ValidationResult>();
        }
    }
}
