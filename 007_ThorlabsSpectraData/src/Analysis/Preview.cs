using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Analysis
{
    /// <summary>
    /// Using Preview type to get information about identified substances of <see cref="Mixture"/> type
    /// </summary>
    public class Preview : IValidatableObject
    {
        /// <summary>
        /// Default format tag for new previews; like Mixture it accepts any value on set.
        /// </summary>
        private string _formatVersion = "TRS1";

        /// <summary>
        /// Mixture format version
        /// </summary>
        public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }

        /// <summary>
        /// Identifier
        /// </summary>
        public Guid GUID { get; set; }

        private string _name;
        /// <summary>
        /// User inputted information
        /// Data type: string
        /// </summary>
        public string Name { get => _name; set => _name = ToolValidation.ValidateString(value, nameof(Name)); }

        private string _description;

        /// <summary>
        /// User inputted information
        /// Data type: string
        /// </summary>
        public string Description { get => _description; set => _description = ToolValidation.ValidateString(value, nameof(Description));  }

        /// <summary>
        /// List of substances identified during analysis procedure
        /// Data type: <see cref="List{T}" /> of summaries
        /// </summary>
        public List<Management.Summary> Substances { get => _substances; set => _substances = ValidateSummaryList(value, nameof(Substances)); }

        /// <summary>
        /// Mixture creation time of instance
        /// Data type: <see cref="DateTime"/>
        /// </summary>
        public DateTime DateTimeCreated { get; set; }

        /// <summary>
        /// Mixture edition time of instance
        /// Data type: <see cref="DateTime"/>
        /// </summary>
        public DateTime DateTimeEdited { get; set; }

        private List<Management.Summary> _substances = new List<Management.Summary>();

        /// <summary>
        /// Only null is rejected, so Substances can be empty but never null through the setter.
        /// </summary>
        private static List<Management.Summary> ValidateSummaryList(List<Management.Summary> measurements, string propertyName)
        {
            if (measurements != null)
            {
                return measurements;
            }
            throw new InvalidOperationException("Could not set " + propertyName);
        }

        /// <summary>
        /// State of empty Preview object
        /// </summary>
        public Preview() { }

        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();

            // Substances is never null through the setter, so with no other checks this normally
            // returns no results; an empty list still passes.
            if (Substances == null)
            {
                results.Add(new ValidationResult("Empty data"));
                return results;
            }

            return results;
        }
    }
}
