using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Thorlabs.SpectraData.Spectrometer
{
    /// <summary>
    /// A Raw ADC measurements from EIP device, current excitation.
    /// </summary>
    public class RawADC:
        // Validation and comparision
        IValidatableObject,
        ICloneable,
        IEquatable<RawADC>
    {
        #region Fields
        /// <summary>
        /// This has to be changed at any format change to keep downwards compatibility (to prepare an automatic conversion before loading).
        /// </summary>
        private string _formatVersion = "TRS1";

        #endregion

        #region Attributes
        /// <summary>
        /// Sets or gets the format revision of the serialization structure.
        /// </summary>
        public string FormatVersion
        {
            get
            {
                return _formatVersion;
            }
            set
            {
                _formatVersion = value;
            }
        }

        /// <summary>
        /// Current through laser diode.
        /// </summary>
        public double I { get; set; }

        /// <summary>
        /// Voltage over laser diode.
        /// </summary>
        public double U { get; set; }

        /// <summary>
        /// Photocurrent of back diode.
        /// </summary>
        public double IPD { get; set; }

        /// <summary>
        /// Current through heat element.
        /// </summary>
        public double ITEC { get; set; }

        /// <summary>
        /// Voltage over heat element.
        /// </summary>
        public double UTEC { get; set; }

        /// <summary>
        /// Temperature read from sensor.
        /// </summary>
        public double TemperatureTEC { get; set; }
        #endregion

        #region State
        /// <summary>
        /// Standard constructor.
        /// </summary>
        public RawADC()
        {
        }
        #endregion

        #region Validation

        /// <summary>
        /// Store the laser parameters.
        /// </summary>
        public void UpdateADC(double ild, double uld, double ipd)
        {
            // Only the laser values are replaced. The temperature-controller values keep their
            // previous readings.
            I = ild;
            U = uld;
            IPD = ipd;
        }


        /// <summary>
        /// Store the temperature controller parameters.
        /// </summary>
        public void UpdateTEC(double itec, double utec, double ttec)
        {
            // Only the temperature-controller values are replaced. The laser values keep their
            // previous readings.
            ITEC = itec;
            UTEC = utec;
            TemperatureTEC = ttec;
        }

        #endregion
        #region Interface ICloneable

        /// <summary>
        /// Interface ICloneable.Clone implementation.
        /// </summary>
        public object Clone()
        {
            // Every member is a string or a double, so this memberwise copy is already a full
            // independent copy.
            return new RawADC()
            {
                _formatVersion = this._formatVersion,
                I = this.I,
                U = this.U,
                IPD = this.IPD,
                ITEC = this.ITEC,
                UTEC = this.UTEC,
                TemperatureTEC = this.TemperatureTEC
            };
        }
        #endregion

        #region Interface IEquatable

        /// <summary>
        /// <see cref="Object.Equals(object)"/>
        /// </summary>
        /// <param name="other">The <see cref="System.Object"/> to compare with the current <see cref="System.Object"/>.</param>
        /// <returns>A <see cref="System.Boolean"/> that is <c>true</c> if equal otherwise <c>false</c>.</returns>
        public bool Equals(RawADC other)
        {
            if (other == null)
                return false;

            bool isEqual = true;

            // Strings
            if (this._formatVersion == null)
                isEqual &= other._formatVersion == null;
            else
                isEqual &= _formatVersion.Equals(other._formatVersion);

            // Values
            isEqual &= this.I == other.I;
            // The values are compared exactly with ==, so readings that differ only by rounding
            // count as unequal. A NaN reading never equals itself, which makes an instance holding
            // NaN unequal to its own clone.
            isEqual &= this.U == other.U;
            isEqual &= this.IPD == other.IPD;
            isEqual &= this.ITEC == other.ITEC;
            isEqual &= this.UTEC == other.UTEC;
            isEqual &= this.TemperatureTEC == other.TemperatureTEC;


            return isEqual;
        }
        #endregion

        #region Interface IValidatableObject
        /// <summary>
        /// <see cref="ValidationAttribute"/>.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            // Collect the validation results and create an array of results from it
            List<ValidationResult> results = new List<ValidationResult>();

            // There are no rules for the readings, so any values, including negative or NaN,
            // always pass validation.
            return results;
        }
        #endregion
    }
}
