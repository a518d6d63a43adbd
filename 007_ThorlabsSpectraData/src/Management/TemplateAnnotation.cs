/*
 * Defines one field of an annotation template: title, description, data content type, record fill
 * type, an optional auto-fill role and an optional default value in textual, numeric or boolean
 * form. The int-typed kinds and the text values pass through ToolValidation checks when set, while
 * the default number, default boolean and the provided flag are stored as given. Validate adds no
 * results.
 */
namespace Thorlabs.SpectraData.Management
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;

	/// <summary>
	/// The file format extended annotation will perform as a template, when creating the annotations template from them
	/// </summary>
	public class TemplateAnnotation : IValidatableObject
	{
		private string _title;
		private string _description;
		private int _dataType;
		private int _recordType;
		private bool _withDefault;
		private bool _defaultBoolean;
		private double _defaultNumeric;
		private string _defaultTextual;
		private string _formatVersion = "TRS1";
		/// <summary>
		/// Starts as TypeManagedLibraryField.None, so a new field has no auto-fill role until one
		/// is assigned.
		/// </summary>
		private int _autoType = (int)TypeManagedLibraryField.None;

		public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }
		public Guid GUID { get; set; }
		public string Title { get => _title; set => _title = ToolValidation.ValidateString(value, nameof(Title)); }
		public int DataType { get => _dataType; set => _dataType = ToolValidation.ValidateTypeDataContent(value, nameof(DataType)); }
		public int RecordType { get => _recordType; set => _recordType = ToolValidation.ValidateTypeRecordFill(value, nameof(RecordType)); }
		public int AutoContentType { get => _autoType; set => _autoType = ToolValidation.ValidateTypeAutoFieldOptional(value, nameof(RecordType)); }
		public string Description { get => _description; set => _description = ToolValidation.ValidateString(value, nameof(Description)); }
		/// <summary>
		/// This flag is independent of the three default values. Setting a default does not change
		/// it, so readers must check the flag before using any default.
		/// </summary>
		public bool DefaultValueProvided { get => _withDefault; set => _withDefault = value; }
		public string DefaultTextual { get => _defaultTextual; set => _defaultTextual = ToolValidation.ValidateString(value, nameof(DefaultTextual)); }
		public double DefaultNumber { get => _defaultNumeric; set => _defaultNumeric = value; }
		public bool DefaultBoolean { get => _defaultBoolean; set => _defaultBoolean = value; }
		public DateTime DateTimeCreated { get; set; }
		public DateTime DateTimeEdited { get; set; }

		/// <summary>
		/// Shows the identifier from ToolValidation.ID together with the raw int values of DataType
		/// and AutoContentType.
		/// </summary>
		public override string ToString()
		{
			return $"{ToolValidation.ID(GUID)} of type {DataType}, auto {AutoContentType}";
		}

		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var validationRes = new List<ValidationResult>();

			return validationRes;
		}

	}
}
