/*
 * Describes an annotation template: identity, name and description, timestamps and an ordered list
 * of TemplateAnnotation records. Records starts empty, its setter rejects null, and Validate
 * reports only a null list.
 */
namespace Thorlabs.SpectraData.Management
{
    using System;
    using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;

	public class Template : IValidatableObject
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

		public DateTime DateTimeCreated { get; set; }
		public DateTime DateTimeEdited { get; set; }

		public List<TemplateAnnotation> Records
		{
			get => _records;
			// A null list throws InvalidOperationException naming Records. An empty list is
			// accepted.
			set => _records = ValidateSummaryList(value, nameof(Records));
		}

		private string _formatVersion = "TRS1";
		private List<TemplateAnnotation> _records = new List<TemplateAnnotation>();

		/// <summary>Helper static to explicitly declare intent of validation</summary>
		/// <param name="records"></param>
		/// <param name="propertyName"></param>
		private static List<TemplateAnnotation> ValidateSummaryList(List<TemplateAnnotation> records, string propertyName)
		{
			if (records == null)
			{
				throw new InvalidOperationException($"Could not set {propertyName}");
			}

			return records;
		}

		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var validationRes = new List<ValidationResult>();

			// Only null is reported. A template with zero records passes.
			if (Records == null)
			{
				validationRes.Add(new ValidationResult("Empty template"));
				return validationRes;
			}

			return validationRes;
		}

	}
}
