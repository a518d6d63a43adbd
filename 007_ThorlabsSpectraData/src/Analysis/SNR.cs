using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// SNR and calibration data
    /// </summary>
    public class SNR : IValidatableObject, ICloneable, IEquatable<SNR>
    {
        private double _curSNR;
        private double _prevSNR;
        private int _windowSize;
        private double _signal;
        private double _noise;

        /// <summary>
        /// Version of binary content
        /// </summary>
        public string FormatVersion
        {
            get { return _formatVersion; }
            set { _formatVersion = value; }
        }

        /// <summary>
        /// SNR
        /// </summary>
        public double CurrentSNR
        {
            get { return _curSNR; }
            set { _curSNR = ToolValidation.ValidateDouble(value, "CurrentSNR"); }
        }

        /// <summary>
        /// SNR
        /// </summary>
        public double PreviousSNR
        {
            get { return _prevSNR; }
            set { _prevSNR = ToolValidation.ValidateDouble(value, "PreviousSNR"); }
        }

        /// <summary>
        /// Number of successfully measured wavenumbers in the high-freq range
        /// </summary>
        public int WindowSize
        {
            get { return _windowSize; }
            set { _windowSize = ToolValidation.ValidateInt(value, "WindowSize"); }
        }


        /// <summary>
        /// Signal
        /// </summary>
        public double Signal
        {
            get { return _signal; }
            set { _signal = ToolValidation.ValidateDouble(value, "Signal"); }
        }

        /// <summary>
        /// Noise
        /// </summary>
        public double Noise
        {
            get { return _noise; }
            set { _noise = ToolValidation.ValidateDouble(value, "Noise"); }
        }


        /// <summary>
        /// Value of signal of maximum illumination level, accomodated by the calibration threshold
        /// </summary>
        public uint IlluminationMajorityLevel { get; set; }

        /// <summary>
        /// Value of signal of median illumination level, accomodated by the calibration threshold
        /// </summary>
        public uint IlluminationMedianLevel { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="SNR" /> class.
        /// </summary>
        public SNR()
            : this(0, 0)
        {

        }

        private string _formatVersion = "TRS1";

        /// <summary>
        /// Initializes a new instance of the <see cref="SNR" /> class.
        /// </summary>
        public SNR(uint majority, uint median)
        {
            IlluminationMajorityLevel = majority;
            IlluminationMedianLevel = median;
        }

        /// <inheritdoc></inheritdoc>
        public object Clone()
        {
            SNR newObj = new SNR
            {
                _formatVersion = _formatVersion,
                _curSNR = _curSNR,
                _prevSNR = _prevSNR,
                _windowSize = _windowSize,
                _signal = _signal,
                _noise = _noise,
                IlluminationMajorityLevel = IlluminationMajorityLevel,
                IlluminationMedianLevel = IlluminationMedianLevel
            };
            return newObj;
        }

        /// <inheritdoc></inheritdoc>
        public bool Equals(SNR other)
        {
            bool result = true;

            if (_formatVersion == null)
                result &= other._formatVersion == null;
            else
                result &= _formatVersion.Equals(other._formatVersion);

            result &= _curSNR == other._curSNR;
            result &= _prevSNR == other._prevSNR;
            result &= _windowSize == other._windowSize;
            result &= _signal == other._signal;
            result &= _noise == other._noise;

            result &= IlluminationMajorityLevel == other.IlluminationMajorityLevel;
            result &= IlluminationMedianLevel == other.IlluminationMedianLevel;

            return result;
        }

        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            return new List<ValidationResult>();
        }
    }
}
