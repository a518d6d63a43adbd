using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

using Thorlabs.SpectraData.Management;

namespace Thorlabs.SpectraData.Analysis
{

    /// <summary>
    /// Holds a spectral fingerprint
    /// </summary>
    public class Substance : IValidatableObject
    {

        private string _formatVersion = "TRS1";
        private string _name = string.Empty;
        private int[] _wavenumbersFP;
        private int[] _wavenumbersHF;
        private double[] _intensityFP;
        private double[] _intensityHF;
        private double[] _baselineFP;
        private double[] _baselineHF;
        private List<Annotation> _annotations;
        private double _ratio = 1;

        /// <summary>
        /// Version of binary content
        /// </summary>
        public string FormatVersion
        {
            get { return _formatVersion; }
            set { _formatVersion = value; }
        }

        /// <summary>
        /// Unique object ID
        /// </summary>
        public Guid GUID { get; set; }

        /// <summary>
        /// Timestamp of creation
        /// </summary>
        public DateTime DateTimeCreated { get; set; }

        /// <summary>
        /// User property for overview
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = ToolValidation.ValidateString(value, "Name of the Substance"); }
        }

        /// <summary>
        /// User property for further info
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Spectra generated using the form of Monochrome signal does not have High-Frequency fingerprint
        /// </summary>
        public bool NoFeaturesHF { get; set; }

        /// <summary>
        /// Gets or sets the annotations.
        /// </summary>
        /// <value>
        /// The annotations.
        /// </value>
        public List<Annotation> Annotations
        {
            get { return _annotations; }
            set { _annotations = ToolValidation.ValidateAnnotationsList(value, "Annotations"); }
        }

        /// <summary>
        /// Balance between excitation sources
        /// </summary>
        public double RatioFPtoHF
        {
            get { return _ratio; }
            set { _ratio = ToolValidation.ValidateDoubleNonZero(value, "Ratio between excitation sources"); }
        }

        /// <summary>
        /// Values of wavenumbers within Fingerprint region
        /// </summary>
        public int[] WavenumbersFngrPrntR
        {
            get { return _wavenumbersFP; }
            set { _wavenumbersFP = ToolValidation.ValidateArrayInt(value, "Wavenumbers values within Fingerprint region"); }
        }

        /// <summary>
        /// Values of intensity after baseline correction within Fingerprint region
        /// </summary>
        public double[] IntensityFngrPrntR
        {
            get { return _intensityFP; }
            set { _intensityFP = ToolValidation.ValidateArray(value, "Intensity values after baseline correction within Fingerprint region"); }
        }

        /// <summary>
        /// Values of intensity with baseline within Fingerprint region
        /// </summary>
        public double[] IntsWBaseFngrPrntR
        {
            get { return _baselineFP; }
            set { _baselineFP = ToolValidation.ValidateArray(value, "Intensity with baseline values within Fingerprint region"); }
        }

        /// <summary>
        /// Values of wavenumbers within High-Frequency region
        /// </summary>
        public int[] WavenumbersHighFreqR
        {
            get { return _wavenumbersHF; }
            set { _wavenumbersHF = ToolValidation.ValidateArrayInt(value, "Wavenumbers values within High-Frequency region"); }
        }

        /// <summary>
        /// Values of intensity after baseline correction within High-Frequency region
        /// </summary>
        public double[] IntensityHighFreqR
        {
            get { return _intensityHF; }
            set { _intensityHF = ToolValidation.ValidateArray(value, "Intensity values after baseline correction within High-Frequency region"); }
        }

        /// <summary>
        /// Values of intensity with baseline within High-Frequency region
        /// </summary>
        public double[] IntsWBaseHighFreqR
        {
            get { return _baselineHF; }
            set { _baselineHF = ToolValidation.ValidateArray(value, "Intensity with baseline values within High-Frequency region"); }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="Substance"/> class.
        /// </summary>
        public Substance()
        { }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            return $"{(string.IsNullOrEmpty(Name) ? "No Name" : Name)} - {ToolValidation.IDcb(GUID)}";
        }


        /// <summary>
        /// Returns the substance header.
        /// </summary>
        /// <returns></returns>
        public Substance GetSubstanceHeader()
        {
            Substance hgt = new Substance
            {
                GUID = this.GUID,
                Name = this.Name,
                Annotations = this.Annotations,
                RatioFPtoHF = this.RatioFPtoHF
            };

            if (this.WavenumbersFngrPrntR != null)
            {
                hgt.WavenumbersFngrPrntR = new int[1];
                hgt.IntensityFngrPrntR = new double[1];
                hgt.IntsWBaseFngrPrntR = new double[1];
            }

            if (this.WavenumbersHighFreqR != null)
            {
                hgt.WavenumbersHighFreqR = new int[1];
                hgt.IntensityHighFreqR = new double[1];
                hgt.IntsWBaseHighFreqR = new double[1];
            }

            return hgt;
        }


        /// <summary>
        /// Returns the <see cref="System.String" /> cleaned from invalid characters
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public string ToStringClean()
        {
            if (!string.IsNullOrEmpty(this.Name))
            {
                return this.Name
                    .Replace("\n", "")
                    .Replace("\r", "")
                    .Replace("\t", "")
                    .Replace(";", "")
                    .Replace(",", "");
            }
            return ToolValidation.IDcb(this.GUID);
        }


        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            List<ValidationResult> validationResults = new List<ValidationResult>();

            // As we have two separate spectral regions (Fingerprint and High-Frequency) each containing wavenumbers array, dependent double arrays intensity and intensityWithBase,
            // we need to do extended check for consistency
            if (this.WavenumbersFngrPrntR == null && this.WavenumbersHighFreqR == null)
            {
                validationResults.Add(new ValidationResult("No any spectral region defined", new List<string> { nameof(this.WavenumbersFngrPrntR), nameof(this.WavenumbersHighFreqR) }));
                return validationResults;
            }

            if (this.WavenumbersFngrPrntR != null)
            {
                if (this.IntensityFngrPrntR == null || this.IntsWBaseFngrPrntR == null)
                {
                    validationResults.Add(new ValidationResult("Empty data in fingerprint region", new List<string> { nameof(this.IntensityFngrPrntR), nameof(this.IntsWBaseFngrPrntR) }));
                }
            }

            if (this.WavenumbersHighFreqR != null)
            {
                if (this.IntensityHighFreqR == null || this.IntsWBaseHighFreqR == null)
                {
                    validationResults.Add(new ValidationResult("Empty data in high-frequency region", new List<string> { nameof(this.IntensityHighFreqR), nameof(this.IntsWBaseHighFreqR) }));
                }
            }

            if (this.WavenumbersFngrPrntR != null && this.IntensityFngrPrntR != null && this.IntsWBaseFngrPrntR != null)
            {
                if (this.WavenumbersFngrPrntR.Length != this.IntensityFngrPrntR.Length || this.WavenumbersFngrPrntR.Length != this.IntsWBaseFngrPrntR.Length)
                {
                    validationResults.Add(new ValidationResult("Inconsistent spectra data in fingerprint region", new List<string> { nameof(this.WavenumbersFngrPrntR), nameof(this.IntensityFngrPrntR), nameof(this.IntsWBaseFngrPrntR) }));
                }
            }

            if (this.WavenumbersHighFreqR != null && this.IntensityHighFreqR != null && this.IntsWBaseHighFreqR != null)
            {
                if (this.WavenumbersHighFreqR.Length != this.IntensityHighFreqR.Length || this.WavenumbersHighFreqR.Length != this.IntsWBaseHighFreqR.Length)
                {
                    validationResults.Add(new ValidationResult("Inconsistent spectra data in high-frequency region", new List<string> { nameof(this.WavenumbersHighFreqR), nameof(this.IntensityHighFreqR), nameof(this.IntsWBaseHighFreqR) }));
                }
            }

            if (string.IsNullOrEmpty(this.Name))
            {
                validationResults.Add(new ValidationResult("Name of the Substance is not valid", new List<string> { nameof(this.Name) }));
            }

            return validationResults;
        }

    }
}
