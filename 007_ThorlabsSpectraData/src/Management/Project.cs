/*
 * Describes a project: its identity, name and description, timestamps, the list of measurement
 * summaries, two templates and library identification data. Measurements starts as an empty list,
 * and its setter rejects null.
 */
namespace Thorlabs.SpectraData.Management
{
    using System;
    using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;

	public class Project : IValidatableObject
	{
		private string _name;
		private string _description;

		public string FormatVersion
		{
			get => _formatVersion;
			set => _formatVersion = value;
		}
		public Guid GUID { get; set; }
		public string Name { get => _name; set => _name = ToolValidation.ValidateString(value, nameof(Name)); }
		public string Description { get => _description; set => _description = ToolValidation.ValidateString(value, nameof(Description)); }
		public bool IsLibrarySource { get; set; }
		public DateTime DateTimeCreated { get; set; }
		public DateTime DateTimeEdited { get; set; }

		public List<Summary> Measurements
		{
			get => _measurements;
			// A null list throws InvalidOperationException naming Measurements. An empty list is
			// accepted.
			set => _measurements = ValidateSummaryList(value, nameof(Measurements));
		}

		public Template Template { get; set; }
		public Template TemplateLibrary { get; set; }

		public Int32 CompoundAmountLibrary { get; set; }
		public Thorlabs.SpectraData.Analysis.Identification LibraryIdentification { get; set; }

		/// <summary>
		/// Field initializers run before any constructor body whatever their position in the class,
		/// so these defaults apply even though the fields are declared after the properties that
		/// use them.
		/// </summary>
		private string _formatVersion = "TRS1";
		private List<Summary> _measurements = new List<Summary>();

		/// <summary>Helper static to explicitly declare intent of validation</summary>
		/// <param name="measurements"></param>
		/// <param name="propertyName"></param>
		private static List<Summary> ValidateSummaryList(List<Summary> measurements, string propertyName)
		{
			if (measurements == null)
			{
				throw new InvalidOperationException($"Could not set {propertyName}");
			}

			return measurements;
		}

		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var validationRes = new List<ValidationResult>();

			// Only a null list is reported. A list with zero entries produces no validation
			// result.
			if (Measurements == null)
			{
				validationRes.Add(new ValidationResult("Empty data"));
				return validationRes;
			}

			return validationRes;
		}

	}
}
