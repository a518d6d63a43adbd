/*
 * Holds one typed annotation record: identity GUIDs, a title, a DataType code that picks which of
 * the boolean, numeric, text or binary content fields carries the value, record and auto-fill
 * codes, and creation and edit timestamps. String and type-code setters route through
 * ToolValidation before storing. ContentPreview is computed on every read by
 * InitializeContentPreview. It renders the active content field as short text and caches the last
 * non-empty rendering in _contentPreview. Highlight derives a display state from RecordType and
 * the timestamps, while Clone and Equals work directly on the backing fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Xml.Serialization;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Management
{
	/// <summary>
	/// The maker could provide the structure of data content and its related values
	/// However, originator of this data could override the structure and provide a brand new data
	/// The serializer must be able in this case to reconstruct it with no external initialization 
	/// </summary>
	public class Annotation: IValidatableObject, ICloneable, IEquatable<Annotation>
	{
		/// <summary>
		/// Starts as "TRS1" for both constructors and has no validation on set, so null can be
		/// stored; Equals treats two null versions as equal.
		/// </summary>
		private string _formatVersion = "TRS1";

		private string _title;
		private int _dataType;

		private int _recordType;
		/// <summary>
		/// _autoType defaults to NoAuto even with the parameterless constructor, whereas _dataType
		/// and _recordType start at 0.
		/// </summary>
		private int _autoType = (int) TypeAutoFieldOptional.NoAuto;

		private bool _contentBoolean;
		private double _contentNumeric;
		private string _contentTextual;
		private string _contentBinaryFilename;
		private string _contentBinaryExtension;
		private string _contentBinaryBase64;

		/// <summary>
		/// Acts as cache and fallback: InitializeContentPreview overwrites it whenever it renders
		/// non-empty text, and returns it unchanged when DataType is not a defined TypeDataContent
		/// value.
		/// </summary>
		private string _contentPreview;

		public string FormatVersion
		{
			get { return _formatVersion; }
			set { _formatVersion = value; }
		}

		public Guid GUID { get; set; }

		public Guid TemplateGUID { get; set; }

		public string Title
		{
			get { return _title; }
			set
			{
				// Every string setter in this class passes the value and its property name to
				// ToolValidation.ValidateNotNullString and stores what that call returns.
				_title = ToolValidation.ValidateNotNullString(value, nameof(Title));
			}
		}

		public string ContentPreview
		{
			// The getter re-renders on each read, so reading can change _contentPreview; a value
			// assigned through the setter survives only until a read renders non-empty text from
			// the content fields.
			get { return InitializeContentPreview(); }
			set { _contentPreview = ToolValidation.ValidateNotNullString(value, nameof(ContentPreview)); }
		}

		public int DataType
		{
			get { return _dataType; }
			set { _dataType = ToolValidation.ValidateTypeDataContent(value, nameof(DataType)); }
		}

		public string ContentTextual
		{
			get { return _contentTextual; }
			set { _contentTextual = ToolValidation.ValidateNotNullString(value, nameof(ContentTextual)); }
		}

		public double ContentNumber
		{
			get { return _contentNumeric; }
			set
			{
				_contentNumeric = value;
			}
		}

		public bool ContentBoolean
		{
			get { return _contentBoolean; }
			set
			{
				_contentBoolean = value;
			}
		}

		public string ContentBinaryFilename
		{
			get { return _contentBinaryFilename; }
			set
			{
				_contentBinaryFilename = ToolValidation.ValidateNotNullString(value, nameof(ContentBinaryFilename));
			}
		}

		public string ContentBinaryExtension
		{
			get { return _contentBinaryExtension; }
			set { _contentBinaryExtension = ToolValidation.ValidateNotNullString(value, nameof(ContentBinaryExtension)); }
		}

		public string ContentBinaryBase64
		{
			get { return _contentBinaryBase64; }
			set
			{
				_contentBinaryBase64 = ToolValidation.ValidateNotNullString(value, nameof(ContentBinaryBase64));
			}
		}

		public int RecordType
		{
			get { return _recordType; }
			set { _recordType = ToolValidation.ValidateTypeRecordFill(value, nameof(RecordType)); }
		}

		public int AutoContentType
		{
			get { return _autoType; }
			set { _autoType = ToolValidation.ValidateTypeAutoFieldOptional(value, nameof(AutoContentType)); }
		}

		public DateTime DateTimeCreated { get; set; }

		public DateTime DateTimeEdited { get; set; }

		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; it leaves GUID empty, strings
		/// null and timestamps at their default, and Clone also starts from it before assigning
		/// fields.
		/// </summary>
		public Annotation()
		{
		}
		/// <summary>
		/// Builds a placeholder: a read-only fixed string record titled "Empty" with explanatory
		/// text. Because its RecordType is not TypeRecordKnown, Highlight reports RecordNormal for
		/// it.
		/// </summary>
		public Annotation(Guid guid)
		{
			GUID = guid;
			Title = "Empty";
			DataType = (int) TypeDataContent.TypeString;
			RecordType = (int) TypeRecordFill.TypeReadOnlyFixed;
			AutoContentType = (int) TypeAutoFieldOptional.NoAuto;

			DateTimeCreated = DateTime.Now;
#pragma warning disable HAA0601 // Value type to reference type conversion allocation for string concatenation (ContentTextual)
			ContentTextual = "No Template for Annotations found";
#pragma warning restore HAA0601 // Value type to reference type conversion allocation for string concatenation (ContentTextual)
		}

		public override string ToString()
		{
			// Goes through the ContentPreview getter, so formatting an annotation also refreshes
			// its cached preview.
			return $"{Title}: {ContentPreview}";
		}

		/// <summary>
		/// Highlight is derived only, so it is kept out of XML serialization.
		/// </summary>
		[XmlIgnore]
		public int Highlight
		{
			get
			{
				// Only TypeRecordKnown records are highlighted; every other record type is normal
				// whatever the timestamps say.
				if (RecordType != (int) TypeRecordFill.TypeRecordKnown)
				{
					return (int) TypeRecordFillHighlight.RecordNormal;
				}

				// Only a strictly later edit time counts as edited; equal timestamps, or an edit
				// time left at DateTime default, give RecordCreated.
				if (DateTimeEdited > DateTimeCreated)
				{
					return (int) TypeRecordFillHighlight.RecordWasEdited;
				}

				return (int) TypeRecordFillHighlight.RecordCreated;
			}
		}

		public string InitializeContentPreview()
		{
			// An undefined DataType code skips rendering and returns whatever preview was cached
			// or assigned.
			if (!Enum.IsDefined(typeof(TypeDataContent), DataType))
			{
				return _contentPreview;
			}

			string content;
			// Any exception from formatting or helper calls, such as StringReader throwing on a
			// null ContentTextual in the multiline case, becomes an empty rendering that keeps the
			// cached preview.
			try
			{
				switch (DataType)
				{
					case (int) TypeDataContent.TypeBoolean:
						content = ContentBoolean ? "True" : "False";
						break;

					case (int) TypeDataContent.TypePermission:
						// Permission shows its text when present and otherwise falls back to the
						// boolean as "True" or "False".
						content = string.IsNullOrEmpty(ContentTextual) ? (ContentBoolean ? "True" : "False") : ContentTextual;
						break;
					
					case (int) TypeDataContent.TypeInt64:
						// Casting to long drops the fraction.
						content = string.Format("{0:D}", (long) ContentNumber);
						break;

					case (int) TypeDataContent.TypeDouble:
						// E1 gives one decimal in scientific notation, e.g. 1234.5 renders as
						// 1.2E+003 with the current culture's decimal separator.
						content = string.Format("{0:E1}", ContentNumber);
						break;

					case (int) TypeDataContent.TypeString:
						content = ContentTextual;
						break;

					case (int) TypeDataContent.TypeStringMultiline:
						using (StringReader reader = new StringReader(ContentTextual))
						{
							// Only the first line is previewed; empty text makes ReadLine return
							// null, which leaves the cached preview in place.
							content = reader.ReadLine();
						}
						break;
					
					case (int) TypeDataContent.TypePathFile:
						content = ToolValidation.ExtractGuidFromPath(ContentTextual);
						break;

					case (int) TypeDataContent.TypePathFolder:
						content = ToolValidation.ExtractGuidFromPath(ContentTextual);
						break;

					case (int) TypeDataContent.TypeIdControl:
						// Prefers the text; otherwise filename and extension are concatenated with
						// no separator added.
						content = string.IsNullOrEmpty(ContentTextual) ? ContentBinaryFilename + ContentBinaryExtension : ContentTextual;
						break;

					case (int) TypeDataContent.TypeDateTime:
						
						// Parsing uses the current culture; "g" is the short date plus short time
						// pattern, and unparsable text is shown unchanged.
						if (DateTime.TryParse(ContentTextual, out DateTime dataTime))
						{
							content = dataTime.ToString("g");
						}
						else
						{
							content = ContentTextual;
						}
						break;

					case (int) TypeDataContent.TypeDate:
						if (DateTime.TryParse(ContentTextual, out DateTime data))
						{
							content = data.ToShortDateString();
						}
						else
						{
							content = ContentTextual;
						}
						break;

					default:
						// Reached only by defined TypeDataContent values not handled above,
						// because undefined codes returned earlier.
						content = "not available";
						break;
				}
			}
			catch (Exception)
			{
				content = string.Empty;
			}

			// A null or empty rendering never overwrites the cache, so a failed or blank rendering
			// returns the previous preview, or null if none was stored.
			if (!string.IsNullOrEmpty(content))
			{
				_contentPreview = content;
			}

			return _contentPreview;
		}

		public object Clone()
		{
			// Assigns backing fields directly, bypassing setter validation, so null strings copy
			// as null. _contentPreview is not copied; for defined DataType codes the clone renders
			// its own preview from the copied content.
			Annotation data = new Annotation
			{
				_formatVersion = _formatVersion,
				GUID = GUID,
				TemplateGUID = TemplateGUID,
				_title = _title,
				_dataType = _dataType,
				_contentTextual = _contentTextual,
				_contentNumeric = _contentNumeric,
				_contentBoolean = _contentBoolean,
				_contentBinaryFilename = _contentBinaryFilename,
				_contentBinaryExtension = _contentBinaryExtension,
				_contentBinaryBase64 = _contentBinaryBase64,
				_recordType = _recordType,
				_autoType = _autoType,
				DateTimeCreated = DateTimeCreated,
				DateTimeEdited = DateTimeEdited
			};

			return data;
		}

#pragma warning disable HAA0701 // UseLogging instead of direct Console output
		/// <summary>
		/// Compares every stored field except _contentPreview. Strings use ordinal Equals, where
		/// null matches only null, and doubles use ==, so a NaN content number never matches. Each
		/// check is folded with &amp;= instead of returning early.
		/// </summary>
		public bool Equals(Annotation other)
#pragma warning restore HAA0701 // UseLogging instead of direct Console output
		{
			bool result = true;
			
			if (_formatVersion == null)
			{
				result &= other._formatVersion == null;
			}
			else
			{
				result &= _formatVersion.Equals(other._formatVersion);

			}

			result &= GUID.Equals(other.GUID);
			result &= TemplateGUID.Equals(other.TemplateGUID);

			result &= DateTimeCreated.Equals(other.DateTimeCreated);
			result &= DateTimeEdited.Equals(other.DateTimeEdited);

			if (_title == null)
			{
				result &= other._title == null;
			}
			else
			{
				result &= _title.Equals(other._title);

			}
			result &= _dataType == other._dataType;
			result &= _contentNumeric == other._contentNumeric;
			result &= _contentBoolean == other._contentBoolean;
			result &= _recordType == other._recordType;
			result &= _autoType == other._autoType;

			if (_contentTextual == null)
			{
				result &= other._contentTextual == null;
			}
			else
			{
				result &= _contentTextual.Equals(other._contentTextual);

			}

			if (_contentBinaryFilename == null)
			{
				result &= other._contentBinaryFilename == null;
			}
			else
			{
				result &= _contentBinaryFilename.Equals(other._contentBinaryFilename);

			}

			if (_contentBinaryExtension == null)
			{
				result &= other._contentBinaryExtension == null;
			}
			else
			{
				result &= _contentBinaryExtension.Equals(other._contentBinaryExtension);

			}

			if (_contentBinaryBase64 == null)
			{
				result &= other._contentBinaryBase64 == null;
			}
			else
			{
				result &= _contentBinaryBase64.Equals(other._contentBinaryBase64);
			}

			return result;
		}

		/// <summary>
		/// Implementation of the <see cref="IValidatableObject"/>
		/// has to be extended in a partial class
		/// </summary>
		/// <param name="validationContext">The select context</param>
		/// <returns>A (Partial) list of validations</returns>
#pragma warning disable HAA0401 // Possible allocation of reference type enumerable object
		IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
		{
			// Returns an empty list, so validation reports no errors for any state.
			return new List<ValidationResult>();
		}
#pragma warning restore HAA0401 // Possible allocation of reference type enumerable object
	}
}
