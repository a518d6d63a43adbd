/*
 * Builds a listing entry for one stored dataset and links to it through LinkedGUID. It can be
 * built from a processed RamanSpectra or from a Raman acquisition, which is either a calibration
 * or an adjustment. DatasetType holds a TypeManagedDataset value as an int, and TypeOfDataset maps
 * that value back to the .NET type to load: RamanSpectra for spectra, Raman for both calibration
 * and adjustment. Clone and Equals work on the backing fields, and annotations are compared in
 * order.
 */
namespace Thorlabs.SpectraData.Management
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using Thorlabs.SpectraData.Spectrometer;

	public class Summary : IValidatableObject, ICloneable, IEquatable<Summary>
	{
		private int _datasetType;
		private string _name;
		private string _compound;
		private string _author;
		private List<Annotation> _annotations;

		private string _formatVersion = "TRS1";

		/// <summary>Format version of the dataset</summary>
		public string FormatVersion { get => _formatVersion; set => _formatVersion = value; }

		/// <summary>Reference to the GUID of the measurement, ideally firstly acquired and written</summary>
		public Guid LinkedGUID { get; set; }

		/// <summary>Optionally a name if annotations have name auto-filled</summary>
		public string Name { get => _name; set => _name = ToolValidation.ValidateNotNullString(value, nameof(Name)); }

		/// <summary>General composition identification</summary>
		public string Composition { get => _compound; set => _compound = ToolValidation.ValidateNotNullString(value, nameof(Composition)); }

		/// <summary>Name of the operator of the measurement</summary>
		public string Operator { get => _author; set => _author = ToolValidation.ValidateNotNullString(value, nameof(Operator)); }

		/// <summary>Type of dataset, with valid values reserved internally</summary>
		public int DatasetType
		{
			get => _datasetType;
			// The int is checked against TypeManagedDataset by ToolValidation.ValidateEnum before
			// it is stored.
			set => _datasetType = ToolValidation.ValidateEnum(value, typeof(TypeManagedDataset), nameof(DatasetType));
		}

		public List<Annotation> Annotations { get => _annotations; set => _annotations = ToolValidation.ValidateAnnotationsList(value, nameof(Annotations)); }

		public DateTime DateTimeCreated { get; set; }

		public Summary()
		{
		}

		public Summary(RamanSpectra spectrum) : this(spectrum, null)
		{
		}

		/// <summary>
		/// Order matters: Name comes from the annotations, then Composition from MixtureStitched,
		/// then the fallback name depends on whether Composition is set. The prefix is applied
		/// last, so it never affects which fallback name is chosen.
		/// </summary>
		public Summary(RamanSpectra spectrum, string detailsPrefix)
		{
			DatasetType = (Int32)TypeManagedDataset.RamanSpectra;

			LinkedGUID = spectrum.GUID;
			if (spectrum.Annotations != null)
			{
				Annotations = new List<Annotation>();
				foreach (var ann in spectrum.Annotations)
				{
					// Annotations whose DataType is from 500 to 599 inclusive are left out of the
					// copy. For example, 499 and 600 are kept and 550 is dropped.
					if (ann.DataType < 500 || ann.DataType >= 600)
					{
						Annotations.Add(ann);
					}

					// This check runs for every annotation, including excluded ones. Each match
					// overwrites Name, so the last auto-filled name with text wins.
					if (ann.AutoContentType == (Int32)TypeManagedLibraryField.Name && !string.IsNullOrEmpty(ann.ContentTextual))
					{
						Name = ann.ContentTextual;
					}
				}
			}

			if (spectrum.MixtureStitched != null)
			{
				Composition = spectrum.MixtureStitched.ToString();
			}
			if (string.IsNullOrEmpty(Name))
			{
				// No composition gives "Unrecognized". A composition without a name gives "No
				// Name".
				Name = string.IsNullOrEmpty(Composition) ? "Unrecognized" : "No Name";
			}
			if (!string.IsNullOrEmpty(detailsPrefix))
			{
				// For example, prefix "Batch" with no composition gives "Batch Unrecognized", and
				// with composition "X" gives "Batch X".
				Composition = detailsPrefix + " " + (string.IsNullOrEmpty(Composition) ? "Unrecognized" : Composition);
			}

			// When the operator is empty, Operator keeps its field default of null.
			if (!string.IsNullOrEmpty(spectrum.Operator))
			{
				Operator = spectrum.Operator;
			}

			DateTimeCreated = spectrum.DateTimeCreated;
		}

		/// <summary>
		/// No annotations or composition are taken. Name and DatasetType depend only on
		/// IsAdjustment, and the creation time comes from Timestamp.
		/// </summary>
		public Summary(Thorlabs.SpectraData.Spectrometer.Raman spectrum)
		{
			LinkedGUID = spectrum.GUID;

			if (spectrum.IsAdjustment)
			{
				Name = "Adjustment";
				DatasetType = (Int32)TypeManagedDataset.Adjustment;
			}
			else
			{
				Name = "Calibration";
				DatasetType = (Int32)TypeManagedDataset.Calibration;
			}

			if (!string.IsNullOrEmpty(spectrum.Operator))
			{
				Operator = spectrum.Operator;
			}

			DateTimeCreated = spectrum.Timestamp;
		}

		/// <summary>
		/// Trace: Name "A" with no composition gives "&lt;time&gt;\t- A". Only composition "C"
		/// gives "&lt;time&gt;\n\t- C". Neither gives "&lt;time&gt;\t - Unknown".
		/// </summary>
		public override string ToString()
		{
			var res = DateTimeCreated.ToString();
			var descList = string.Empty;
			if (!string.IsNullOrEmpty(Name))
			{
				descList = $"\t- {Name}";
			}
			if (!string.IsNullOrEmpty(Composition))
			{
				descList = $"{descList}\n\t- {Composition}";
			}
			if (string.IsNullOrEmpty(descList))
			{
				descList = $"\t - Unknown";
			}
			return res + descList;
		}

		/// <summary>
		/// Returns true for any defined enum value, but datasetType can still be null when
		/// TypeOfDataset has no case for that value.
		/// </summary>
		public static Boolean CheckoutTypeOfDataset(int index, out Type datasetType)
		{
			datasetType = null;
			if (Enum.IsDefined(typeof(TypeManagedDataset), index))
			{
				datasetType = TypeOfDataset((TypeManagedDataset)index);
				return true;
			}
			return false;
		}

		/// <summary>Gets inner type of the .NET type for a particular well defined dataset type</summary>
		public static Type TypeOfDataset(TypeManagedDataset namedType)
		{
			return TypeOfDataset((int)namedType);
		}

		/// <summary>Gets inner type of the .NET type for a particular well defined dataset type</summary>
		public static Type TypeOfDataset(int indexedType)
		{
			// Any other value, including TypeManagedDataset members not listed here, falls through
			// and returns null.
			switch (indexedType)
			{
				case (int)TypeManagedDataset.RamanSpectra:
					return typeof(RamanSpectra);

				case (int)TypeManagedDataset.Calibration:
				case (int)TypeManagedDataset.Adjustment:
					return typeof(Raman);

				default:
					break;
			}

			return null;
		}

		/// <summary>Gets inner type of the .NET type for this particular well defined dataset type</summary>
		/// <returns></returns>
		public Type TypeOfDataset()
		{
			return TypeOfDataset(DatasetType);
		}

		/// <summary>
		/// Array.Clone is shallow, so the copy gets a new list that holds the same Annotation
		/// objects. Setter validation is skipped because fields are assigned directly.
		/// </summary>
		public object Clone() => new Summary()
		{
			_formatVersion = _formatVersion,
			LinkedGUID = LinkedGUID,

			_name = _name,
			_datasetType = _datasetType,
			_compound = _compound,
			_author = _author,
			DateTimeCreated = DateTimeCreated,
			_annotations = _annotations != null ? (_annotations.ToArray().Clone() as Annotation[]).ToList() : null,
		};

		public bool Equals(Summary other)
		{
			if (other == null)
			{
				return false;
			}

			var eqs = true;
			if (_formatVersion == null)
			{
				eqs &= (other._formatVersion == null);
			}
			else
			{
				eqs &= _formatVersion.Equals(other._formatVersion);
			}
			eqs &= LinkedGUID.Equals(other.LinkedGUID);
			eqs &= DateTimeCreated.Equals(other.DateTimeCreated);

			if (_name == null)
			{
				eqs &= (other._name == null);
			}
			else
			{
				eqs &= _name.Equals(other._name);
			}

			eqs &= (_datasetType == other._datasetType);

			if (_compound == null)
			{
				eqs &= (other._compound == null);
			}
			else
			{
				eqs &= _compound.Equals(other._compound);
			}

			if (_author == null)
			{
				eqs &= (other._author == null);
			}
			else
			{
				eqs &= _author.Equals(other._author);
			}

			if (_annotations == null)
			{
				eqs &= (other._annotations == null);
			}
			else
			{
				// Element-by-element, in order, using Annotation's default equality comparer. A
				// clone shares the same Annotation objects, so it compares equal.
				eqs &= other._annotations != null && _annotations.SequenceEqual(other._annotations);
			}

			return eqs;
		}

		/// <summary>
		/// Always returns an empty list, so any instance passes validation.
		/// </summary>
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			var validationRes = new List<ValidationResult>();

			return validationRes;
		}

	}
}
